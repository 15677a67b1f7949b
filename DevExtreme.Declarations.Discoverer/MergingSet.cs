/*
 * Deduplicates members by case-insensitive full name and member type. Each later duplicate is
 * merged into the first stored instance through the IMemberMerger. Members without a name are kept
 * apart and never merged.
 */
using System;
using System.Collections.Generic;
using DevExtreme.Declarations.Discoverer.Parsing;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.Declarations.Discoverer {
    class MergingSet {
        private readonly IMemberMerger _memberMerger;
        private readonly Dictionary<Key, HierarchicalMember> _members;
        private readonly List<HierarchicalMember> _membersWithoutID;

        public MergingSet(IMemberMerger memberMerger) {
            _memberMerger = memberMerger;
            _members = new Dictionary<Key, HierarchicalMember>(new IgnoreCaseComparer());
            _membersWithoutID = new List<HierarchicalMember>();
        }

        public HierarchicalMember Ensure(string fullName, MemberType memberType, HierarchicalMember member) {
            if (fullName == null) {
                // A null name skips deduplication, and the member is returned unchanged.
                _membersWithoutID.Add(member); 
                return member;
            }
            var key = new Key(fullName, memberType);
            if (_members.ContainsKey(key)) {
                // Adding the stored instance itself again does nothing, rather than merging it
                // into itself.
                if (!ReferenceEquals(_members[key], member)) {
                    _memberMerger.MergeInto(_members[key], member);
                }
            }
            else {
                _members[key] = member;
            }
            return _members[key];
        }

        private struct Key {
            public readonly string FullName;
            public readonly MemberType MemberType;

            public Key(string fullName, MemberType memberType) {
                FullName = fullName;
                MemberType = memberType;
            }
        }

        private class IgnoreCaseComparer : IEqualityComparer<Key> {
            public bool Equals(Key x, Key y) {
                // The default MemberType acts as a wildcard, so the name x with the default type
                // matches x with any type.
                return StringExtensions.EqualsIgnoreCase(x.FullName, y.FullName) && (x.MemberType == y.MemberType || x.MemberType == default(MemberType) || y.MemberType == default(MemberType));
            }

            public int GetHashCode(Key obj) {
                // Hashing only the name keeps keys that match through the wildcard in the same
                // bucket.
                return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.FullName);
            }
        }
    }
}
