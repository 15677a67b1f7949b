/*
 * Propagates inheritance from base members down to nested members of the same name, recursively.
 * BuildImplicitInheritance first processes each base, then gathers the props of all bases and
 * links each own nested member to the base props whose names match it. For widgets it also adds
 * the options link through Patches.FixOptionsInheritance, and finally it processes every linked
 * member the same way. One instance remembers finished members, so a repeated call on the same
 * member does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExtreme.Declarations.MetaDataModel;

namespace DevExtreme.Declarations.Discoverer.Referencing {
    public class ImplicitInheritanceProcessor {
        /// <summary>
        /// A member is recorded only after its whole processing, including the recursion into
        /// linked members, has finished.
        /// </summary>
        private readonly HashSet<HierarchicalMember> _alreadyProcessed;

        public ImplicitInheritanceProcessor() {
            _alreadyProcessed = new HashSet<HierarchicalMember>();
        }

        public void BuildImplicitInheritance(HierarchicalMember member) {
            if (_alreadyProcessed.Contains(member)) {
                return;
            }

            // Uses the loader's comparer, so base props it treats as equal are gathered once even
            // when several bases expose them.
            var baseProps = new HashSet<HierarchicalMember>(MembersLoader.MemberRefComparer);

            foreach (var baseMember in member.BaseMembers) {
                BuildImplicitInheritance(baseMember);
                foreach (var prop in baseMember.GetAllProps(false)) {
                    baseProps.Add(prop);
                }
            }

            // Names match ignoring case, e.g. a base "text" links to an own "Text"; own nested
            // names must therefore be unique ignoring case, or ToDictionary throws.
            var memberPropMap = member.NestedMembers.ToDictionary(m => m.InternalName, m => m, StringComparer.OrdinalIgnoreCase);

            var resultPatchedMembers = new List<HierarchicalMember>();
            foreach (var baseProp in baseProps) {
                if (memberPropMap.ContainsKey(baseProp.InternalName)) {
                    var target = memberPropMap[baseProp.InternalName];
                    target.AddBase(baseProp);
                    resultPatchedMembers.Add(target);
                }
            }

            if (member is WidgetMember widget) {
                Patches.FixOptionsInheritance(widget, resultPatchedMembers);
            }

            // Linked members are processed only after all of them and the options member have been
            // collected.
            foreach (var patchedMember in resultPatchedMembers) {
                BuildImplicitInheritance(patchedMember);
            }
            _alreadyProcessed.Add(member);
        }
    }
}
