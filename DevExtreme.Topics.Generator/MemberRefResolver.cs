/*
 * Maps doc IDs to member full names, so comma-separated ID lists from topic attributes can be
 * checked and paired with names. Members lacking either value are logged and left out of the map.
 */
using DevExtreme.Declarations;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.Infrastructure.Helpers;
using System.Collections.Generic;

namespace DevExtreme.Topics.Generator {
    public class MemberRefResolver {
        private Dictionary<string, string> _memberNamesByIds;

        public MemberRefResolver(HierarchicalMember[] members) {
            _memberNamesByIds = new Dictionary<string, string>();

            if(members.NoneOrNull()) {
                return;
            }

            foreach(var member in members) {
                var docID = member.DocID.Value;
                if(string.IsNullOrEmpty(docID)) {
                    Log.Error("Skipping member with empty DocID. FullName: '" + member.GetFullName() + "'");
                    continue;
                }
                var fullName = member.GetFullName();
                if(string.IsNullOrEmpty(fullName)) {
                    Log.Error("Skipping member with empty FullName. DocID: '" + docID + "'");
                    continue;
                }

                // If two members share a DocID, the later one's name wins.
                _memberNamesByIds[docID] = fullName;
            }
        }

        /// <summary>
        /// Trims each ID and keeps only known ones, returning the IDs and names as two comma-joined
        /// strings without spaces. For example, "a, b,x" with "x" unknown gives ("a,b",
        /// "NameA,NameB") and logs "x". If no ID is known, both strings are empty.
        /// </summary>
        public (string, string) ResolveMemberIds(string attributeValue) {
            var memberIds = new List<string>();
            var memberNames = new List<string>();

            var inheritedMemberIds = attributeValue.Split(',');
            foreach(var m in inheritedMemberIds) {
                var trimmed = m.Trim();
                if(!_memberNamesByIds.ContainsKey(trimmed)) {
                    Log.Error("Inheritance resolving failed: member '" + trimmed + "' not found");
                    continue;
                }
                memberIds.Add(trimmed);
                memberNames.Add(_memberNamesByIds[trimmed]);
            }
            return (string.Join(',', memberIds), string.Join(',', memberNames));
        }
    }
}
