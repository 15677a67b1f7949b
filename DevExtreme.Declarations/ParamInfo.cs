/*
 * Pairs a parameter name with its value in public, mutable fields.
 */
namespace DevExtreme.Declarations {
    public class ParamInfo {
        public string Name;
        public string Value;

        public ParamInfo(string name, string value) {
            this.Name = name;
            this.Value = value;
        }
    }
}
