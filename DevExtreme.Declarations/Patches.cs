/*
 * Recognizes options members as root members whose InternalName ends in "Options" after a word
 * prefix. GetOwningWidgetName extracts that prefix, and FormatOptionsNamePart splits "Options"
 * into its own name part.
 */
using System.Text.RegularExpressions;

namespace DevExtreme.Declarations {
    public static class Patches {
        public const string OPTIONS = "Options";
        /// <summary>
        /// At least one word character must come before "Options", so "Options" alone does not
        /// match. "dxButtonOptions" gives the widget name "dxButton".
        /// </summary>
        public static readonly Regex _optionsMemberRegex = new Regex(@"(?<widgetName>\w+)Options$", RegexOptions.Compiled);

        public static string GetOwningWidgetName(HierarchicalMember optionsMember) {
            var match = _optionsMemberRegex.Match(optionsMember.InternalName);
            if(!match.Success)
                return null;
            return match.Groups["widgetName"].Value;
        }
        public static bool IsOptionsMember(this HierarchicalMember member) {
            return member.Owner == null
                && _optionsMemberRegex.IsMatch(member.InternalName);
        }
        public static string FormatOptionsNamePart(this string name) {
            if(string.IsNullOrEmpty(name))
                return null;
            // For example, "dxFormOptions.items" becomes "dxForm.Options.items".
            return Regex.Replace(name, @"(\w)Options\.", "$1.Options.");
        }
    }
}
