/*
 * Derives registration names from parted member names. BuildRegName leaves names that start with a
 * blacklisted prefix unchanged. For other names it strips "Methods" and "Events" suffixes from
 * every part, then may replace the last part with the public name through NormalizeName.
 */
using System.Collections.Generic;
using System.Linq;
using DevExtreme.Infrastructure;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.Declarations {
    public class MemberNameProvider {
        /// <summary>
        /// IsNotOptionsType matches these entries with a case-sensitive StartsWith, so the set's
        /// comparer matters only for lookups in the set itself.
        /// </summary>
        private static ICollection<string> BlackList = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase) { "LoadOptions" };

        public static PartedString BuildRegName(PartedString name, string publicName, MemberType type) {
            var result = new PartedString(name);
            if(IsNotOptionsType(result.Value))
                return result;

            RemoveSuffixes(ref result, new[] { "Methods", "Events" }, true);

            if(string.IsNullOrEmpty(publicName))
                return result;
            result.LastPart = NormalizeName(result.LastPart, publicName, type);
            return result;
        }
        public static bool IsOptionsMember(string rootMemberName) {
            return rootMemberName.EndsWith("Options", System.StringComparison.OrdinalIgnoreCase)
                && !IsNotOptionsType(rootMemberName);
        }
        /// <summary>
        /// A case-insensitive equal match returns the public spelling, so "option" with public name
        /// "Option" gives "Option". Methods and constructors also accept a prefix match, so "get"
        /// with "getValue" gives "getValue". Otherwise the name is kept.
        /// </summary>
        public static string NormalizeName(string name, string publicName, MemberType type) {
            if(publicName.EqualsIgnoreCase(name))
                return publicName;
            if(type == MemberType.Method || type == MemberType.Constructor)
                if(publicName.StartsWith(name, System.StringComparison.OrdinalIgnoreCase))
                    return publicName;

            return name;
        }

        private static void RemoveSuffixes(ref PartedString partedString, string[] suffixes, bool ignoreCase = false) {
            for(int i = 0; i < partedString.Count; i++)
                foreach(var suffix in suffixes) {
                    // The length check keeps a part equal to the suffix, such as "Events", from
                    // becoming empty.
                    if(partedString[i].Length > suffix.Length)
                        partedString[i] = partedString[i].RemoveSuffix(suffix, ignoreCase);
                }
        }

        private static bool IsNotOptionsType(string publicName) {
            // A null name yields false.
            return BlackList.Any(m => publicName?.StartsWith(m) ?? false);
        }
    }
}
