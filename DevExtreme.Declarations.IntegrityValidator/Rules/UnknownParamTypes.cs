/*
 * Flattens the parameter types of a member's Function types and logs an error naming the member
 * when NoneOrNull fails for the DataTypeName.Unknown test.
 */
using System.Linq;
using static DevExtreme.Declarations.DataTypes;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.Declarations.IntegrityValidator.Rules {
    internal class UnknownParamTypes {
        public static void Validate(HierarchicalMember member) {
            // A null Types makes the comparison null == true, which is false, so nothing is
            // logged.
            if (!member.Types?.OfType<Function>().SelectMany(f => f.Params).SelectMany(t => t.Types)
                .NoneOrNull(paramType => paramType.Type == DataTypeName.Unknown) == true)
                Log.Error($"Functions have unknown param types:\n{member.GetFullName(".")}");
        }
    }
}
