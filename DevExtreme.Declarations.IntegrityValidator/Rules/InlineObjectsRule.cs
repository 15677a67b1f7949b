/*
 * Reports a member when a function type of it takes an inline object parameter that has a field
 * whose type contains Unknown at any depth.
 */
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.Infrastructure.Helpers;
using static DevExtreme.Declarations.DataTypes;
using System.Linq;

namespace DevExtreme.Declarations.IntegrityValidator.Rules {
    public class InlineObjectsRule {
        public static void Validate(HierarchicalMember member) {

            // ExpandDataType finds Unknown inside arrays, promises and function signatures of a
            // field's type, and fields with null Types are skipped.
            var fields = member.Types?
                .OfType<DataTypes.Function>()
                .SelectMany(f => f.Params)
                .SelectMany(p => p.Types)
                .OfType<InlineObject>()
                .SelectMany(o => o.Fields)
                .Where(f => f.Types?.SelectMany(DataTypeHelper.ExpandDataType).Any(t => t.Type == DataTypeName.Unknown) == true)
                .ToArray();

            if(fields.NoneOrNull()) {
                return;
            }

            // The message names only the member, not the offending fields.
            Log.Error("Members without type detected:\n" + member.GetFullName("."));
        }
    }
}
