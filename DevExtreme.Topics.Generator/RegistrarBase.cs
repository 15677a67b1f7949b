/*
 * Base for registrars that collect additional members in a protected list filled by derived
 * classes, exposed to callers only as a read-only view of that same list.
 */
using System.Collections.Generic;
using DevExtreme.Declarations;

namespace DevExtreme.Topics.Generator {
    class RegistrarBase {
        protected readonly List<HierarchicalMember> _extraMembers;
        public readonly IReadOnlyList<HierarchicalMember> ExtraMembers;
        public RegistrarBase()
        {
            _extraMembers = new List<HierarchicalMember>();
            ExtraMembers = _extraMembers.AsReadOnly();
        }
    }
}
