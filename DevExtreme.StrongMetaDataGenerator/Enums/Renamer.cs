/*
 * Renames enum items by regex. Each group whose key fully matches the enum name applies its
 * renamings in order, each a case-insensitive replace on the previous result.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DevExtreme.StrongMetaDataGenerator.Enums {
    public interface IRenamer {
        string Process(string enumName, string value);
    }

    public class Renamer : IRenamer {
        private readonly IReadOnlyDictionary<string, Dictionary<string, string>> _renamingGroups;

        public Renamer(IReadOnlyDictionary<string, Dictionary<string, string>> renamingGroups) {
            _renamingGroups = renamingGroups;
        }

        public string Process(string enumName, string value) {
            var replaced = value;

            foreach (var renamingGroup in _renamingGroups) {
                // The anchors make the key match the whole name, so Grid.* matches GridMode but
                // not DataGridMode; this match is case-sensitive.
                if (Regex.IsMatch(enumName, "^" + renamingGroup.Key + "$")) {
                    foreach (var renaming in renamingGroup.Value) {
                        replaced = Regex.Replace(replaced, renaming.Key, renaming.Value, RegexOptions.IgnoreCase);
                    }
                }
            }

            return replaced;
        }
    }
}
