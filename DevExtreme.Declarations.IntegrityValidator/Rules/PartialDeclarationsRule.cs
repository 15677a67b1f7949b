/*
 * Logs an error when a member has more than one source location and any of those paths ends in
 * "d.ts". The message carries the dotted full name and the source text of the locations.
 */
using System.Linq;
using System.Text;
using DevExtreme.Infrastructure.Diagnostics;

namespace DevExtreme.Declarations.IntegrityValidator.Rules {
    internal class PartialDeclarationsRule {
        private SourceProvider _sourceProvider;

        public PartialDeclarationsRule(SourceProvider sourceProvider) { _sourceProvider = sourceProvider; }

        public void Validate(HierarchicalMember member) {
            // True only when some location path ends with "d.ts"; a null location list gives
            // false.
            var hasDeclarationFile = member.SourceLocations?.Any(l => l.FilePath.EndsWith("d.ts")) == true;

            // With a null location list the lifted comparison is false, so a member with one
            // location or none is never logged.
            if (member.SourceLocations?.Count > 1 && hasDeclarationFile) {
                var builder = new StringBuilder();
                builder.AppendLine($"Partial declarations are not allowed: {member.GetFullName(".")}\n");
                builder.AppendLine(_sourceProvider.GetSource(member.SourceLocations));

                Log.Error(builder.ToString());
            }
        }
    }
}
