/*
 * Holds enum rules and merges them with enums declared in the sources. Rules arrive through
 * AddRule or Register, each with items and the option paths that use it. BuildInvertedOptionPaths
 * must then run so GetEnumName can map a path back to its enum. EnsureEnumItemsMatch and
 * SuggestEnumNames compare an option's sorted values with the rules. GetKnownEnums joins
 * declarations with rules and fills each enum's Renamings through the IRenamer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DevExtreme.Declarations;
using DevExtreme.Infrastructure;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.Infrastructure.Helpers;
using Newtonsoft.Json;

namespace DevExtreme.StrongMetaDataGenerator.Enums {
    public class EnumRenamingException : Exception {
        public EnumRenamingException(string message) : base(message) { }
    }
    
    public struct EnumsConfig {
        public Dictionary<string, EnumsRegistry.Rule> Enums;
        public Dictionary<string, Dictionary<string, string>> ItemsRenamings;

        public static EnumsConfig Load(string path) {
            var content = File.ReadAllText(path);

            return JsonConvert.DeserializeObject<EnumsConfig>(content);
        }
    }

    public class EnumsRegistry {
        private readonly Dictionary<string, StrongEnumItemInfo[]> _sortedEnumItems = new();
        private readonly Dictionary<string, string[]> _optionPaths = new();
        private Dictionary<string, string> _invertedOptionPaths;
        /// <summary>
        /// AddDeclaredEnum ignores the result of Add, so a declaration that this Name-based
        /// ByValueComparer deems equal to one already held is dropped without error.
        /// </summary>
        private readonly HashSet<(string Name, StrongEnumInfo EnumInfo)> _declaredEnums = new(new ByValueComparer<(string Name, StrongEnumInfo EnumInfo)>(e => e.Name));
        private readonly IRenamer _renamer;

        public EnumsRegistry(IRenamer renamer) {
            _renamer = renamer;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a repeated enum name, so each name can be
        /// registered once; both arrays may be null.
        /// </summary>
        public void Register(string enumName, StrongEnumItemInfo[] sortedEnumItems, string[] optionPaths) {
            _sortedEnumItems.Add(enumName, sortedEnumItems);
            _optionPaths.Add(enumName, optionPaths);
        }

        /// <summary>
        /// Must run after all registrations and before GetEnumName, which reads the map built here.
        /// Paths are matched ignoring case, and a path listed by two enums maps to the one
        /// enumerated later.
        /// </summary>
        public void BuildInvertedOptionPaths() {
            _invertedOptionPaths = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            foreach (var enumName in _optionPaths.Keys) {
                if (_optionPaths[enumName] is null) {
                    continue;
                }

                foreach (var optionName in _optionPaths[enumName]) {
                    _invertedOptionPaths[optionName] = enumName;
                }
            }
        }

        public void AddRule(string name, Rule rule) {
            var deprecatedItems = rule.DeprecatedItems ?? new Dictionary<string, string>();

            StrongEnumItemInfo[] itemInfos = null;

            // A rule without items registers null. For Items [a, b] with DeprecatedItems {b: a},
            // this builds a, then b marked deprecated with InsteadUse a.
            if (rule.Items is not null && rule.Items.Any()) {
                itemInfos = Array.ConvertAll(
                    rule.Items,
                    (i) => new StrongEnumItemInfo(
                        i,
                        deprecatedItems.ContainsKey(i),
                        deprecatedItems.ContainsKey(i) ? deprecatedItems[i] : null)
                    ).ToArray();
            }

            Register(name, itemInfos, rule.Options);
        }

        /// <summary>
        /// Returns null for a path that no rule lists.
        /// </summary>
        public string GetEnumName(string optionPath) {
            return !_invertedOptionPaths.ContainsKey(optionPath)
                ? null
                : _invertedOptionPaths[optionPath];
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unregistered name; a rule without items yields null.
        /// </summary>
        public IEnumerable<StrongEnumItemInfo> GetEnumValues(string name) {
            return _sortedEnumItems[name];
        }

        /// <summary>
        /// Except uses StrongEnumItemInfo equality (Name and Deprecated), so a value that differs
        /// only in its deprecation flag is both missing and redundant. Missing means the option has
        /// a value the rule lacks; redundant means the reverse.
        /// </summary>
        public void EnsureEnumItemsMatch(string optionPath, string enumName, IReadOnlyCollection<StrongEnumItemInfo> actualSortedItems) {
            var knownItems = _sortedEnumItems[enumName];

            var missingItems = actualSortedItems.Except(knownItems);

            if (missingItems.Any()) {
                throw new Exception($"Missing items in enum \"{enumName}\" for option \"{optionPath}\": {string.Join(",", missingItems)}.");
            }

            var redundantItems = knownItems.Except(actualSortedItems);

            if (redundantItems.Any()) {
                throw new Exception($"Redundant items in enum \"{enumName}\" for option \"{optionPath}\": {string.Join(",", redundantItems)}");
            }

            foreach (var item in knownItems) {
                if (!string.IsNullOrEmpty(item.InsteadUse) &&
                    !actualSortedItems.Any(other => other.Name == item.InsteadUse)) {
                    throw new Exception($"Deprecated item \"{item.Name}\" of enum \"{enumName}\" is redirected to an unknown item \"{item.InsteadUse}\"");
                }
            }
        }

        /// <summary>
        /// SequenceEqual makes order matter, so callers must pass values in the stored order.
        /// Entries for which NoneOrNull holds are skipped, which keeps itemless rules out.
        /// </summary>
        public string[] SuggestEnumNames(IReadOnlyCollection<StrongEnumItemInfo> sortedValues) {
            return _sortedEnumItems
                .Where(e => !e.Value.NoneOrNull())
                .Where(e => e.Value.SequenceEqual(sortedValues))
                .Select(e => e.Key)
                .ToArray();
        }

        public void AddDeclaredEnum(string name, EnumMember enumMember) {
            AddDeclaredEnum(name, new StrongEnumInfo {
                Items = enumMember
                    .EnumItems
                    .Select(i => new StrongEnumItemInfo(i.Value, i.IsDeprecated, i.Replacement))
                    .ToArray()
            });
        }

        public void AddDeclaredEnum(string name, StrongEnumInfo enumInfo) {
            _declaredEnums.Add((name, enumInfo));
        }

        public IDictionary<string, StrongEnumInfo> GetKnownEnums() {
            var knownEnums = _declaredEnums.ToDictionary(e => e.Name, e => e.EnumInfo);

            // A rule with items replaces the items of the same-named declaration in place, so the
            // rule's deprecation data wins.
            foreach (var (enumName, _) in _sortedEnumItems) {
                if (knownEnums.ContainsKey(enumName)) {
                    var enumInfo = knownEnums[enumName];
                    if (_sortedEnumItems[enumName] != null &&
                        _sortedEnumItems[enumName].Any()) {
                        // Both name lists are sorted ignoring case, so declared [B, a] fits rule
                        // items [a, B]; any extra or missing name throws.
                        if (!enumInfo.Items
                            .Select((i) => i.Name)
                            .OrderBy((i) => i, StringComparer.OrdinalIgnoreCase)
                            .SequenceEqual(
                                _sortedEnumItems[enumName].Select((i) => i.Name)
                                .OrderBy((i) => i, StringComparer.OrdinalIgnoreCase)
                                )) {
                            throw new Exception($"Error while patching declared enum '{enumName}': items not fit declaration");
                        }
                        enumInfo.Items = _sortedEnumItems[enumName];
                    }
                } else {
                    // A rule-only enum may have null Items, which ProcessRenamings tolerates.
                    knownEnums[enumName] = new StrongEnumInfo {
                        Items = _sortedEnumItems[enumName],
                        Renamings = null,
                    };
                }
            }

            // Renaming conflicts are logged only for declared enums and ignored for rule-only
            // ones; either way the enum stays in the result.
            return knownEnums
                .OrderBy(
                    e => e.Key,
                    StringComparer.OrdinalIgnoreCase)
                .ToDictionary(
                    e => e.Key,
                    e => {
                        try {
                            ProcessRenamings(e.Key, e.Value, _renamer);
                        } catch (EnumRenamingException exc) {
                            if (_declaredEnums.Any(d => d.Name == e.Key)) {
                                Log.Warn($"Enum: {e.Key}{Environment.NewLine}{exc.Message}{Environment.NewLine}");
                            }
                        }

                        return e.Value;
                    });
        }

        /// <summary>
        /// Manual Renamings entries win, and a generated name equal to the item adds nothing. Take
        /// item none: with no manual entry, a generated None adds none -&gt; None. If none -&gt;
        /// None was given by hand, none counts as a duplicate and EnumRenamingException is thrown
        /// after the loop.
        /// </summary>
        public static void ProcessRenamings(string enumName, StrongEnumInfo enumInfo, IRenamer renamer) {
            var duplicates = new List<string>();

            // An enum registered without items has nothing to rename.
            foreach (var item in enumInfo.Items ?? Enumerable.Empty<StrongEnumItemInfo>()) {
                var replaced = renamer.Process(enumName, item.Name);

                if (enumInfo.Renamings?.ContainsKey(item.Name) ?? false) {
                    // Добавить в duplicated только если он указан вручную и сгенерированный совпадает с ним.
                    // Иначе он попадет в renamings.
                    if (replaced == enumInfo.Renamings[item.Name]) {
                        duplicates.Add(item.Name);
                    }

                    continue;
                }

                if (replaced == item.Name) {
                    continue;
                }

                enumInfo.Renamings ??= new Dictionary<string, string>();

                enumInfo.Renamings[item.Name] = replaced;
            }

            if (duplicates.Any()) {
                var badRenamings = string.Join(", ", duplicates);

                throw new EnumRenamingException($"Duplicated renamings: {badRenamings}");
            }

            if (enumInfo.Renamings?.Count == 0) {
                enumInfo.Renamings = null;
            }
        }

        /// <summary>
        /// Config entry for one enum: its item names, the option paths that use it, and deprecated
        /// items mapped to their replacements.
        /// </summary>
        public struct Rule {
            public string[] Items;
            public string[] Options;
            public Dictionary<string, string> DeprecatedItems;
        }
    }
}
