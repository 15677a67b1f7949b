/*
 * Flattens the types of every parameter of a member's Function types. It logs an error naming the
 * member when NoneOrNull fails for a Promise whose item types include DataTypeName.Unknown.
 */
using System.Linq;
using static DevExtreme.Declarations.DataTypes;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.Declarations.IntegrityValidator.Rules {
    /// <summary>
    /// Checks promise parameter types of a member's function types for unknown item types.
    /// </summary>
    internal class PromiseUnknownTypeParams {
        public static void Validate(HierarchicalMember member) {
            // Since ! binds before == true, a null Types gives null and nothing is logged.
            if (!member.Types?.OfType<Function>().SelectMany(f => f.Params)
                .SelectMany(t => t.Types).NoneOrNull(t => t is Promise p && p.ItemTypes?.Any(i => i.Type == DataTypeName.Unknown) == true) == true)
                Log.Error($"Functions have Promise of unknown type as params:\n{member.GetFullName(".")}. Try adding @docid tag to the type.");
        }
    }
}
