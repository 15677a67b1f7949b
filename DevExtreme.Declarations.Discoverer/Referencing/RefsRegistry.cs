/*
 * Records inheritance and replacement links by name while members are being built, and later
 * attaches them to real members through a lookup function supplied by the caller. Registering only
 * stores (member, name) pairs. ResolveInheritance and ResolveReplacements must run after every
 * member those names refer to can be found by the lookup.
 */
using System;
using System.Collections.Generic;

namespace DevExtreme.Declarations.Discoverer.Referencing
{
    internal class RefsRegistry
    {
        private readonly List<(HierarchicalMember member, string parentName)> _baseMembers;
        private readonly List<(HierarchicalMember member, string replacementName)> _replacements;

        public RefsRegistry()
        {
            _baseMembers = new List<(HierarchicalMember member, string parentName)>();
            _replacements = new List<(HierarchicalMember member, string replacementName)>();
        }

        public void ResolveInheritance(Func<string, HierarchicalMember> memberGetter)
        {
            var resolvedMembers = new List<HierarchicalMember>();
            foreach (var (member, parentName) in _baseMembers)
            {
                // A parent the lookup cannot find is skipped without a message, and its child gets
                // no implicit inheritance.
                var parent = memberGetter.Invoke(parentName);
                if (parent != null)
                {
                    member.AddBase(parent);
                    resolvedMembers.Add(member);
                }
            }

            // Implicit inheritance is built only after every registered base has been attached,
            // and only for members that gained a base.
            var implicitInheritanceProcessor = new ImplicitInheritanceProcessor();
            foreach (var resolvedMember in resolvedMembers)
            {
                implicitInheritanceProcessor.BuildImplicitInheritance(resolvedMember);
            }
        }

        public void ResolveReplacements(Func<string, HierarchicalMember> memberGetter)
        {
            foreach (var (member, replacementName) in _replacements)
            {
                // Replacement is set to whatever the lookup returns, null included, so an unknown
                // name clears any existing replacement.
                member.Replacement = memberGetter.Invoke(replacementName);
            }
        }

        public void RegisterReplacement(HierarchicalMember member, string replacementName)
        {
            _replacements.Add((member, replacementName));
        }

        public void RegisterInheritance(HierarchicalMember child, string parentName)
        {
            _baseMembers.Add((child, parentName));
        }
    }
}
