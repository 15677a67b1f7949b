/*
 * Immutable value pairing a type Name with a File string, set only through the constructor.
 */
namespace DevExtreme.Declarations {
    public struct TsType {
        public readonly string Name;
        public readonly string File;
        public TsType(string name, string file) {
            this.Name = name;
            this.File = file;
        }
    }
}
