/*
 * Collects parsed members into a name tree and records their inheritance and replacement links,
 * then assembles the tree and resolves type references, inheritance and replacements. Register has
 * to be called for every member before ResolveReferences, because both steps work on the same
 * shared state: the tree builder and the refs registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExtreme.Declarations.Discoverer.Referencing;
using DevExtreme.Infrastructure;

namespace DevExtreme.Declarations.Discoverer {
    public class MemberCollectionBuilder {
        readonly MemberTreeBuilder _treeBuilder;
        readonly RefsRegistry _refsRegistry;
        
        public MemberCollectionBuilder() {
            _treeBuilder = new MemberTreeBuilder();
            _refsRegistry = new RefsRegistry();
        }
        
        /// <summary>
        /// Returns every member, then only the top-level ones.
        /// </summary>
        public (IReadOnlyCollection<HierarchicalMember> AllMembers, IReadOnlyCollection<HierarchicalMember> RootMembers) ResolveReferences() {
            var (topMembers, allMembers) = _treeBuilder.Build();
            SetMissingFileNamespaces(topMembers);
            // Each member is keyed by its dot-joined full name, so two members with the same full
            // name make ToDictionary throw.
            var referenceResolver = new MemberReferenceResolver(allMembers.ToDictionary(m => m.GetFullName("."), m => m));
            // Resolves a name such as " a.b " by trimming it, splitting it on dots and rebuilding
            // the registration path with no member name and the default type. It yields null when
            // no tree node matches that path.
            HierarchicalMember MemberGetter(string name) => _treeBuilder.GetMember(MemberNameProvider.BuildRegName(new PartedString(name.Trim(), '.'), null, default).Parts);
            foreach (var member in allMembers.Where(m => m.Types?.Any() == true)) {
                referenceResolver.ResolveReferences(member);
            }
            // Inheritance is resolved before replacements, and both look members up through
            // MemberGetter.
            _refsRegistry.ResolveInheritance(MemberGetter);
            _refsRegistry.ResolveReplacements(MemberGetter);
            return (allMembers, topMembers);
        }
        
        public void Register(HierarchicalMember member, IReadOnlyList<string> nameParts) {
            // Adding the same instance again at the same path returns false, so its links are not
            // recorded twice.
            if (!_treeBuilder.Add(member, nameParts)) return;
            if (!string.IsNullOrEmpty(member.ParentID)) {
                foreach (var parentID in member.ParentID.Split(',')) {
                    _refsRegistry.RegisterInheritance(member, parentID);
                }
            }
            if (!string.IsNullOrEmpty(member.DocAttributes.ReplacementID)) {
                _refsRegistry.RegisterReplacement(member, member.DocAttributes.ReplacementID);
            }
        }
        
        public HierarchicalMember GetTopMember(string name) => _treeBuilder.GetTopMember(name);
        
        public void SetTopMember(string name, HierarchicalMember member) => _treeBuilder.SetTopMember(name, member);
        
        static void SetMissingFileNamespaces(IEnumerable<HierarchicalMember> topMembers) {
            foreach (var topMember in topMembers) {
                if (string.IsNullOrEmpty(topMember.FileNamespace)) {
                    // An empty namespace is filled from the first nested member that has one, and
                    // stays null when none does.
                    topMember.FileNamespace = topMember.NestedMembers.Select(m => m.FileNamespace).FirstOrDefault(s => !string.IsNullOrEmpty(s));
                }
            }
        }
    }
}
