/*
 * Converts an option's declared data types and enum values into a Typing that holds flags
 * (collection, function, event, template, data source, filter expression) and an ordered list of
 * primitive, complex and enum types. Build takes the first non-null result from a registry
 * override, the data-source special cases and BuildCore. BuildCore calls ProcessTypes to sort each
 * DataType into a type set and an enum list, then prunes and rewrites that set in a fixed order.
 * Resolving member references raises OnMemberReferenced or OnEnumReferenced. Complex types found
 * as array items accumulate in _knownCollectionTypes across Build calls. Unresolvable types and
 * unknown enums throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DevExtreme.SmdCommon;
using DevExtreme.Declarations;
using static DevExtreme.Declarations.DataTypes;
using DevExtreme.Infrastructure.Helpers;
using DevExtreme.StrongMetaDataGenerator.Enums;
using DevExtreme.StrongMetaDataGenerator.Model;
using DevExtreme.StrongMetaDataGenerator.Patches;

namespace DevExtreme.StrongMetaDataGenerator {
    public class TypeImporter {
        /// <summary>
        /// Option full names whose enum is always a collection, even when no string or any
        /// collection type is present; matched case-insensitively.
        /// </summary>
        private static readonly ICollection<string> KnownCollectionEnums = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
            "dxScheduler.views",
            "DataGridColumn.filterOperations",
            "TreeListColumn.filterOperations"
        };
        /// <summary>
        /// Matched case-insensitively; ResolveComplexType returns the casing stored here rather
        /// than the casing it was given.
        /// </summary>
        private static readonly ICollection<string> KnownVizComplexTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
            "ChartCommonSeriesSettings",
            "PieChartCommonSeriesSettings",
            "PolarChartCommonSeriesSettings",
            "ChartSeries",
            "PolarChartSeries",
            "PieChartSeries",
            "VizFont",
            "GaugeIndicator",
            "VizRange"
        };
        /// <summary>
        /// Matches anywhere in the name, so "selectedIndex" or "itemCount" turn a resolved "double"
        /// into "int32".
        /// </summary>
        private static readonly Regex IntegerOptionRegex = new Regex(@"index|count|searchLength", RegexOptions.IgnoreCase);
        /// <summary>
        /// Exact names, ignoring case, that also turn "double" into "int32", e.g. "pageSize".
        /// </summary>
        private static readonly ICollection<string> KnownIntegerOptions = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
            "xs",
            "sm",
            "md",
            "lg",
            "pageSize",
            "rowspan",
            "colspan",
            "hidingPriority",
            "maxAppointmentsPerCell",
            "maxFilterQueryLength"
        };

        private readonly EnumsRegistry _enums;
        /// <summary>
        /// Filled as a side effect of ProcessTypes and never cleared.
        /// </summary>
        private readonly HashSet<string> _knownCollectionTypes;

        public TypeImporter(EnumsRegistry enums) {
            _enums = enums;
            _knownCollectionTypes = new HashSet<string>();
        }

        public event Action<HierarchicalMember> OnMemberReferenced;
        public event Action<string, EnumMember> OnEnumReferenced;

        /// <summary>
        /// Reflects only options already passed to Build, so the answer depends on import order.
        /// </summary>
        public bool IsKnownCollectionType(string name) => _knownCollectionTypes.Contains(name);

        public Typing Build(string optionName, string optionFullName, IEnumerable<DataType> types, IEnumerable<StrongEnumItemInfo> optionValues, bool hasNestedOptions) {
            var result =
                GetOverriddenStrongType(optionFullName) ??
                BuildDatasource(optionFullName, types) ??
                BuildCore(optionName, optionFullName, types, optionValues, hasNestedOptions);
            // Empty type lists become null, so consumers see null rather than an empty list.
            if (result.PrimitiveTypes.Count == 0) result.PrimitiveTypes = null;
            if (result.ComplexTypes.Count == 0) result.ComplexTypes = null;
            return result;
        }

        /// <summary>
        /// Types lists primitives before complex types, and each carries the override's collection
        /// flag; no enum entries are produced.
        /// </summary>
        private static Typing GetOverriddenStrongType(string optionFullName) {
            var overrideTypes = ObjectRegistry.GetOverriddenType(optionFullName);
            if (overrideTypes == null) return null;

            var result = new Typing {
                IsCollection = overrideTypes.IsCollection,
                IsFunc = overrideTypes.IsFunc,
                IsTemplate = overrideTypes.IsTemplate,
                IsDataSource = overrideTypes.IsDataSource,
                IsFilterExpr = overrideTypes.IsFilterExpr,
                PrimitiveTypes = overrideTypes.PrimitiveTypes,
                ComplexTypes = overrideTypes.ComplexTypes
            };

            var strongTypes = new List<TypeInfo>();
            if (result.PrimitiveTypes.Count > 0) strongTypes.AddRange(result.PrimitiveTypes.Select(t => TypeInfo.Primitive(t, overrideTypes.IsCollection)));
            if (result.ComplexTypes.Count > 0) strongTypes.AddRange(result.ComplexTypes.Select(t => TypeInfo.Complex(t, overrideTypes.IsCollection)));
            result.Types = strongTypes;

            return result;
        }

        /// <summary>
        /// Apart from the two hard-coded options, any data-source type gives IsDataSource, and
        /// IsFunc when a Function is also declared; Types stays unset on that path.
        /// </summary>
        private static Typing BuildDatasource(string optionFullName, IEnumerable<DataType> types) {
            if (optionFullName == "PivotGridDataSource.store") {
                return new Typing {
                    PrimitiveTypes = new[] { "any" },
                    Types = new[] { new TypeInfo("any", false, false, false) }
                };
            }
            if (optionFullName == "dxPivotGrid.dataSource") {
                return new Typing {
                    ComplexTypes = new[] { "PivotGridDataSource" },
                    Types = new[] { new TypeInfo("PivotGridDataSource", true, false, false) }
                };
            }
            if (DataTypes.HasDataSourceType(types)) {
                return new Typing {
                    IsDataSource = true,
                    IsFunc = types.Any(m => m is DataTypes.Function)
                };
            }
            return null;
        }

        private Typing BuildCore(string optionName, string optionFullName, IEnumerable<DataType> dataTypes, IEnumerable<StrongEnumItemInfo> optionValues, bool hasNestedOptions) {
            var result = new Typing();

            var (types, enums, isFunc, isTemplate, isFilterExpr) = ProcessTypes(optionName, optionFullName, dataTypes);
            result.IsTemplate = isTemplate;
            result.IsFilterExpr = isFilterExpr;

            // Extras are added before the emptiness check, so an option with only extras gets no
            // fallback "any".
            if (ObjectRegistry.ExtraComplexTypes.ContainsKey(optionFullName)) {
                foreach (var extra in ObjectRegistry.ExtraComplexTypes[optionFullName])
                    types.Add(TypeInfo.Complex(extra));
            }

            if (ObjectRegistry.ExtraPrimitiveTypes.ContainsKey(optionFullName)) {
                foreach (var extra in ObjectRegistry.ExtraPrimitiveTypes[optionFullName])
                    types.Add(TypeInfo.Primitive(extra));
            }

            // The fallback "any" may be removed later when enums or nested options exist.
            if (!types.Any())
                types.Add(TypeInfo.Primitive("any"));

            // Runs only when ProcessTypes found no enum reference. Values are sorted by name,
            // ignoring case, so matching against the registry does not depend on declaration
            // order.
            if (enums == null || enums.Count == 0) {
                var enumName = GetEnumName(optionFullName, optionValues?.OrderBy(v => v.Name, StringComparer.OrdinalIgnoreCase).ToArray());
                if (!string.IsNullOrEmpty(enumName)) {
                    // For example, a declared string[] makes the enum a collection.
                    var isCollection = KnownCollectionEnums.Contains(optionFullName)
                        || types.Any(t => t.IsCollection && (t.Name == "string" || t.Name == "any"));
                    enums = new[] { TypeInfo.Enum(enumName, isCollection) };

                    // Unless a Format complex type is present, the enum replaces string. If no
                    // string entry existed, every primitive goes instead: {string, boolean}
                    // becomes {boolean}, while {double} becomes empty.
                    if(!types.Any(t => t.IsComplex && t.Name == "Format")) {
                        if(types.RemoveWhere(t => t.Name == "string") <= 0) {
                            types.RemoveWhere(isPrimitive);
                        }
                    }
                }
            }

            // Captured before the later rewrites, so IsCollection reflects the types as first
            // built.
            var optionIsCollection = types.Any(t => t.IsCollection);
            var optionHasEnums = enums != null && enums.Count > 0;

            if (isFunc && !optionHasEnums && !result.IsTemplate && !result.IsFilterExpr) {
                // "onClick" counts as an event because of the "on" prefix and capital letter; so
                // does a function with no primitive alternatives.
                result.IsEvent = Regex.IsMatch(optionName, @"^on[A-Z]") || !types.Any(isPrimitive);
                // Types are also cleared when "any" is the only primitive: IsFunc is set, but
                // IsEvent may stay false.
                if (result.IsEvent || types.Count(isPrimitive) == 1 && types.First(isPrimitive).Name == "any") {
                    types.Clear();
                    result.IsFunc = true;
                }
            }

            var jqueryMark = types.SingleOrDefault(t => !t.IsComplex && t.Name == "jquery");
            // A jquery marker drops the plain string alternative unless enums are present.
            if (jqueryMark != null && !optionHasEnums) {
                types.Remove(findPrimitiveType("string"));
            }

            // Enums make "any" redundant, whether or not it is a collection.
            if (optionHasEnums) {
                types.RemoveWhere(t => t.Name == "any");
            }

            // With nested options, "any" and string[] are dropped so that the nested object type
            // remains.
            if (hasNestedOptions) {
                types.RemoveWhere(t => t.Name == "any" || t.IsCollection && t.Name == "string");
            }

            // Only enums added later can remain for templates and filter expressions.
            if (result.IsTemplate || result.IsFilterExpr) {
                types.Clear();
            }

            if (!optionFullName.EndsWith("selectedItems") && optionFullName != "dxTagBox.value") {
                // These two options keep any[] alongside their other types.
                ReplaceCollectionAny(types);
            }

            if (optionIsCollection) {
                if (result.IsFunc || result.IsTemplate || result.IsDataSource) {
                    throw new Exception($@"""{optionFullName}"": Unexpected case");
                }
            }

            // VizPalette is forced to a non-collection enum and paired with string[].
            var vizPalette = enums.SingleOrDefault(e => e.Name == "VizPalette");
            if (vizPalette != null) {
                enums.Replace(vizPalette, TypeInfo.Enum("VizPalette", isCollection: false));
                types.Add(TypeInfo.Primitive("string", true));
            }

            SquashCollectionsOfPrimitivesWithAny(types);

            // Enums join the set only now, so the removals above never touch them.
            if (enums != null && enums.Count > 0) {
                foreach (var e in enums) {
                    types.Add(e);
                }
            }

            RemoveNonCollectionDuplicates(types);

            // Non-enum types come before enums and primitives before complex types, then entries
            // are sorted by name.
            result.Types = types
                .OrderBy(t => t.IsEnum)
                .ThenBy(t => t.IsComplex)
                .ThenBy(t => t.Name)
                .ToArray();

            bool isPrimitive(TypeInfo t) => !t.IsComplex;

            TypeInfo findPrimitiveType(string name)
                => types.SingleOrDefault(t => !t.IsComplex && t.Name == name);

            result.IsCollection = optionIsCollection;
            // Collects the names of non-enum primitives in sorted order.
            foreach (var primitive in result.Types.Where(t => !t.IsComplex && !t.IsEnum))
                result.PrimitiveTypes.Add(primitive.Name);

            return result;
        }

        /// <summary>
        /// Checks run in a fixed order, and the first match wins: function or event, enum
        /// reference, template, filter expression, array, primitive, complex. Enums found as array
        /// items go into the type set as collection enums, not into the enum list, so BuildCore's
        /// enum lookup and "any" removal do not see them.
        /// </summary>
        private (HashSet<TypeInfo> Types, IList<TypeInfo> Enums, bool IsFunc, bool IsTemplate, bool IsFilterExpr) ProcessTypes(string optionName, string optionFullName, IEnumerable<DataType> dataTypes) {
            var types = new HashSet<TypeInfo>(TypeInfo.Comparer);
            var enums = new List<TypeInfo>();
            bool hasFunc = false, hasTemplate = false, hasFilterExpr = false;

            // Null or empty input yields empty results, and BuildCore then falls back to "any".
            if (dataTypes.NoneOrNull())
                return (types, enums, hasFunc, hasTemplate, hasFilterExpr);

            foreach (var actualType in dataTypes) {
                if (actualType is DataTypes.Function || actualType is DataTypes.EventType) {
                    hasFunc = true;
                    continue;
                }
                var enumRef = GetEnumReference(actualType);
                if (enumRef != null) {
                    enums.Add(TypeInfo.Enum(enumRef));
                    continue;
                }
                if (actualType.TypeName == "template") {
                    hasTemplate = true;
                    continue;
                }
                if (actualType.TypeName.EqualsIgnoreCase("filter expression")) {
                    hasFilterExpr = true;
                    continue;
                }

                if (actualType is DataTypes.Array arrayUnion) {
                    // Array items that resolve to nothing are skipped silently, whereas top-level
                    // types throw.
                    foreach (var memberType in arrayUnion.ItemTypes) {
                        var arrayMemberEnumRef = GetEnumReference(memberType);
                        if (arrayMemberEnumRef != null) {
                            types.Add(TypeInfo.Enum(arrayMemberEnumRef, isCollection: true));
                            continue;
                        }

                        var primitive = ResolvePrimitiveType(memberType);
                        if (!string.IsNullOrEmpty(primitive)) {
                            // Array item primitives skip the int32 adjustment applied to top-level
                            // doubles.
                            types.Add(new TypeInfo(primitive, false, true, false));
                            continue;
                        }

                        var complexTypeInArray = ResolveComplexType(memberType);
                        if (!string.IsNullOrEmpty(complexTypeInArray)) {
                            types.Add(TypeInfo.Complex(complexTypeInArray, true));
                            _knownCollectionTypes.Add(complexTypeInArray);
                            continue;
                        }
                    }
                    continue;
                }

                var primitiveType = ResolvePrimitiveType(actualType);
                if (!string.IsNullOrEmpty(primitiveType)) {
                    if (primitiveType == "double" && IsIntegerOption(optionName))
                        primitiveType = "int32";
                    types.Add(TypeInfo.Primitive(primitiveType));
                    continue;
                }

                var complexType = ResolveComplexType(actualType);
                if (!string.IsNullOrEmpty(complexType)) {
                    types.Add(TypeInfo.Complex(complexType));
                    // Format is recorded both as a complex type and as an enum.
                    if (complexType == "Format")
                        enums.Add(TypeInfo.Enum("Format"));
                    continue;
                }

                // Reached only when no branch above matched.
                throw new Exception($@"""{optionFullName}"" has unknown type. Try adding @docid tag to the type.");
            }

            return (types, enums, hasFunc, hasTemplate, hasFilterExpr);
        }

        /// <summary>
        /// All is true for an empty set, but Any is then false, so nothing changes. {string[],
        /// any[]} collapses to {any[]}, while {string[], boolean} is left alone.
        /// </summary>
        private static void SquashCollectionsOfPrimitivesWithAny(HashSet<TypeInfo> types) {
            if (types.All(t => t.IsCollection && !t.IsComplex)) {
                if (types.Any(t => t.Name == "any")) {
                    types.Clear();
                    types.Add(TypeInfo.Primitive("any", isCollection: true));
                }
            }
        }

        /// <summary>
        /// When any[] sits beside other types, it is removed and every remaining scalar becomes a
        /// collection: {any[], string} becomes {string[]}. A lone any[] is kept.
        /// </summary>
        private static void ReplaceCollectionAny(HashSet<TypeInfo> types) {
            var anyCollectionType = types.SingleOrDefault(t => t.IsCollection && t.Name == "any");
            if (anyCollectionType != null && types.Count > 1) {
                types.Remove(anyCollectionType);
                foreach (var type in types.Where(t => !t.IsCollection).ToArray()) {
                    types.Remove(type);
                    types.Add(new TypeInfo(type.Name, type.IsComplex, isCollection: true, type.IsEnum));
                }
            }
        }

        /// <summary>
        /// A scalar is dropped when a collection of the same name exists, enums included: {string,
        /// string[]} becomes {string[]}.
        /// </summary>
        private static void RemoveNonCollectionDuplicates(HashSet<TypeInfo> types) {
            var collectionTypes = types
                .Where(t => t.IsCollection)
                .Select(t => t.Name)
                .ToHashSet();
            types.RemoveWhere(t => !t.IsCollection && collectionTypes.Contains(t.Name));
        }

        private string ResolvePrimitiveType(DataType dataType) {
            // The patch resolver is consulted only when the primary resolver returns null.
            return PrimitiveTypes.Resolve(dataType) ?? ConditionalTypesPatch.Resolve(dataType);
        }

        private string ResolveComplexType(DataType type) {
            // Ambient types are named by full name without raising OnMemberReferenced. Every other
            // member reference raises it and takes its name from ExtraObjectsProvider.
            var memberTypeRef = type as DataTypes.MemberRef;
            if (memberTypeRef?.Member != null) {
                if (ObjectRegistry.AmbientComplexTypes.Contains(memberTypeRef.Member.InternalName)) {
                    return memberTypeRef.Member.GetFullName(string.Empty);
                }

                OnMemberReferenced?.Invoke(memberTypeRef.Member);
                return ExtraObjectsProvider.GetComplexTypeName(memberTypeRef.Member);
            }

            var typename = type.TypeName;
            // Without a member reference, fixed rules match on the lower-cased type name; the
            // Contains checks also accept longer names that include the key.
            var normalizedTypeName = typename.ToLower();
            if (KnownVizComplexTypes.Contains(typename)) return KnownVizComplexTypes.Where(m => m.Equals(typename, StringComparison.OrdinalIgnoreCase)).First();
            if (normalizedTypeName == "positionconfig") return "PositionConfig";
            if (normalizedTypeName.Contains("animationconfig")) return "AnimationConfig";
            if (normalizedTypeName == "format") return "Format";
            if (normalizedTypeName.Contains("formsimpleitem")) return "FormSimpleItem";

            return null;
        }

        private string GetEnumReference(DataType actualType) {
            // Only member references whose member is an EnumMember count as enums; the event
            // receives the member's internal name.
            if (!(actualType is DataTypes.MemberRef memberType)) return null;
            if (!(memberType.Member is EnumMember enumMember)) return null;
            OnEnumReferenced?.Invoke(memberType.Member.InternalName, enumMember);
            return memberType.Member.InternalName;
        }

        private string GetEnumName(string optionFullName, StrongEnumItemInfo[] sortedOptionValues) {
            if (sortedOptionValues.NoneOrNull()) return null;

            // Recorded before the lookup, so options whose lookup then throws are still recorded.
            Program.UsedEnumOptions.Add(optionFullName);

            var knownEnumName = _enums.GetEnumName(optionFullName);
            if (!string.IsNullOrEmpty(knownEnumName)) {
                _enums.EnsureEnumItemsMatch(optionFullName, knownEnumName, sortedOptionValues);

                return knownEnumName;
            }

            // Reports suggested enum names when there are any, and otherwise lists the option's
            // values.
            var enumNames = _enums.SuggestEnumNames(sortedOptionValues);
            throw new Exception($@"Unknown enum: ""{optionFullName}""" + (enumNames.Any() ? ". Suggested enums: " + string.Join(", ", enumNames) :
                @" : { " + string.Join(", ", sortedOptionValues.Select(i => $@"""{i.Name}""")) + " }"));
        }

        private static bool IsIntegerOption(string optionName)
            => IntegerOptionRegex.IsMatch(optionName) || KnownIntegerOptions.Contains(optionName);
    }
}
