/*
 * Removes references to a given member from another member's declared types. When such a reference
 * was found, it also copies the given member's props into the referencing member, so a type
 * reference becomes inline nested members.
 */
using System.Collections.Generic;
using System.Linq;

using DevExtreme.Declarations;
using static DevExtreme.Declarations.DataTypes;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.SmdCommon.Normalization {
    public class TypesEmbedder {
        public void Embed(HierarchicalMember member, HierarchicalMember target) {
            if (target.Types.NoneOrNull()) return;
            if (!RemoveType(member, target)) return;

            var typeNames = new HashSet<string>(target.NestedMembers.Select(p => p.InternalName));
            foreach (HierarchicalMember typeProp in member.GetAllProps()) {
                // Props whose internal name the target already has as a nested member are skipped,
                // so the target's existing definitions win.
                if (typeNames.Contains(typeProp.InternalName)) continue;

                target.BorrowNested(typeProp);
            }
        }
        
        public static bool RemoveType(HierarchicalMember member, HierarchicalMember target) {
            var (types, removed) = RemoveType(member, target.Types);
            if (!removed) return false;

            target.Types = types.ToArray();
            return true;
        }

        /// <summary>
        /// Direct MemberRef entries pointing to the member are dropped, or swapped for replacement
        /// when one is given. Array types are searched recursively with Any as the replacement, so
        /// [String, Array[ref]] becomes [String, Array[Any]] rather than an array with no item
        /// types.
        /// </summary>
        private static (IReadOnlyCollection<DataType>, bool) RemoveType(HierarchicalMember typeMember, IReadOnlyCollection<DataType> targetTypes, DataType replacement = null) {
            if (targetTypes.NoneOrNull()) return (targetTypes, false);

            var types = new List<DataType>();
            bool removed = false;
            foreach (DataType type in targetTypes) {
                if (type is MemberRef memberRef && memberRef.Member == typeMember) {
                    removed = true;
                    if (!(replacement is null)) types.Add(replacement);
                    continue;
                }

                if (type is Array array) {
                    var (itemTypes, arrayRemoved) = RemoveType(typeMember, array.ItemTypes, Any);
                    if (arrayRemoved) {
                        removed = true;
                        types.Add(new Array(itemTypes.ToArray()));
                        continue;
                    }
                }
                
                types.Add(type);
            }

            // When nothing matched, the original collection is returned unchanged.
            return (!removed ? targetTypes : types, removed);
        }
    }
}
