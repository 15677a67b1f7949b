/*
 * Mutable holder for a name with prefix and suffix text and an IgnoreSpaces flag. ToString returns
 * the name, or an empty string when it is null.
 */
namespace DevExtreme.Declarations {
    public class VariableInfo {
        public VariableInfo(string prefix, string suffix, string name, bool ignoreSpaces) {
            this.Prefix = prefix;
            this.Suffix = suffix;
            this.Name = name;
            this.IgnoreSpaces = ignoreSpaces;
        }
        public string Prefix { get; set; }
        public string Suffix { get; set; }
        public string Name { get; set; }
        public bool IgnoreSpaces { get; set; }
        public override string ToString() {
            return Name ?? string.Empty;
        }
    }
}
