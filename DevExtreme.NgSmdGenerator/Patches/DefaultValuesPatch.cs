/*
 * Adds undefined to an option's primitive types when its declared default is the scalar value
 * undefined, so the generated type admits that default.
 */
using DevExtreme.Declarations;
using DevExtreme.NgSmdGenerator.Model;

namespace DevExtreme.NgSmdGenerator.Patches {
    public static class DefaultValuesPatch {
        private const string UNDEFINED = "undefined";

        internal static void TryAddUndefinedTypeForDefault(Option option, DefaultValue defaultValue) {
            // No type list or no default leaves the option unchanged, and an existing undefined
            // entry is never added a second time.
            if(option.PrimitiveTypes == null || defaultValue == null) {
                return;
            }

            if(option.PrimitiveTypes.Contains(UNDEFINED)) {
                return;
            }

            if(defaultValue is DefaultValue.Scalar defaultValueScalar && defaultValueScalar.Value == UNDEFINED) {
                option.PrimitiveTypes.Add(UNDEFINED);
            }
        }
    }
}
