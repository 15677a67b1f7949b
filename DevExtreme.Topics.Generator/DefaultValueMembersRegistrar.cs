/*
 * Expands a member whose default is an object value into one extra property per key of that value,
 * each with that key's scalar default and flags marking inherited docs and a default-value member.
 * Dotted keys produce nested members. Each missing intermediate owner is created once, so the
 * generated hierarchy has no gaps.
 */
using System.Collections.Generic;
using System.Linq;
using DevExtreme.Declarations;
using DevExtreme.Infrastructure;
using DefaultValue = DevExtreme.Declarations.DefaultValue;

namespace DevExtreme.Topics.Generator
{
    class DefaultValueMembersRegistrar : RegistrarBase
    {
        static readonly IEqualityComparer<IReadOnlyList<string>> PathsComparer = new ListComparer<string>();

        public void Check(Member member, PartedString path)
        {
            if(!(member.Default is DefaultValue.MemberValue defVal)) return;

            foreach(var val in defVal.Values) {
                // Example: path "dxGrid.paging" with key "pager.visible" gives parts ["pager",
                // "visible"] and an extra member whose DocID is "dxGrid.paging.pager.visible".
                var relPath = new PartedString(val.Key, '.');
                var outMember = CreateExtraMember(path, relPath.Parts);
                outMember.Default = new DefaultValue.Scalar(val.Value);
                _extraMembers.Add(outMember);
            }
        }

        private HierarchicalMember CreateExtraMember(PartedString path, IEnumerable<string> relPathParts)
        {
            var newDocID = new PartedString(parts: path.Parts.Concat(relPathParts), '.');
            var hierarchicalMember = new HierarchicalMember {
                InternalName = newDocID.LastPart,
                Name = newDocID.LastPart,
                MemberType = MemberType.Property,
                DocID = new PartedString(newDocID, null)
            };
            hierarchicalMember.DocExt().HasInheritedDoc = true;
            hierarchicalMember.DocExt().IsDefaultValueMember = true;

            // For the example, the owner "dxGrid.paging.pager" is checked. CreateExtraMember and
            // CheckOwner recurse into each other, so a deeper key creates every intermediate
            // level.
            if(relPathParts.Count() > 1) {
                CheckOwner(path, relPathParts.SkipLast(1));
            }
            return hierarchicalMember;
        }

        private void CheckOwner(PartedString path, IEnumerable<string> relPathParts)
        {
            var fullPath = new PartedString(parts: path.Parts.Concat(relPathParts), '.');
            // The existence check stops keys that share an owner, such as "pager.visible" and
            // "pager.infoText", from adding it twice. Owners get no Default of their own.
            if(!_extraMembers.Any(m => m.DocID.CompareTo(fullPath) == 0))
                _extraMembers.Add(CreateExtraMember(path, relPathParts));
        }
    }
}
