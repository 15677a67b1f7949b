/*
 * Object type descriptor listing named fields, each with its allowed types; Stringify is
 * inherited, so the text form is "Object".
 */
namespace DevExtreme.IntegrationDataGenerator.Model.Types {

    public class ObjectDescr : TypeDescr {

        public Field[] Fields { get; set; }

        public ObjectDescr() : base("Object") {
        }

        public struct Field {

            public readonly string Name;
            public readonly TypeDescr[] Types;

            public Field(string name, TypeDescr[] types) {
                Name = name;
                Types = types;
            }
        }
    }
}
