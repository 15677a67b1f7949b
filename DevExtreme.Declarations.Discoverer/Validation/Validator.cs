/*
 * Checks that the replacement and parent references of loaded members name known member IDs or
 * type IDs. The first broken reference throws a ValidationException that carries the member's
 * source text. Member references may be comma-separated lists whose items are checked one by one,
 * while a type reference is checked as one whole ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExtreme.Infrastructure.Diagnostics;

namespace DevExtreme.Declarations.Discoverer.Validation {
    public class Validator {
        private readonly ICollection<string> _memberIDs;
        private readonly ICollection<string> _typeIDs;
        private readonly ISourceProvider _sourceProvider;

        public Validator(ICollection<string> memberIDs, ICollection<string> typeIDs, ISourceProvider sourceProvider) {
            // A null collection becomes empty, so every reference checked against it counts as
            // unknown.
            _typeIDs = typeIDs ?? Array.Empty<string>();
            _memberIDs = memberIDs ?? Array.Empty<string>();
            _sourceProvider = sourceProvider;
        }

        public void Validate(IEnumerable<HierarchicalMember> members) {
            // The replacement check runs before the parent check, and the first member that fails
            // stops the loop.
            foreach (var member in members) {
                CheckReplacement(member);
                CheckParent(member);
            }
        }

        private void CheckParent(HierarchicalMember member) {
            // A member without a parent ID is not checked; otherwise every listed parent must be a
            // known member ID.
            if (string.IsNullOrEmpty(member.ParentID)) {
                return;
            }

            var unknownMembers = GetUnknownMembers(member.ParentID);
            if (unknownMembers.Count > 0) {
                throw new ValidationException($"Replacement refers to an unknown member: {string.Join(",", unknownMembers)}\nTry adding @docid tag to the member.", GetSource(member));
            }
        }

        private string GetSource(Member member) => _sourceProvider.GetSource(member.SourceLocations);

        private void CheckReplacement(Member member) {
            var kind = member.DocAttributes.ReplacementKind;
            var id = member.DocAttributes.ReplacementID;

            if (kind == ReplacementKind.None) {
                return;
            }

            // Any kind other than None needs a non-empty ID; kinds other than Member and Type pass
            // once the ID is present.
            if (string.IsNullOrEmpty(id)) {
                throw new ValidationException("Replacement no specified", GetSource(member));
            }

            switch (kind) {
                case ReplacementKind.Member:
                    var unknownMembers = GetUnknownMembers(id);
                    if (unknownMembers.Count > 0) {
                        throw new ValidationException($"Replacement refers to an unknown member: {string.Join(",", unknownMembers)}\nTry adding @docid tag to the member.", GetSource(member));
                    }
                    break;
                case ReplacementKind.Type:
                    if (!TypeExists(id)) {
                        throw new ValidationException($"Replacement refers to an unknown type: {id}\nTry adding @public tag to the type.", GetSource(member));
                    }
                    break;
            }
        }

        private bool MemberExists(string id) => _memberIDs.Contains(id);

        private bool TypeExists(string typeID) => _typeIDs.Contains(typeID);

        /// <summary>
        /// E.g. " a, b ,c" becomes "a", "b" and "c" after trimming, and each unknown item is
        /// returned; an empty item such as the one in "a,,b" is checked as the ID "".
        /// </summary>
        private IReadOnlyCollection<string> GetUnknownMembers(string joinedIds) => joinedIds
            .Trim()
            .Split(',')
            .Select(id => id.Trim())
            .Where(id => !MemberExists(id))
            .ToArray();
    }
}
