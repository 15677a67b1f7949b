/*
 * Collects the full names of members marked as inline types in a plain list, so lookups are linear
 * and a member added twice is stored twice.
 */
using System.Collections.Generic;
using DevExtreme.Declarations;

namespace DevExtreme.Topics.Generator
{
    public class InlineTypeRegistry
    {
        private List<string> _inlineTypes;

        public IReadOnlyList<string> InlineTypes => _inlineTypes;

        public InlineTypeRegistry()
        {
            _inlineTypes = new List<string>();
        }

        public void Add(HierarchicalMember member)
        {
            AddTypeName(member.GetFullName());
        }

        public bool Contains(string value)
        {
            return _inlineTypes.Contains(value);
        }

        private void AddTypeName(string typeName) {
            _inlineTypes.Add(typeName);
        }

    }
}
