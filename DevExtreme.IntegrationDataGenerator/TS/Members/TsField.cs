/*
 * Field member that writes "name: type;", or "name?: type;" when not required, through
 * TsBuilder.AppendField, never as static.
 */
namespace DevExtreme.IntegrationDataGenerator.TS.Members {

    public class TsField : TsMember {

        public readonly string Type;

        public TsField(string name, string type, bool isRequired = true) : base(name, isRequired) {
            Type = type;
        }

        public override void AppendTo(TsBuilder builder) {
            builder.AppendField(Name, Type, IsRequired);
        }
    }
}
