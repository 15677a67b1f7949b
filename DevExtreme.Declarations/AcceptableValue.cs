/*
 * Pairs an allowed string value with a flag that marks it deprecated, both fixed when the struct
 * is built.
 */
namespace DevExtreme.Declarations {
    public struct AcceptableValue {
        public AcceptableValue(string value, bool isDeprecated = false) { 
            this.Value = value;
            this.IsDeprecated = isDeprecated;
        }

        public readonly string Value;
        public readonly bool IsDeprecated;
    }
}
