/*
 * Accepts a member only if it has a DocID and a Name, its member type is not Unknown and its
 * internal name is not "Enums".
 */
using DevExtreme.Declarations;
using DevExtreme.Infrastructure.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExtreme.Topics.Generator {
    public class GeneratorFilter {

        private IEnumerable<Func<HierarchicalMember, bool>> _filterPredicates;

        public GeneratorFilter() {

            _filterPredicates = new List<Func<HierarchicalMember, bool>>() {
                m => !string.IsNullOrEmpty(m.DocID),
                m => !string.IsNullOrEmpty(m.Name),
                m => m.MemberType != MemberType.Unknown,
                m => m.InternalName != "Enums"
            };
        }

        /// <summary>
        /// Every predicate must hold; All stops at the first one that fails.
        /// </summary>
        public bool IsMatch(HierarchicalMember member) => _filterPredicates.All(f => f(member));
    }
}
