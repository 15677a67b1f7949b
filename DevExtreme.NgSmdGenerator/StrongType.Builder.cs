/*
 * Turns the declared data types of one option into a StrongType. Each type goes through
 * TypeHelper.Parse, and the results are merged into flags and name lists. Option-specific rules
 * then adjust them, and the primitive names are sorted and normalized. The Builder also gathers
 * every complex and item-complex name across all its Build calls into ComplexTypes, so a shared
 * instance accumulates names from every option it builds. Build throws when a type cannot be
 * classified.
 */
using DevExtreme.Declarations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace DevExtreme.NgSmdGenerator {
    internal class StrongType : SmdCommon.Type {
        public bool IsEvent;
        public bool IsPromise;
        /// <summary>
        /// Hash sets, so an item type reached through several declared types appears only once.
        /// </summary>
        public ICollection<string> ItemPrimitiveTypes = new HashSet<string>();
        public ICollection<string> ItemComplexTypes = new HashSet<string>();

        public class Builder {
            private readonly TypeHelper _typeParser;
            /// <summary>
            /// The set grows across Build calls and is never cleared here; ComplexTypes exposes the
            /// same set as a read-only view.
            /// </summary>
            private readonly HashSet<string> _complexTypes;
            public readonly IReadOnlyCollection<string> ComplexTypes;

            public Builder(TypeHelper typeParser) {
                this._typeParser = typeParser;
                this._complexTypes = new HashSet<string>();
                this.ComplexTypes = this._complexTypes;
            }

            public StrongType Build(string optionName, string optionFullName, DataType[] types, bool hasAcceptableValues, bool hasNestedOptions = false) {
                var result = new StrongType();

                // A missing type list is treated as a single any type, which parses to the any
                // primitive.
                if(types == null) {
                    types = new DataType[] { DataTypes.Any };
                }

                var isFuncFromTypes = false;

                var foundOptionTypes = new HashSet<string>();

                foreach(var type in types) {
                    var strongTypeInfo = this._typeParser.Parse(type);
                    if(strongTypeInfo == null)
                        throw new Exception($"\"{optionFullName}\" has unknown type. Try adding @docid tag to the type.");

                    // Complex and item-complex names go into both this result and the builder-wide
                    // set, while primitive names stay local to the result.
                    foreach(var ct in strongTypeInfo.ComplexTypes) {
                        result.ComplexTypes.Add(ct);
                        this._complexTypes.Add(ct);
                    }

                    foreach (var pt in strongTypeInfo.PrimitiveTypes)
                        result.PrimitiveTypes.Add(pt);

                    foreach (var pt in strongTypeInfo.ItemPrimitiveTypes)
                        result.ItemPrimitiveTypes.Add(pt);

                    // Option types are held back until after the clearing steps below, so the
                    // template, filter and event rules cannot drop them.
                    foreach(var t in strongTypeInfo.OptionTypes)
                        foundOptionTypes.Add(t);

                    foreach (var ict in strongTypeInfo.ItemComplexTypes) {
                        result.ItemComplexTypes.Add(ict);
                        this._complexTypes.Add(ict);
                    }

                    if(strongTypeInfo.IsCollection)
                        result.IsCollection = true;

                    if(strongTypeInfo.IsFilterExpr)
                        result.IsFilterExpr = true;

                    if(strongTypeInfo.IsFunc)
                        isFuncFromTypes = true;

                    if(strongTypeInfo.IsTemplate)
                        result.IsTemplate = true;

                    if(strongTypeInfo.IsPromise)
                        result.IsPromise = true;
                }

                // A type list that produced no names, such as one made only of a template or a
                // filter expression, falls back to any.
                if(!result.PrimitiveTypes.Any() && !result.ComplexTypes.Any() && !result.ItemPrimitiveTypes.Any() && !result.ItemComplexTypes.Any())
                    result.PrimitiveTypes.Add("any");

                // For a function type, an onClick-style name or a list with no primitive names
                // marks an event, and an event keeps no complex types; IsFunc is set either way.
                if(isFuncFromTypes) {
                    result.IsEvent = Regex.IsMatch(optionName, "^on[A-Z]") ||
                                              (!result.PrimitiveTypes.Any() && !result.ItemPrimitiveTypes.Any());

                    if(result.IsEvent)
                        result.ComplexTypes.Clear();

                    result.IsFunc = true;
                }

                // Templates and filter expressions drop their complex types but keep the any
                // fallback added above.
                if(result.IsTemplate || result.IsFilterExpr)
                    result.ComplexTypes.Clear();

                // This runs after the fallback, so an option with nested options and no other
                // names ends up with no primitive names.
                if(hasNestedOptions) {
                    result.PrimitiveTypes.Remove("any");
                }

                if(hasAcceptableValues && !result.PrimitiveTypes.Contains("string")) {
                    result.PrimitiveTypes.Add("string");
                }

                // A data source type discards option types and counts as a non-collection. It also
                // becomes a function when any declared type name contains function, in any letter
                // case.
                if(DataTypes.HasDataSourceType(types)) {
                    foundOptionTypes.Clear();

                    result.IsDataSource = true;
                    result.IsCollection = false;

                    if(types.Any(m => m.TypeName.ToLower().Contains("function"))) {
                        result.IsFunc = true;
                    }
                }

                // A collection-typed palette option also accepts a string.
                if(optionName == "palette" && result.IsCollection) {
                    result.PrimitiveTypes.Add("string");
                }

                // Added last, so these names survive every clear except the data source one.
                foreach(var t in foundOptionTypes)
                    result.ComplexTypes.Add(t);

                // Sorting uses the raw names before normalization, so bool, double becomes
                // boolean, number in that order. Complex names are sorted but never normalized,
                // and item lists are normalized but not sorted.
                result.PrimitiveTypes = result.PrimitiveTypes.OrderBy(i => i, StringComparer.OrdinalIgnoreCase).ToArray();
                result.ComplexTypes = result.ComplexTypes.OrderBy(i => i, StringComparer.OrdinalIgnoreCase).ToArray();

                NormalizePrimitiveTypes(result);

                return result;
            }

            private static void NormalizePrimitiveTypes(StrongType strongType) {
                strongType.PrimitiveTypes = NormalizePrimitiveTypes(strongType.PrimitiveTypes).ToArray();
                strongType.ItemPrimitiveTypes = NormalizePrimitiveTypes(strongType.ItemPrimitiveTypes).ToArray();
            }

            /// <summary>
            /// Names found in the case-insensitive table are replaced by their mapped list, with
            /// getter expanding to Function and string. Other names, such as Element or undefined,
            /// pass through unchanged.
            /// </summary>
            static IEnumerable<string> NormalizePrimitiveTypes(IEnumerable<string> types) {
                return types.SelectMany(t => TypeNormalizations.ContainsKey(t) ? TypeNormalizations[t] : new[] { t });
            }

            static Dictionary<string, string[]> TypeNormalizations = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase) {
                ["string"] = new[] { "string" },
                ["bool"] = new[] { "boolean" },
                ["double"] = new[] { "number" },
                ["int32"] = new[] { "number" },
                ["any"] = new[] { "any" },
                ["getter"] = new[] { "Function", "string" },
                ["date"] = new[] { "Date" },
                ["RegExp"] = new[] { "RegExp" },
                ["window"] = new[] { "Window" },
                ["jquery"] = new[] { "JQuery" },
                ["void"] = new[] { "void" }
            };
        }
    }
}
