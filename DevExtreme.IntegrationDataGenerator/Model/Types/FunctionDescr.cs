/*
 * Function type descriptor with named parameters, each allowing several types, and a return type;
 * Stringify is inherited, so the text form is "Function".
 */
namespace DevExtreme.IntegrationDataGenerator.Model.Types {

    public class FunctionDescr : TypeDescr {

        public Param[] Params { get; set; }
        public TypeDescr ReturnValueType { get; set; }

        public FunctionDescr() : base("Function") {
        }

        public struct Param {

            public readonly string Name;
            public readonly TypeDescr[] Types;

            public Param(string name, TypeDescr[] types) {
                Name = name;
                Types = types;
            }
        }
    }
}
