/*
 * Base for members that write their own TypeScript declaration into a TsBuilder; name and required
 * flag are fixed at construction.
 */
namespace DevExtreme.IntegrationDataGenerator.TS.Members {

    public abstract class TsMember {

        public readonly string Name;
        public readonly bool IsRequired;

        public abstract void AppendTo(TsBuilder builder);

        public TsMember(string name, bool isRequired) {
            Name = name;
            IsRequired = isRequired;
        }
    }
}
