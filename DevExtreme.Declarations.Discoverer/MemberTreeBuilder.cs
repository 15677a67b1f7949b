/*
 * Keeps members in a tree of nodes keyed case-insensitively by name part, under a hidden root.
 * Each node starts with a placeholder member, which a registered member replaces. Add and
 * GetMember walk the same path of parts from the root. Build then copies the node structure into
 * the members themselves by attaching each child's member to its parent's member. Build reads the
 * tree as it stands, so members added after it runs are not attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExtreme.Infrastructure;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.Declarations.Discoverer {
    class MemberTreeBuilder {
        private readonly Node _root;

        public MemberTreeBuilder() {
            _root = new Node(null, null);
        }

        public (IReadOnlyCollection<HierarchicalMember> rootMembers, IReadOnlyCollection<HierarchicalMember> allMembers) Build() {
            var allMembers = new List<HierarchicalMember>();

            foreach (var nestedNode in _root.Nested) {
                PropagateNestedToMember(nestedNode);
            }
            return (
                _root.Nested.Select(n => n.Member).Where(m => m != null).ToArray(),
                allMembers
            );
            
            // Works depth-first: a member is listed before its children, and each child is fully
            // built before it is attached. For the path a.b.c the list order is a, b, c. The
            // root's own placeholder is never listed.
            void PropagateNestedToMember(Node node) {
                allMembers.Add(node.Member);
                if (node.NestedCount == 0) return;
                foreach (var child in node.Nested) {
                    PropagateNestedToMember(child);
                    node.Member.AddNested(child.Member);
                }
            }
        }

        public bool Add(HierarchicalMember member, IReadOnlyList<string> nameParts) {
            var node = _root;
            // Missing nodes are created along the way. Adding ["dxButton","onClick"] to an empty
            // tree makes both nodes, and dxButton keeps its placeholder until it is registered
            // itself.
            for (var i = 0; i < nameParts.Count; i++) {
                var part = nameParts[i];
                if (node.HasNested(part)) {
                    node = node[part];
                }
                else {
                    var newNode = new Node(node, part);
                    node.AddNested(part, newNode);
                    node = newNode;
                }
            }

            // A different member at the same path replaces the previous one, whether that was a
            // placeholder or a registered member.
            if (ReferenceEquals(node.Member, member)) return false;
            
            node.Member = member;
            return true;
        }

        public HierarchicalMember GetMember(IReadOnlyList<string> nameParts) {
            var currentNode = _root;
            foreach (var part in nameParts) {
                // An unknown path gives null, while a node that exists but was never registered
                // gives its placeholder.
                if (!currentNode.HasNested(part)) return null;
                currentNode = currentNode[part];
            }
            return currentNode.Member;
        }

        public HierarchicalMember GetTopMember(string name) {
            return _root[name]?.Member;
        }

        public void SetTopMember(string name, HierarchicalMember member) {
            // Only top-level names can be replaced, and an unknown name throws instead of creating
            // a node.
            if (_root[name] == null) throw new ArgumentException("Failed to update node: " + name + " not found", nameof(name));
            _root[name].Member = member;
        }

        private class Node {
            public readonly Node Owner;
            public readonly Dictionary<string, Node> _nested;

            public Node(Node owner, string name) {
                Owner = owner;
                _nested = new Dictionary<string, Node>(StringComparer.OrdinalIgnoreCase);
                // The child of a node that has a member gets a DocID built from that member's
                // DocID and its own name; otherwise the name alone is split on dots.
                var regName = owner?.Member != null ? new PartedString(owner.Member.DocID, name) : new PartedString(name, '.');
                Member = new HierarchicalMember {
                    DocID = regName,
                    Name = name,
                    InternalName = name,
                };
            }

            public IEnumerable<Node> Nested => _nested.Values;
            public HierarchicalMember Member { get; set; }
            public int NestedCount => _nested.Count;

            public bool HasNested(string key) {
                return _nested.ContainsKey(key);
            }

            public Node this[string key] => key != null && _nested.TryGetValue(key, out var node) ? node : null;

            public void AddNested(string key, Node node) {
                _nested[key] = node;
            }
            
            public void RemoveNested(Node node) {
                _nested.RemoveByValue(node);
            }
        }

        public void RemoveMatchingNested(Predicate<Member> match) {
            RemoveMatchingNested(_root, match);
        }

        private void RemoveMatchingNested(Node node, Predicate<Member> match) {
            foreach (var nested in node.Nested.ToArray()) {
                // Removing a matching node drops its whole subtree, while non-matching nodes are
                // searched further. The array copy lets the dictionary change during the loop.
                if (nested.Member != null && match(nested.Member)) {
                    node.RemoveNested(nested);
                } else {
                    RemoveMatchingNested(nested, match);
                }
            }
        }
    }
}
