/*
 * Holds the root members and two flattened lists derived from them. Refresh rebuilds AllMembers as
 * a pre-order walk of the roots and their nested members. It also rebuilds CustomTypes as the
 * distinct members referenced from any member's Types. Refresh runs in the constructor and after
 * RemoveMembers. The lists are snapshots, so they go stale if the member tree is changed directly
 * until Refresh is called.
 */
using DevExtreme.Infrastructure;
using System.Collections.Generic;
using System.Linq;

namespace DevExtreme.Declarations {
    public class HierarchicalMemberCollection {
        private readonly List<HierarchicalMember> _rootMembers;
        private readonly List<HierarchicalMember> _allMembers;
        private readonly List<HierarchicalMember> _customTypes;

        public readonly IReadOnlyList<HierarchicalMember> AllMembers;
        public readonly IReadOnlyList<HierarchicalMember> RootMembers;
        // All the types, mentioned in Types fields of the members
        public readonly IReadOnlyList<HierarchicalMember> CustomTypes;

        /// <summary>
        /// Considers only root members, sorted case-insensitively by InternalName, and is
        /// recomputed on each enumeration.
        /// </summary>
        public IEnumerable<HierarchicalMember> WrappableMembers =>
            RootMembers.Where(m => m.IsWrappable).OrderBy(m => m.InternalName, System.StringComparer.OrdinalIgnoreCase);

        public HierarchicalMemberCollection(IEnumerable<HierarchicalMember> rootMembers) {
            // ToList copies the input, so later changes to the caller's sequence do not affect the
            // roots.
            this._rootMembers = rootMembers.ToList();
            this.RootMembers = this._rootMembers.AsReadOnly();

            this._allMembers = new List<HierarchicalMember>();
            this.AllMembers = this._allMembers.AsReadOnly();

            this._customTypes = new List<HierarchicalMember>();
            this.CustomTypes = this._customTypes.AsReadOnly();
            Refresh();
        }

        public void Refresh() {
            _allMembers.Clear();
            _customTypes.Clear();
            var addedDataTypes = new HashSet<HierarchicalMember>(new ReferenceComparer<HierarchicalMember>());
            foreach (var member in GetAllMembers(_rootMembers)) {
                _allMembers.Add(member);
                // Members without Types contribute nothing to CustomTypes.
                if (member.Types != null)
                    foreach (var mr in member.Types.SelectMany(t => t.GetAllMemberRefs())) {
                        if (!addedDataTypes.Contains(mr.Member)) {
                            _customTypes.Add(mr.Member);
                            addedDataTypes.Add(mr.Member);
                        }
                    }
            }
        }
        public void RemoveMembers(IEnumerable<HierarchicalMember> members) {
            foreach (var rootMember in members)
                _rootMembers.Remove(rootMember);
            Refresh();
        }

        private static IEnumerable<HierarchicalMember> GetAllMembers(IEnumerable<HierarchicalMember> members) {
            foreach (var widget in members) {
                yield return widget;
                if (widget.NestedMembers.Count > 0)
                    foreach (var nested in GetAllMembers(widget.NestedMembers))
                        yield return nested;
            }
        }
    }
}
