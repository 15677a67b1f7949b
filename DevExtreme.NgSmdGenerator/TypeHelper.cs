/*
 * Classifies one declared data type into a ParsingResult of flags plus primitive, complex and item
 * name lists, and returns null for a name it cannot resolve. ParseCore tests the type in a fixed
 * order: array, promise, template, function or event, primitive mapping, member reference, filter
 * expression, then unknown or any. Arrays, promises and enums recurse through Parse, which applies
 * an override for names in Rules.KnownVizComplexTypes on top of ParseCore's answer. Top-level
 * member types that are not ambient are announced through OnComplexTypeParsed before their name is
 * recorded.
 */
using DevExtreme.Declarations;
using DevExtreme.Infrastructure.Helpers;
using DevExtreme.NgSmdGenerator.Patches;
using DevExtreme.SmdCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using DataType = DevExtreme.Declarations.DataType;

namespace DevExtreme.NgSmdGenerator {
    internal class TypeHelper {
        public class ParsingResult {
            public bool IsFilterExpr { get; set; }
            public bool IsTemplate { get; set; }
            public bool IsFunc { get; set; }
            public bool IsCollection { get; set; }
            public bool IsPromise { get; set; }
            public ICollection<string> PrimitiveTypes { get; set; }
            public ICollection<string> ComplexTypes { get; set; }
            public ICollection<string> ItemPrimitiveTypes { get; set; }
            public ICollection<string> ItemComplexTypes { get; set; }
            public ICollection<string> OptionTypes { get; set; }
        }

        /// <summary>
        /// Raised on each parse of a top-level member type that is neither ambient nor listed as
        /// non-complex, with that member as its argument.
        /// </summary>
        public event Action<HierarchicalMember> OnComplexTypeParsed;

        public ParsingResult Parse(DataType dataType) {
            var result = this.ParseCore(dataType);
            // A listed name always yields a result whose complex types include the name itself and
            // whose primitive types are exactly any, even when ParseCore returned null.
            if(Rules.KnownVizComplexTypes.Contains(dataType.TypeName)) {
                if(result == null) {
                    result = CreateEmptyResult();
                }

                result.ComplexTypes.Add(dataType.TypeName);
                result.PrimitiveTypes.Clear();
                result.PrimitiveTypes.Add("any");
            }

            return result;
        }

        /// <summary>
        /// Returns null for an unresolved type name, also inside an array or promise; callers treat
        /// that as an error.
        /// </summary>
        public ParsingResult ParseCore(DataType dataType) {
            var result = new ParsingResult {
                ComplexTypes = new HashSet<string>(),
                OptionTypes = new HashSet<string>(),
                PrimitiveTypes = new HashSet<string>(),
                ItemPrimitiveTypes = new HashSet<string>(),
                ItemComplexTypes = new HashSet<string>()
            };

            // Item flags such as IsFunc or IsTemplate are not carried over; only item names are
            // merged, and IsCollection is the one flag set.
            if(dataType is DataTypes.Array array) {
                var itemTypes = array.ItemTypes
                    .Select(Parse)
                    .ToArray();
                // An item type that cannot be classified makes the whole array unknown.
                if(itemTypes.Contains(null))
                    return null;

                foreach(var type in itemTypes.SelectMany(p => p.PrimitiveTypes))
                    result.ItemPrimitiveTypes.Add(type);

                foreach(var type in itemTypes.SelectMany(p => p.ComplexTypes))
                    result.ItemComplexTypes.Add(type);

                result.IsCollection = true;
                return result;
            }

            if(dataType is DataTypes.Promise promise) {
                // Parsed once, so the event handlers fire once for each item type.
                var itemTypes = promise.ItemTypes
                    .Select(Parse)
                    .ToArray();
                if(itemTypes.Contains(null))
                    return null;

                foreach(var type in itemTypes.SelectMany(p => p.PrimitiveTypes))
                    result.ItemPrimitiveTypes.Add(type);

                foreach (var type in itemTypes.SelectMany(p => p.ComplexTypes))
                    result.ItemComplexTypes.Add(type);
                
                // Flagged as a promise rather than a collection, although its item names are
                // merged the same way as for arrays.
                result.IsPromise = true;
                return result;
            }

            // A template contributes no names, only its flag, which Build later turns into the any
            // fallback.
            if(dataType.TypeName == "template") {
                result.IsTemplate = true;
                return result;
            }

            // Function and event types share one result: the Function name and the IsFunc flag.
            if(dataType is DataTypes.Function || dataType is DataTypes.EventType) {
                result.PrimitiveTypes.Add("Function");
                result.IsFunc = true;
                return result;
            }

            // The built-in mapping wins, and the five conditional names are tried only when it
            // yields null. So a reference to, say, TElement is recorded as that bare name and
            // never reaches the member branch below.
            var primitiveType = GetPrimitiveType(dataType) ?? ConditionalTypesPatch.GetPrimitiveType(dataType);
            if(primitiveType != null) {
                result.PrimitiveTypes.Add(primitiveType);
                return result;
            }

            if(dataType is DataTypes.MemberRef memberRef) {
                var member = memberRef.Member;

                // An enum becomes its underlying type plus string, so a numeric enum yields double
                // and string.
                if(member is EnumMember enumMember) {
                    result = this.Parse(enumMember.EnumDataType);
                    result.PrimitiveTypes.Add("string");
                    return result;
                }

                var memberName = member.GetFullName(".");
                // The qualified dotted name is recorded even for complex types, and
                // TypeImportsPatch matches against this form, as in the DevExpress.data.DataSource
                // keys.
                result.PrimitiveTypes.Add(member.GetNamespace() + "." + memberName);

                // Only members without an owner count as complex. Ambient types use their full
                // name with no separator, and the others get a name from ExtraObjectsProvider
                // after subscribers are notified.
                if(member.Owner == null && !Rules.KnownNonComplexTypes.Contains(memberName)) {
                    if(ObjectRegistry.AmbientComplexTypes.Contains(member.InternalName)) {
                        result.ComplexTypes.Add(member.GetFullName(String.Empty));
                    } else {
                        this.OnComplexTypeParsed?.Invoke(member);
                        result.ComplexTypes.Add(ExtraObjectsProvider.GetComplexTypeName(member));
                    }
                }

                return result;
            }

            // A filter expression carries only its flag, and its name lists stay empty.
            if(dataType.TypeName.EqualsIgnoreCase("filter expression")) {
                result.IsFilterExpr = true;
                return result;
            }

            // Only a name that no declaration resolves is unknown; a built-in type without a
            // mapping of its own is written as any.
            if(dataType.Type == DataTypeName.Unknown)
                return null;

            result.PrimitiveTypes.Add("any");
            return result;
        }

        /// <summary>
        /// Returns raw names such as double and bool, which StrongType.Builder later normalizes to
        /// number and boolean. Object, any and inline object collapse to any, and unmapped kinds
        /// return null.
        /// </summary>
        private static string GetPrimitiveType(DataType dataType) {
            switch(dataType.Type) {
                case DataTypeName.String:
					return "string";

				case DataTypeName.Element:
					return "Element";

				case DataTypeName.jQuery:
					return "jquery";

				case DataTypeName.Window:
					return "window";

				case DataTypeName.Date:
					return "date";

				case DataTypeName.Number:
					return "double";

                case DataTypeName.Boolean:
                    return "bool";

                case DataTypeName.RegExp:
                    return "RegExp";

                case DataTypeName.Getter:
                    return "getter";

                case DataTypeName.Void:
                    return "void";

                case DataTypeName.Undefined:
                    return "undefined";

                case DataTypeName.Object:
                case DataTypeName.Any:
                case DataTypeName.InlineObject:
                    return "any";

                case DataTypeName.Null:
                    return "null";

                case DataTypeName.True:
                    return "true";

                case DataTypeName.False:
                    return "false";

                default:
                    return null;
            }
        }

        /// <summary>
        /// Gives the same empty shape that ParseCore starts from, so Parse can add to any list
        /// without null checks.
        /// </summary>
        private static ParsingResult CreateEmptyResult() {
            return new ParsingResult {
                ComplexTypes = new HashSet<string>(),
                OptionTypes = new HashSet<string>(),
                PrimitiveTypes = new HashSet<string>(),
                ItemPrimitiveTypes = new HashSet<string>(),
                ItemComplexTypes = new HashSet<string>()
            };
        }
    }
}
