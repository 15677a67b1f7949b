using System.Linq;
using static DevExtreme.Declarations.DataTypes;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.Declarations.IntegrityValidator.Rules {
    /// <summary>
    /// Checks return types of a member's function types for unknown types.
    /// </summary>
    internal class PromiseReturnUnknownType {
        public static void Validate(HierarchicalMember member) {
            // A null Types list yields false after the null-coalescing, so nothing is logged.
            if (!member.Types?
                .OfType<Function>()
                .SelectMany(f => f.ReturnTypes)
                .NoneOrNull(i => i.Type == DataTypeName.Unknown)
                ?? false)
                Log.Error($"Functions return Promise of unknown type:\n{member.GetFullName(".")}. Try adding @docid tag to the type.");
        }
    }
}
