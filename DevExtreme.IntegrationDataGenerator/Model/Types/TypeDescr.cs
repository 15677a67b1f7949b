/*
 * Base type descriptor: a type name fixed at construction, optional allowed values and a
 * custom-type flag; Stringify returns the name unless overridden.
 */
namespace DevExtreme.IntegrationDataGenerator.Model.Types {

    public class TypeDescr {

        public readonly string Type;

        public string[] AcceptableValues { get; set; }

        public bool IsCustomType { get; set; }

        public TypeDescr(string type) {
            Type = type;
        }

        public virtual string Stringify() => Type;
    }
}
