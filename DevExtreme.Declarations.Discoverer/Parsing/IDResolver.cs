using System.Collections.Generic;
using System.Linq;
using DevExtreme.Infrastructure;

namespace DevExtreme.Declarations.Discoverer.Parsing
{
    public class IDResolver
    {
        public static readonly string[] IDAttrs = { "const", "docid" };

        private static readonly Dictionary<string, MemberType> TypesByAttrName = new Dictionary<string, MemberType>
        {
            ["const"] = MemberType.Constant
        };

        /// <summary>
        /// Members declared with "const" become MemberType.Constant; those declared with "docid"
        /// stay Unknown, so their type is guessed from the ID and name. The ID is split on dots into
        /// parts.
        /// </summary>
        public (PartedString, MemberType) Resolve(MultiValueDictionary attrs)
        {
            var docIDAttrName = GetDocIDAttrName(attrs);
            return (
                new PartedString(attrs.GetValueOrDefault(docIDAttrName), '.'),
                TypesByAttrName.GetValueOrDefault(docIDAttrName, MemberType.Unknown)
            );
        }

        /// <summary>
        /// Exactly one of the ID attributes must be present; none or both throws
        /// MemberBuildException.
        /// </summary>
        private string GetDocIDAttrName(MultiValueDictionary attrs)
        {
            var attrsNames = IDAttrs.Where(attrs.ContainsKey).ToArray();
            if (attrsNames.Length > 1)
            {
                throw new MemberBuildException($"Only one ID attr could be used ({string.Join(", ", IDAttrs)})");
            }

            if (attrsNames.Length == 0)
            {
                throw new MemberBuildException($"ID attr missing ({string.Join(", ", IDAttrs)})");
            }

            return attrsNames.Single();
        }
    }
}
