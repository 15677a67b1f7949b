/*
 * Flattens the return types of a member's Function types and logs an error naming the member when
 * NoneOrNull fails for the DataTypeName.Unknown test.
 */
using System.Linq;
using static DevExtreme.Declarations.DataTypes;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.Declarations.IntegrityValidator.Rules {
    internal class UnknownReturnTypes {
        public static void Validate(HierarchicalMember member) {
            // A null Types leaves the negated result null, and ?? false stops the log.
            if (!member.Types?
                .OfType<Function>()
                .SelectMany(f => f.ReturnTypes)
                .NoneOrNull(returnType => returnType.Type == DataTypeName.Unknown)
                ?? false)
                Log.Error($"Functions have unknown return types:\n{member.GetFullName(".")}");
        }
    }
}
