/*
 * Reports through Log.Error each property member whose ActualTypes satisfy NoneOrNull. Members
 * that CheckOwnersAndSelf flags as hidden or deprecated are skipped. The message carries the
 * member's dotted full name and the source text that SourceProvider returns for its locations.
 */
using System.Text;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.Declarations.IntegrityValidator.Rules {
    public class MissedTypesRule {
        private readonly SourceProvider _sourceProvider;

        public MissedTypesRule(SourceProvider sourceProvider) { _sourceProvider = sourceProvider; }

        public void Validate(HierarchicalMember member) {
            if (member.MemberType != MemberType.Property)
                return;

            if (
                member.CheckOwnersAndSelf(m => m.IsHidden) ||
                member.CheckOwnersAndSelf(m => m.IsDeprecated))
                return;

            // The error is logged only when NoneOrNull holds for ActualTypes.
            if (!member.ActualTypes.NoneOrNull())
                return;

            var builder = new StringBuilder();
            builder.AppendLine(member.GetFullName(".") + " has no type (neither own nore inherited):");
            builder.AppendLine(_sourceProvider.GetSource(member.SourceLocations));

            Log.Error(builder.ToString());
        }
    }
}
