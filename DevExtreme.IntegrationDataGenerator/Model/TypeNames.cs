/*
 * String constants naming the basic data types, from Any and Null through Object, String and void,
 * so code can share one spelling of each.
 */
namespace DevExtreme.IntegrationDataGenerator.Model {
    public static class TypeNames {
        public const string ANY = "Any";
        public const string NULL = "Null";
        public const string TRUE = "True";
        public const string FALSE = "False";
        public const string ARRAY = "Array";
        public const string BOOL = "Boolean";
        public const string FUNCTION = "Function";
        public const string NUMBER = "Number";
        public const string OBJECT = "Object";
        public const string STRING = "String";
        public const string VOID = "void";
    }
}
