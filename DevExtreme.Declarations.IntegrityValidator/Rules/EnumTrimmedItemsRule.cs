/*
 * Reports enums with items that start or end with a space, listing them quoted.
 */
using System;
using System.Linq;
using DevExtreme.Infrastructure.Diagnostics;

namespace DevExtreme.Declarations.IntegrityValidator.Rules {
    public class EnumTrimmedItemsRule {
        public static void Validate(HierarchicalMember member) {
            if(!(member is EnumMember enumMember)) {
                return;
            }

            // Only the space character counts, so " left" is reported while a leading tab is not.
            var notTrimmed = enumMember.EnumItems.Where(i => i.Value.StartsWith(' ') || i.Value.EndsWith(' ')).ToArray();
            if(notTrimmed.Length == 0) {
                return;
            }

            var error = $"{member.GetFullName(".")}: {string.Join(",", notTrimmed.Select(i => $"'{i.Value}'"))}";
            Log.Error("Enums have not trimmed items:\n" + error);
        }
    }
}
