/*
 * Turns documented members into a tree of OptionInfo. ExportOptions filters and sorts members and
 * calls ExportOption for each. ExportOption imports the member's types through TypeImporter,
 * decides whether the option is a collection and whether to recurse, and then calls ExportOptions
 * on nested properties. GetSortedOptionValues builds the sorted item list passed along as
 * acceptable values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExtreme.Declarations;
using DevExtreme.Infrastructure.Helpers;
using DevExtreme.StrongMetaDataGenerator.Enums;
using DevExtreme.SmdCommon;
using DevExtreme.StrongMetaDataGenerator.Model;

namespace DevExtreme.StrongMetaDataGenerator {
    class WidgetExporter {
        private readonly TypeImporter _typeImporter;

        public WidgetExporter(TypeImporter typeImporter) {
            _typeImporter = typeImporter;
        }

        public Dictionary<string, OptionInfo> ExportOptions(IEnumerable<HierarchicalMember> propMembers, string ownerFullName) {
            // Keeps named, visible properties or unknown members outside uselessOptions, ordered
            // ignoring case. ToDictionary throws if two members share the same name.
            var options = propMembers
                .Where(m => !string.IsNullOrEmpty(m.Name) && !m.IsHidden)
                .Where(m => m.MemberType == MemberType.Property || m.MemberType == MemberType.Unknown)
                .Where(m => !uselessOptions.Contains(m.InternalName))
                .OrderBy(m => m.Name, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(
                    m => m.Name,
                    m => ExportOption(m, ownerFullName + "." + m.Name)
                );

            // An empty level yields null, so leaf options get Options null.
            return options.Count > 0 ? options : null;
        }

        private OptionInfo ExportOption(HierarchicalMember m, string fullName) {
            var hprops = m
                .GetAllProps(true)
                .ToArray();

            var commonTypes = m.ActualTypes.ToList();

            var importedType = _typeImporter.Build(
                m.Name,
                fullName,
                commonTypes,
                GetSortedOptionValues(m.AcceptableValues),
                hprops.Any()
            );

            // An any primitive is allowed only for options ObjectRegistry knows or for deprecated
            // ones; anything else throws.
            if (importedType.PrimitiveTypes != null && importedType.PrimitiveTypes.Contains("any") && !ObjectRegistry.IsKnownObjectOption(fullName) && !m.IsDeprecated) {
                throw new Exception($"Unknown \"{fullName}\" option with \"object\" type");
            }

            // Recursion stops for options whose type ObjectRegistry overrides or that have a
            // complex type.
            var validForOptions = ObjectRegistry.GetOverriddenType(fullName) == null
                                  && !(importedType.Types?.Any(t => t.IsComplex) ?? false);
                                  
            // IsCollection below also needs nested properties, while SingularName is set from this
            // test alone.
            var validForCollectionOptions = 
                importedType.IsCollection || (importedType.Types?.Any(t => t.IsCollection) ?? false);
            
            return new OptionInfo {
                DocID = m.GetFullName(".").FormatOptionsNamePart(),
                Types = importedType.Types.NoneOrNull() ? null : importedType.Types,
                IsCollection = hprops.Any() && validForCollectionOptions,
                IsDeprecated = m.IsDeprecated,
                ReplacementID = m.DocAttributes.ReplacementID.FormatOptionsNamePart(),
                IsReadonly = m.IsReadOnly,
                SingularName = validForCollectionOptions ? m.Name.GetSingular() : null,
                IsFilterExpr = importedType.IsFilterExpr,
                IsFunc = importedType.IsFunc,
                IsEvent = importedType.IsEvent,
                IsTemplate = importedType.IsTemplate,
                IsDataSource = importedType.IsDataSource,
                Options = validForOptions ? ExportOptions(hprops, fullName) : null
            };
        }

        public static StrongEnumItemInfo[] GetSortedOptionValues(IReadOnlyCollection<AcceptableValue> acceptableValues) {
            if (acceptableValues.NoneOrNull()) {
                return Array.Empty<StrongEnumItemInfo>();
            }

            // Trims whitespace and then quotes, so 'auto' with surrounding spaces becomes auto,
            // and drops undefined. The sort is stable, so b, A, a gives A, a, b.
            var sortedValues = acceptableValues
                .Select(v => new StrongEnumItemInfo(v.Value.Trim().Trim('\'', '"'), v.IsDeprecated))
                .Where(i => i.Name != "undefined")
                .OrderBy(i => i.Name, StringComparer.OrdinalIgnoreCase);

            return sortedValues.ToArray();
        }

        static ICollection<string> uselessOptions = new HashSet<string> { "bindingOptions" };
    }
}
