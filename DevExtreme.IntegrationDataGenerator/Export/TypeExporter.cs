/*
 * Maps declaration data types into serializable type descriptors. GetTypes is the entry point: it
 * exports each declared type of a member through the shared Instance, adds a string descriptor
 * carrying the member's acceptable values when the member can be a string, and merges duplicates.
 * Export and ExportType recurse through arrays, functions, inline objects and enums. Custom-type
 * references become named descriptors and are recorded in a set on the exporter, so Instance
 * accumulates them across all calls. TestingWrapper exposes the private merge and a fresh exporter
 * for tests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DevExtreme.Declarations;
using static DevExtreme.Declarations.DataTypes;
using DevExtreme.Declarations.Helpers;
using DevExtreme.Infrastructure;
using DevExtreme.Infrastructure.Helpers;
using DevExtreme.IntegrationDataGenerator.Infrastructure;
using DevExtreme.IntegrationDataGenerator.Model.Types;
using DevExtreme.IntegrationDataGenerator.Patches;
using Array = DevExtreme.Declarations.DataTypes.Array;

namespace DevExtreme.IntegrationDataGenerator.Export
{
    public class TypeExporter {
        /// <summary>
        /// Members referenced as custom types during export; entries are only ever added, so the
        /// set grows for the lifetime of the exporter.
        /// </summary>
        private readonly HashSet<HierarchicalMember> _customTypes;

        public TypeExporter()
        {
            _customTypes = new HashSet<HierarchicalMember>(new ReferenceComparer<HierarchicalMember>());
        }
        
        public IReadOnlyCollection<HierarchicalMember> CustomTypes => _customTypes;

        public static IEnumerable<TypeDescr> GetTypes(HierarchicalMember member)
        {
            var types = member.ActualTypes;
            var descriptors = new List<TypeDescr>();
            // Undefined types are skipped here, even though ExportType would otherwise map
            // Undefined to Any.
            if (types != null)
            {
                descriptors.AddRange(
                    types.Where(t => t.Type != DataTypeName.Undefined)
                        .SelectMany(Instance.Export));
            }

            if (!member.AcceptableValues.NoneOrNull()
                && types != null
                && types.Any(t => t.Type == DataTypeName.String))
            {
                // Acceptable values are attached only when a string type is declared; a single
                // quote at the start or end is replaced with a double quote, so 'left' becomes
                // "left".
                descriptors.Add(new TypeDescr(nameof(System.String))
                {
                    AcceptableValues = member.AcceptableValues
                        .Select(e => Regex.Replace(e.Value, "^'|'$", "\""))
                        .ToArray()
                });
            }

            // Merging goes through Instance because Distinct is an instance method, though it
            // reads no exporter state.
            return Instance.Distinct(descriptors);
        }

        public IReadOnlyCollection<TypeDescr> Export(DataType type)
        {
            // Element expands to String or Function, and the selector-like and event-string kinds
            // also allow an array of any items.
            switch (type.Type)
            {
                case DataTypeName.Element:
                    return new[] { new TypeDescr(nameof(System.String)), new TypeDescr(nameof(Function)) };
                case DataTypeName.Selector:
                case DataTypeName.EventNamespace:
                case DataTypeName.Buttons:
                case DataTypeName.PlainEventString:
                    return new[] { new TypeDescr(nameof(System.String)), new TypeDescr(nameof(Function)), ExportArray(new Array(DataTypes.Any)) };
            }
            
            // Every other kind yields exactly one descriptor.
            return new[] { ExportType(type) };
        }

        private IEnumerable<TypeDescr> Distinct(IEnumerable<TypeDescr> descriptors)
        {
            // Only type names that occur at least twice, with at least one entry carrying
            // acceptable values, are merged.
            var groupsWithAcceptableValues = descriptors
                .GroupBy(d => d.Type)
                .Where(g => g.Count() > 1)
                .Where(g => g.Any(d => !d.AcceptableValues.NoneOrNull()));
            
            // Example: String with ["a"], String with ["b"] and a plain String collapse into one
            // String with ["a","b"], and the plain entry is absorbed, so the result stays a
            // restricted string. The final Distinct then drops remaining duplicates whose
            // Stringify output matches.
            return descriptors
                .Except(groupsWithAcceptableValues.SelectMany(g => g))
                .Concat(groupsWithAcceptableValues
                    .Select(g =>
                        new TypeDescr(g.Key)
                        {
                            AcceptableValues = g
                                .Where(d => !d.AcceptableValues.NoneOrNull()).SelectMany(d => d.AcceptableValues)
                                .Distinct()    
                                .ToArray()
                        })
                )
                .Distinct(TypeByNameComparer);
        }
        
        private static readonly IEqualityComparer<TypeDescr> TypeByNameComparer = 
            new ByValueComparer<TypeDescr>(d => d.Stringify());

        private TypeDescr ExportType(DataType type)
        {
            // Element and enum references are tested before the custom-type cases, so they are not
            // recorded in the custom-type set.
            switch (type)
            {
                case Array staticArray:
                    return ExportArray(staticArray);
                case Function func:
                    return ExportFunc(func);
                // An event type is exported as a function over the event's parameters.
                case EventType eventType:
                    return ExportFunc(new Function(eventType.Params));
                case InlineObject obj:
                    return ExportObject(obj);
                case MemberRef memberRef when memberRef.Member.IsElement():
                    return new TypeDescr(nameof(Any));
                case MemberRef memberRef when memberRef.Member is EnumMember enumMember:
                    return ExportEnum(enumMember);
                case GenericArgument genericArgument: 
                    return ExportCustomType(genericArgument.Member);
                case MemberRefBase memberRef:
                    return ExportCustomType(memberRef.Member);
            }

            // This switch is reached only when no shape-based case matched; unlisted names fall
            // back to Any, like the explicit list below.
            switch (type.Type)
            {
                case DataTypeName.Boolean:
                    return new TypeDescr(nameof(Boolean));
                case DataTypeName.String:
                    return new TypeDescr(nameof(System.String));
                case DataTypeName.Number:
                    return new TypeDescr(nameof(Number));
                case DataTypeName.Function:
                    return new TypeDescr(nameof(Function));
                case DataTypeName.Object:
                case DataTypeName.Dictionary:
                case DataTypeName.Locale:
                case DataTypeName.DevExpressValidationEngineStatic:
                case DataTypeName.Window:
                    return new TypeDescr(nameof(Object));
                case DataTypeName.Undefined:
                case DataTypeName.Date:
                case DataTypeName.Getter:
                case DataTypeName.This:
                case DataTypeName.Moment:
                case DataTypeName.JQuerySelector:
                case DataTypeName.Predicate:
                case DataTypeName.Promise:
                case DataTypeName.ButtonItem:
                case DataTypeName.Collection:
                case DataTypeName.ColumnHeaderFilter:
                case DataTypeName.Statecollection:
                case DataTypeName.ToolbarItem:
                case DataTypeName.GridColumn:
                case DataTypeName.TabPanelItem:
                case DataTypeName.HammerManager:
                case DataTypeName.HammerInstance:
                case DataTypeName.HammerTap:
                case DataTypeName.HighlightPalette:
                case DataTypeName.HighlightPaletteFunction:
                case DataTypeName.Palette:
                    return new TypeDescr(nameof(Any));
                case DataTypeName.Null:
                    return new TypeDescr(nameof(Null));
                case DataTypeName.True:
                    return new TypeDescr(nameof(True));
                case DataTypeName.False:
                    return new TypeDescr(nameof(False));
                default:
                    return new TypeDescr(nameof(Any));
            }
        }

        /// <summary>
        /// Each item type goes back through Export, so one item can expand into several
        /// descriptors. For example, a Selector item yields String, Function and Array of Any.
        /// </summary>
        private ArrayDescr ExportArray(Array array)
        {
            return new ArrayDescr
            {
                ItemTypes = array.ItemTypes
                    .SelectMany(Export)
                    .ToSerializableArray(t => t.Type)
            };
        }

        /// <summary>
        /// The enum's underlying data type supplies the base descriptor. Each item is then
        /// formatted against that data type with a double-quote character. ExportType returns a new
        /// descriptor, so setting AcceptableValues does not alter any shared object.
        /// </summary>
        private TypeDescr ExportEnum(EnumMember enumMember)
        {
            var descriptor = ExportType(enumMember.EnumDataType);
            descriptor.AcceptableValues = enumMember.EnumItems
                .Select(i => i.Value.FormatEnumValue(enumMember.EnumDataType, '"'))
                .ToArray();
            return descriptor;
        }

        /// <summary>
        /// Each parameter keeps every exported type, but only the first exported return type is
        /// kept; with none, the return type is "void".
        /// </summary>
        private FunctionDescr ExportFunc(Function func)
        {
            return new FunctionDescr
            {
                Params = func.Params
                    .Select(p =>
                        new FunctionDescr.Param(p.Name, p.Types.SelectMany(Export).ToArray())
                    ).ToArray(),
                ReturnValueType = func.ReturnTypes
                    .SelectMany(Export)
                    .FirstOrDefault() ?? new TypeDescr("void") 
            };
        }

        /// <summary>
        /// Fields are exported like function parameters, each keeping all of its exported types.
        /// </summary>
        private ObjectDescr ExportObject(InlineObject obj)
        {
            return new ObjectDescr
            {
                Fields = obj.Fields
                    .Select(f => 
                        new ObjectDescr.Field(f.Name, f.Types.SelectMany(Export).ToArray())
                    ).ToArray()
            };
        }

        /// <summary>
        /// Records the member in CustomTypes and refers to it by its dot-separated full name,
        /// flagged as a custom type.
        /// </summary>
        private TypeDescr ExportCustomType(HierarchicalMember member)
        {
            _customTypes.Add(member);
            
            return new TypeDescr(member.GetFullName(".")) { IsCustomType = true };
        }

        /// <summary>
        /// Shared exporter used by the static GetTypes; its custom-type set collects references
        /// from every GetTypes call.
        /// </summary>
        public static readonly TypeExporter Instance = new TypeExporter();

        /// <summary>
        /// Gives tests access to the private Distinct and to a fresh exporter, so tests do not
        /// share the custom-type set of the static Instance.
        /// </summary>
        public class TestingWrapper
        {
            private readonly TypeExporter _instance;
            public static TypeExporter.TestingWrapper Create() => new TypeExporter.TestingWrapper(new TypeExporter());

            public TestingWrapper(TypeExporter instance)
            {
                _instance = instance;
            }

            public IEnumerable<TypeDescr> Distinct(IEnumerable<TypeDescr> descriptors)
            {
                return _instance.Distinct(descriptors);
            }

            public IReadOnlyCollection<TypeDescr> Export(DataType type)
            {
                return _instance.Export(type);
            }


            public IReadOnlyCollection<HierarchicalMember> CustomTypes
            {
                get
                {
                    return _instance.CustomTypes;
                }
            }
        }

    }
}
