/*
 * Resolves a member's description attributes through inheritance. Register stores, by the member's
 * dotted full name, only the attributes that count as descriptions. ResolveDescriptions then
 * replaces each empty value with the first non-empty value found by searching base members depth
 * first. A member and all of its bases must be registered before any of them is resolved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExtreme.Declarations;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.Topics.Generator {
    public class DescriptionInheritanceResolver {
        Dictionary<string, Dictionary<string, string>> _descriptionAttributes;

        public DescriptionInheritanceResolver() {
            _descriptionAttributes = new Dictionary<string, Dictionary<string, string>>();
        }

        public void Register(HierarchicalMember member, Dictionary<string, string> attributes) {
            // Add throws when the same full name is registered twice.
            _descriptionAttributes.Add(member.GetFullName("."),
                attributes.Where(a => IsDescriptionAttribute(a.Key)).ToDictionary());
        }

        public IEnumerable<ParamInfo> ResolveDescriptions(HierarchicalMember member) {
            return _descriptionAttributes[member.GetFullName(".")].Select(attr => new ParamInfo(attr.Key, GetActualDescription(member, attr.Key, attr.Value)));
        }

        static bool IsDescriptionAttribute(string attributeName) {
            // Example: "shortDescription" is kept by the case-insensitive suffix test.
            // "fullDescription" is excluded only with that exact casing, and any key ending in
            // ").deprecated" is kept.
            return (attributeName.EndsWith("description", StringComparison.InvariantCultureIgnoreCase) &&
                    !attributeName.Equals("fullDescription")) ||
                   attributeName.EndsWith(").deprecated");
        }

        public static bool IsOverriddenDescription(string attrValue) {
            // An empty string marks a value to be inherited. A null means the attribute is absent
            // and is not treated as overridden.
            return attrValue == string.Empty;
        }

        string GetActualDescription(HierarchicalMember member, string attrName, string attrValue = null) {
            // Base members are looked up by full name, so every base must be registered first or
            // the lookup throws; a base without the attribute gives null and is skipped.
            var foundDescription = attrValue ?? _descriptionAttributes[member.GetFullName(".")].GetValueOrDefault(attrName);

            // Example: own value "", first base lacks the attribute (null, skipped), second base
            // has "Text", so the result is "Text". If no base yields a value, "" is returned. The
            // recursion lets a base's own empty value resolve through its own bases first.
            return !IsOverriddenDescription(foundDescription) ? foundDescription :
                member.BaseMembers.Select(m => GetActualDescription(m, attrName)).FirstOrDefault(d => !string.IsNullOrEmpty(d)) ??
                foundDescription;
        }
    }
}
