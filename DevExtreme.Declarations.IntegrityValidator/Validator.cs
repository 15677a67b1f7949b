/*
 * Runs every integrity check over each discovered member and logs an error for each failed check,
 * then moves on, so one run can report many problems. Rules that take the SourceProvider are
 * created once per run and reused for all members, while the other rules are static and called
 * directly. The inline checks cover empty names, duplicate base references, cyclic nesting,
 * duplicate nested names, and arrays or promises on the member's own types whose items are
 * Unknown.
 */
using System;
using System.Collections.Generic;
using DevExtreme.Infrastructure.Diagnostics;
using System.Linq;
using DevExtreme.Infrastructure;
using static DevExtreme.Declarations.DataTypes;
using DevExtreme.Declarations.IntegrityValidator.Rules;

namespace DevExtreme.Declarations.IntegrityValidator {
    class Validator {
        public void Validate(IReadOnlyCollection<HierarchicalMember> members, SourceProvider sourceProvider) {
            // Built before the loop, so any state these rules keep spans all members.
            var missedTypesRule = new MissedTypesRule(sourceProvider);
            var unknownTypesRule = new UnknownTypesRule(sourceProvider);
            var partialDeclarationsRule = new PartialDeclarationsRule(sourceProvider);

            foreach(var member in members) {
                if(string.IsNullOrEmpty(member.InternalName)) {
                    Log.Error("Members with empty name detected:\n" + member.GetFullName("."));
                }
                // ReferenceComparer groups by identity, so only the same base instance listed
                // twice is reported, not two distinct bases that compare equal.
                if(member.BaseMembers
                    .GroupBy(b => b, new ReferenceComparer<HierarchicalMember>())
                    .Any(g => g.Count() > 1)) {
                    Log.Error("Members have duplicated refs to base:\n" + member.GetFullName("."));
                }
                // Looks for the member among its nested members at any depth.
                if(ContainsMember(member.NestedMembers, member)) {
                    Log.Error("Cyclic nesting detected:\n" + member.GetFullName("."));
                }
                // Names are compared exactly; two nested members with null names also form a
                // duplicate group.
                if(member.NestedMembers.GroupBy(n => n.InternalName).Any(g => g.Count() > 1)) {
                    Log.Error("Nested members with same names detected:\n" + member.GetFullName("."));
                }
                // Only direct items of the member's own array types are checked, and ?? false
                // covers a null Types.
                if(member.Types?.Any(t => t is DataTypes.Array a && a.ItemTypes?.Any(i => i.Type == DataTypeName.Unknown) == true) ?? false) {
                    Log.Error("Arrays don't have type:\n" + member.GetFullName("."));
                }
                if(member.Types?.Any(t => t is Promise p && p.ItemTypes?.Any(i => i.Type == DataTypeName.Unknown) == true) ?? false) {
                    Log.Error("Promises don't have type:\n" + member.GetFullName("."));
                }
                
                // The shown checks return nothing and all run for every member, so one member can
                // collect errors from several checks.
                UnknownParamTypes.Validate(member);
                UnknownReturnTypes.Validate(member);
                ArrayUnknownTypeParams.Validate(member);
                ArrayReturnUnknownType.Validate(member);
                PromiseUnknownTypeParams.Validate(member);
                PromiseReturnUnknownType.Validate(member);
                unknownTypesRule.Validate(member);
                missedTypesRule.Validate(member);
                InlineObjectsRule.Validate(member);
                ContainersHaveObjectTypeRule.Validate(member);
                EnumTrimmedItemsRule.Validate(member);
                EnumStringItemsRule.Validate(member);
                DataSourceNameRule.Validate(member);
                partialDeclarationsRule.Validate(member);
            }
        }

        /// <summary>
        /// Each member is searched once, so a cycle that does not hold the member ends the search.
        /// </summary>
        private bool ContainsMember(IEnumerable<HierarchicalMember> members, HierarchicalMember memberToFind, HashSet<HierarchicalMember> visited = null) {
            // The identity-based visited set is created once and shared by every recursive call.
            visited ??= new HashSet<HierarchicalMember>(new ReferenceComparer<HierarchicalMember>());
            foreach(var member in members) {
                if(member == memberToFind) {
                    return true;
                }
                // Add returns false for a member already searched. Example: A nests B, B nests C,
                // C nests B; searching for A visits B, then C, then skips B and returns false.
                if(visited.Add(member) && ContainsMember(member.NestedMembers, memberToFind, visited)) {
                    return true;
                }
            }
            return false;
        }
    }
}
