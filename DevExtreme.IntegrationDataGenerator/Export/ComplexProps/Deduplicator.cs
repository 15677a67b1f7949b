/*
 * Merges structurally identical complex-option descriptors found under different owners into one.
 * Input is grouped by ComplexPropDedupComparer, and the group member closest to the root is kept.
 * Any matching forced-name rule is applied to it. A group of two or more is returned as a detached
 * clone linked to the owners of every member.
 */
using System.Collections.Generic;
using System.Linq;
using DevExtreme.Infrastructure;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.IntegrationDataGenerator.Export.ComplexProps {
    public class Deduplicator {
        private readonly IReadOnlyCollection<ForcedNameRule> _forcedNameRules;
        private static readonly IEqualityComparer<ComplexPropDescr> DedupComparer = new ComplexPropDedupComparer();

        public Deduplicator(IReadOnlyCollection<ForcedNameRule> forcedNames) {
            _forcedNameRules = forcedNames;
        }

        public IReadOnlyCollection<ComplexPropDescr> Deduplicate(IEnumerable<ComplexPropDescr> props) {
            // Result entries count as the same only when they share a non-null Member and the same
            // actual name. Clones have Member cleared and hash to 0, so they are never merged with
            // one another here.
            var resultSet = new HashSet<ComplexPropDescr>(new UniversalComparer<ComplexPropDescr>(
                (x, y) => string.Equals(x.GetActualName(), y.GetActualName()) && x.Member == y.Member && !(x.Member is null && y.Member is null),
                obj => obj.Member?.GetHashCode() ?? 0));

            foreach (var propsGroup in props.GroupBy(p => p, DedupComparer)) {
                var dedupedGroup = propsGroup.ToArray();
                var originalProp = GetClosestToTheRoot(dedupedGroup);
                var forcedName = GetForcedName(dedupedGroup);
                if (!string.IsNullOrEmpty(forcedName)) {
                    // Set before cloning so that CloneWithoutRefs carries the forced name over to
                    // the merged descriptor.
                    originalProp.ForcedName = forcedName;
                }

                if (dedupedGroup.Length > 1) {
                    var updatedPropDescr = originalProp.CloneWithoutRefs();
                    var owners = dedupedGroup.Where(p => p.Owners != null).SelectMany(p => p.Owners);
                    // Each owner descriptor may be linked only once; if two group members share an
                    // owner, AddOwner throws.
                    foreach (var owner in owners) {
                        updatedPropDescr.AddOwner(owner);
                    }
                    resultSet.Add(updatedPropDescr);
                } else {
                    resultSet.Add(originalProp);
                }
            }
            return resultSet;
        }

        private static ComplexPropDescr GetClosestToTheRoot(IEnumerable<ComplexPropDescr> complexProps) {
            return complexProps.OrderBy(GetDepth)
                .FirstOrDefault();
        }

        /// <summary>
        /// Depth is one more than the shallowest owner's depth. A descriptor with no owners is 1
        /// and its direct child is 2, even when that child also sits deeper elsewhere.
        /// </summary>
        internal static int GetDepth(ComplexPropDescr p) =>
            (p.Owners.NoneOrNull()
                ? 0
                : p.Owners.Min(o => GetDepth(o.Descr))) + 1;

        private string GetForcedName(IReadOnlyCollection<ComplexPropDescr> propsGroup) {
            var propNames = propsGroup.Select(p => p.Member?.GetFullName(".")).ToArray();
            if (propNames.Any(string.IsNullOrEmpty)) {
                return null;
            }

            // A rule matches when its Members hold the full name of every group member; for
            // example, names a.b and c.b match a rule listing a.b, c.b and d. The first matching
            // rule wins.
            return _forcedNameRules?.FirstOrDefault(r => propNames.All(r.Members.Contains))?.Name;
        }
    }
}
