/*
 * Checks one member's raw attributes. Forbidden attributes are logged as errors but never change
 * the result, and an entry is valid only when its required attributes are all present or all
 * absent.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DevExtreme.Infrastructure;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.Declarations.Discoverer.Parsing {
    internal class RawAttrsValidator {
        public IReadOnlyCollection<string> RequiredAttrs { get; set; }
        public IReadOnlyCollection<string> ForbiddenAttrs { get; set; }

        public bool IsValid(MultiValueDictionary attrs, FileLocation sourceLocation)
        {
            CheckForbiddenAttrs(attrs, sourceLocation);
            // For example, with the required keys a and b, an entry holding only a is invalid,
            // while an entry holding neither passes.
            var count = RequiredAttrs.Where((a) => attrs.ContainsKey(a)).Count();
            return count == RequiredAttrs.Count || count == 0;
        }

        private void CheckForbiddenAttrs(MultiValueDictionary attrs, FileLocation sourceLocation)
        {
            if (ForbiddenAttrs == null || ForbiddenAttrs.Count == 0)
            {
                return;
            }

            // Each forbidden entry is used as an unanchored regex pattern, so it also matches keys
            // that merely contain it.
            var detected = ForbiddenAttrs.Where(a => attrs.Keys.Any(k => Regex.IsMatch(k, a))).ToArray();
            if (detected.Length > 1)
            {
                LogError("Attributes are not supported: " + string.Join(", ", detected.Select(a => $"'{a}'")),
                    sourceLocation);
            }

            if (detected.Length == 1)
            {
                LogError($"Attribute is not supported: '{detected[0]}'", sourceLocation);
            }
        }

        private void LogError(string message, FileLocation sourceLocation) {
            Log.Error($"{message}\n\n{sourceLocation})");
        }
    }
}
