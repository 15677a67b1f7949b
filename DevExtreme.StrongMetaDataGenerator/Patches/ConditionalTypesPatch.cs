/*
 * Maps element-like member references to jquery and promise-like ones to any. Other names, and
 * data types that are not a MemberRef, give null.
 */
using DevExtreme.Declarations;
using static DevExtreme.Declarations.DataTypes;

namespace DevExtreme.StrongMetaDataGenerator.Patches {
    class ConditionalTypesPatch {
        public static string Resolve(DataType dataType) {
            return (dataType as MemberRef)?.Member?.InternalName switch {
                "TElement" or "DxElement" or "UserDefinedElement" => "jquery",
                "TPromise" or "DxPromise" => "any",
                _ => null
            };
        }
    }
}
