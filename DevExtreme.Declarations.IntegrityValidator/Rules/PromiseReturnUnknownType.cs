/*
 * Flattens the return types of a member's Function types. It logs an error naming the member when
 * NoneOrNull fails for the test "a Promise with an item type of DataTypeName.Unknown".
 */
using System.Linq;
using static DevExtreme.Declarations.DataTypes;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.Declarations.IntegrityValidator.Rules {
    /// <summary>
    /// Checks promise return types of a member's function types for unknown item types.
    /// </summary>
    internal class PromiseReturnUnknownType {
        public static void Validate(HierarchicalMember member) {
            // When Types is null the negation stays null, and ?? false keeps the error from being
            // logged.
            if (!member.Types?
                .OfType<Function>()
                .SelectMany(f => f.ReturnTypes)
                .NoneOrNull(t => t is Promise p && p.ItemTypes?.Any(i => i.Type == DataTypeName.Unknown) == true)
                ?? false)
                Log.Error($"Functions return Promise of unknown type:\n{member.GetFullName(".")}. Try adding @docid tag to the type.");
        }
    }
}
