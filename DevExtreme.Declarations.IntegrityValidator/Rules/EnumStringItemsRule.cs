/*
 * Reports string enums that have items containing quote characters, listing the offending items.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using DevExtreme.Infrastructure.Diagnostics;

namespace DevExtreme.Declarations.IntegrityValidator.Rules {
    public class EnumStringItemsRule {
        public static void Validate(HierarchicalMember member) {
            if(!(member is EnumMember enumMember)) {
                return;
            }

            // Enums whose item type is not string are never checked.
            if(enumMember.EnumDataType.Type != DataTypeName.String) {
                return;
            }

            // An item passes only with at least one character and no ' or "; so a'b is reported,
            // and so is an empty value.
            var withInnerQuotes = enumMember.EnumItems.Where(i => !Regex.IsMatch(i.Value, @"^[^""']+$")).ToArray();
            if(withInnerQuotes.Length == 0) {
                return;
            }

            var error = $"{member.GetFullName(".")}: {string.Join(",", withInnerQuotes.Select(i => $"'{i.Value}'"))}";
            Log.Error("String Enums have items with inner quotes:\n" + error);
        }
    }
}
