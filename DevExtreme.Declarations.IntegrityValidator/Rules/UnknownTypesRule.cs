/*
 * Collects a member's own types whose Type is DataTypeName.Unknown and logs a single error. The
 * error lists their TypeName values, a @docid hint and the source text of the member's locations.
 */
using System.Linq;
using System.Text;
using DevExtreme.Infrastructure;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.Declarations.IntegrityValidator.Rules {
    public class UnknownTypesRule {
        private readonly SourceProvider _sourceProvider;

        public UnknownTypesRule(SourceProvider sourceProvider) { _sourceProvider = sourceProvider; }

        public void Validate(HierarchicalMember member) {
            // A null Types falls back to an empty sequence, which leads to the early return below.
            var unknownTypes = member.Types?.Where(t => t.Type == DataTypeName.Unknown) ?? Enumerable.Empty<DataType>().ToArray();
            
            if (unknownTypes.NoneOrNull())
                return;

            var builder = new StringBuilder();
            builder.AppendLine(member.GetFullName(".") + " has unknown type:");
            // Two unknown types named A and B print as "A, B", and the following AppendLine ends
            // that line.
            builder.AppendJoin(", ", unknownTypes.Select(t => t.TypeName));
            builder.AppendLine();
            builder.AppendLine("Try adding @docid tag to the types.");
            builder.AppendLine(_sourceProvider.GetSource(member.SourceLocations));
                
            Log.Error(builder.ToString());
        }
    }
}
