/*
 * Method member holding a name, return type, parameters and static and wrapping flags, written
 * through TsBuilder.AppendMethod. IsRequired is kept on the base but not passed to AppendMethod,
 * so the written signature does not show it.
 */
namespace DevExtreme.IntegrationDataGenerator.TS.Members {

    public class TsMethod : TsMember {

        public readonly string ReturnType;
        public readonly TsMethodParam[] Params;
        public readonly bool IsStatic;
        public readonly bool WrapParams;

        public TsMethod(string name, string returnValueType, TsMethodParam[] parameters, bool isRequired, bool isStatic = false, bool wrapParams = false) : base(name, isRequired) {
            ReturnType = returnValueType;
            Params = parameters;
            IsStatic = isStatic;
            WrapParams = wrapParams;
        }

        public override void AppendTo(TsBuilder builder) {
            builder.AppendMethod(Name, ReturnType, Params, IsStatic, WrapParams);
        }
    }
}
