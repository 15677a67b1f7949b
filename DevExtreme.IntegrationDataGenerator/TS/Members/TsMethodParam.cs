/*
 * One method parameter: name, type text and required flag, required by default; an empty type
 * drops the ": type" annotation.
 */
namespace DevExtreme.IntegrationDataGenerator.TS.Members {

    public struct TsMethodParam {

        public readonly string Name;
        public readonly string Type;
        public readonly bool IsRequired;

        public TsMethodParam(string name, string type, bool isRequired = true) {
            Name = name;
            Type = type;
            IsRequired = isRequired;
        }
    }
}
