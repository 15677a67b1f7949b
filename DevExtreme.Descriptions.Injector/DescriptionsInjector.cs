/*
 * Replaces inline stub markers in script text with descriptions from a table that maps each member
 * name to its field texts. ReplaceDescriptionStubs finds each stub through Stubs, turns its field
 * name into a StubField and looks up the member by docID. It then hands the member's fields to
 * GetDescription, which picks one text and normalizes it.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DevExtreme.Infrastructure.Diagnostics;

namespace DevExtreme.Descriptions.Injector {
    public class DescriptionsInjector {
        readonly Dictionary<string, Dictionary<string, string>> _topics;
            
        public DescriptionsInjector(Dictionary<string, Dictionary<string, string>> topics) {
            _topics = topics;
        }

        public string ReplaceDescriptionStubs(string text) {
            var result = text;

            // Matches come from the original text, but replacements go into result. Replace swaps
            // every copy of a stub at once, so later passes over a repeated stub change nothing.
            foreach (Match match in Stubs.GetStubMatches(text)) {
                var stubField = Stubs.ParseField(match.Value, match.Groups["field"].Value);
                var memberName = match.Groups["docID"].Value;

                var descriptions = _topics.GetValueOrDefault(memberName);

                if (descriptions is null) {
                    Log.Warn("Stubbed member not found: " + memberName);

                    // A stub for an unknown member is still removed, so no raw marker stays in the
                    // output.
                    result = result.Replace(match.Value, string.Empty);

                    continue;
                }

                result = result.Replace(match.Value, GetDescription(descriptions, stubField, memberName));
            }

            return result;
        }

        public static string GetDescription(Dictionary<string, string> descriptions, StubField stubField, string memberName) {
            var description = string.Empty;

            // A depNote stub reads the "depNote" key and warns when it is missing or empty; any
            // other field reads "shortDescription".
            if (stubField != StubField.None) {
                switch (stubField) {
                    case StubField.DepNote:
                        description = descriptions.GetValueOrDefault("depNote");
                        if (string.IsNullOrEmpty(description)) {
                            Log.Warn("Member has flag `deprecated`, but it has no deprecation note: " + memberName);
                        }
                        break;
                }
            }
            else {
                description = descriptions.GetValueOrDefault("shortDescription");
            }

            return DescriptionNormalizer.Normalize(description);
        }
    }
}
