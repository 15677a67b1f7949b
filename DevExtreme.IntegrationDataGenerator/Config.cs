/*
 * Settings that steer which widget options become complex (nested) options and how they are named
 * in the generated integration data. Generator consults IgnoredOptions and IsIgnoredComplexOption,
 * and WidgetBuilder hands ComplexOptionsAliases and ComplexOptionsForcedNames to the
 * ComplexPropExporter it creates once and reuses for every widget. All tables are built once in
 * static initializers and only read afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using DevExtreme.Declarations;
using DevExtreme.IntegrationDataGenerator.Export.ComplexProps;
using DevExtreme.Infrastructure.Helpers;
using Alias = DevExtreme.IntegrationDataGenerator.Export.ComplexProps.Alias;

namespace DevExtreme.IntegrationDataGenerator {
    static class Config {
        public static readonly ICollection<string> IgnoredOptions = new HashSet<string> { "bindingOptions" };

        /// <summary>
        /// Matched against a member's short Name, so any option called "dataSource" or "data" is
        /// skipped at any depth and in any widget.
        /// </summary>
        private static readonly ICollection<string> IgnoredComplexOptionNames = new HashSet<string> { "dataSource", "data" };
        /// <summary>
        /// Matched against the dot-joined full name, so these entries skip just the one path, e.g.
        /// "dxMenuItem.items" but not other "items" options.
        /// </summary>
        private static readonly ICollection<string> IgnoredComplexOptionFullNames = new HashSet<string> { "dxDataGridColumn.columns", "dxTreeListColumn.columns", "dxBoxItem.box",
            "dxMenuItem.items", "dxContextMenuItem.items", "dxTreeViewItem.items",
            "dxFormGroupItem.items", "dxFormTabbedItem.tabs.items" };
        /// <summary>
        /// Keys use the uppercased widget name that WidgetBuilder.Build passes in, e.g.
        /// "DxDataGrid"; an entry here suppresses a path just for that widget.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, ICollection<string>> IgnoredComplexOptionsByWidget = new Dictionary<string, ICollection<string>> {
            ["DxDataGrid"] = new HashSet<string> { "dxFormOptions.items" },
            ["DxTreeList"] = new HashSet<string> { "dxFormOptions.items" }
        };

        /// <summary>
        /// The per-widget table is checked first; when it does not match, the global short-name and
        /// full-name sets decide. Example: "dxFormOptions.items" returns true for widgetName
        /// "DxTreeList" but false for any widget without an entry, unless its short name "items"
        /// were in the short-name set, which it is not. A null or empty widgetName skips the
        /// per-widget step entirely.
        /// </summary>
        public static bool IsIgnoredComplexOption(HierarchicalMember member, string widgetName) {
            var memberFullName = member.GetFullName(".");
            if(!string.IsNullOrEmpty(widgetName) && IgnoredComplexOptionsByWidget.ContainsKey(widgetName)
               && IgnoredComplexOptionsByWidget[widgetName].Contains(memberFullName)) {
                return true;
            }
            return IgnoredComplexOptionNames.Contains(member.Name) || IgnoredComplexOptionFullNames.Contains(memberFullName);
        }

        public static readonly IReadOnlyDictionary<string, Alias> ComplexOptionsAliases = initComplexOptionsAliases();

        /// <summary>
        /// Each tuple pairs a forced name with the full option paths it applies to; the same name
        /// may appear in several entries, as "seriesBorder" does for the chart, pie chart and polar
        /// chart series paths.
        /// </summary>
        public static readonly IReadOnlyCollection<ForcedNameRule> ComplexOptionsForcedNames = new ForcedNameRule[] {
            ("pointBorder", new HashSet<string> { "dxChartSeriesTypes.CommonSeries.point.border",
                "dxChartSeriesTypes.CommonSeries.point.hoverStyle.border",
                "dxChartSeriesTypes.CommonSeries.point.selectionStyle.border" }),
            ("paneBorder", new HashSet<string> { "dxChartOptions.commonPaneSettings.border" }),
            ("seriesBorder", new HashSet<string> { "dxChartSeriesTypes.CommonSeries.border",
                "dxChartSeriesTypes.CommonSeries.hoverStyle.border",
                "dxChartSeriesTypes.CommonSeries.selectionStyle.border",
                "dxChartSeriesTypes.CommonSeries.label.border" }),
            ("seriesBorder", new HashSet<string> { "dxPieChartSeriesTypes.CommonPieChartSeries.border",
                "dxPieChartSeriesTypes.CommonPieChartSeries.hoverStyle.border",
                "dxPieChartSeriesTypes.CommonPieChartSeries.selectionStyle.border",
                "dxPieChartSeriesTypes.CommonPieChartSeries.label.border" }),
            ("seriesBorder", new HashSet<string> { "dxPolarChartSeriesTypes.CommonPolarChartSeries.border",
                "dxPolarChartSeriesTypes.CommonPolarChartSeries.hoverStyle.border",
                "dxPolarChartSeriesTypes.CommonPolarChartSeries.selectionStyle.border",
                "dxPolarChartSeriesTypes.CommonPolarChartSeries.label.border" }),
            ("itemBorder", new HashSet<string> { "dxFunnelOptions.item.border",
                "dxFunnelOptions.item.hoverStyle.border",
                "dxFunnelOptions.item.selectionStyle.border" }),
            ("sankeyborder", new HashSet<string> { "dxSankeyOptions.label.border",
                "dxSankeyOptions.node.border",
                "dxSankeyOptions.node.hoverStyle.border",
                "dxSankeyOptions.link.border",
                "dxSankeyOptions.link.hoverStyle.border" }),
            ("treeMapborder", new HashSet<string> { "dxTreeMapOptions.tile.border",
                "dxTreeMapOptions.tile.hoverStyle.border",
                "dxTreeMapOptions.tile.selectionStyle.border",
                "dxTreeMapOptions.group.border",
                "dxTreeMapOptions.group.hoverStyle.border",
                "dxTreeMapOptions.group.selectionStyle.border" }),
            ("axisLabel", new HashSet<string> { "dxChartOptions.argumentAxis.label",
                "dxChartOptions.valueAxis.label",
                "dxPolarChartOptions.argumentAxis.label",
                "dxPolarChartOptions.valueAxis.label" }),
            ("axisTitle", new HashSet<string> { "dxChartOptions.argumentAxis.title",
                "dxChartOptions.valueAxis.title" }),
            ("axisConstantLineStyle", new HashSet<string> { "dxChartOptions.argumentAxis.constantLineStyle",
                "dxChartOptions.valueAxis.constantLineStyle" })
        };

        /// <summary>
        /// This method uses only its own locals, so it does not depend on the order in which the
        /// other static fields are initialized.
        /// </summary>
        private static IReadOnlyDictionary<string, Alias> initComplexOptionsAliases() {
            // Builds a validation rule alias whose predefined "type" is the name with its "Rule"
            // suffix removed and then lower-camel-cased, so "StringLengthRule" yields a different
            // type value for each rule name in the table below.
            var createRuleAlias = new System.Func<string, Alias>(name => new Alias {
                Name = name,
                PredefinedProps = new Dictionary<string, object> {
                    ["type"] = name.RemoveSuffix("Rule", false).ToLowerCamelCase()
                }
            });
            // Same pattern for form items, filling "itemType" from the name minus its "Item"
            // suffix.
            var createFormItemAlias = new System.Func<string, Alias>(name => new Alias {
                Name = name,
                PredefinedProps = new Dictionary<string, object> {
                    ["itemType"] = name.RemoveSuffix("Item", false).ToLowerCamelCase()
                }
            });
            // Rule keys equal their alias names, but form item keys are the declaration names
            // (e.g. "dxFormGroupItem") while the alias itself is called "GroupItem".
            return new Dictionary<string, Alias> {
                ["RequiredRule"] = createRuleAlias("RequiredRule"),
                ["NumericRule"] = createRuleAlias("NumericRule"),
                ["RangeRule"] = createRuleAlias("RangeRule"),
                ["StringLengthRule"] = createRuleAlias("StringLengthRule"),
                ["CustomRule"] = createRuleAlias("CustomRule"),
                ["CompareRule"] = createRuleAlias("CompareRule"),
                ["PatternRule"] = createRuleAlias("PatternRule"),
                ["EmailRule"] = createRuleAlias("EmailRule"),
                ["AsyncRule"] = createRuleAlias("AsyncRule"),
                ["dxFormSimpleItem"] = createFormItemAlias("SimpleItem"),
                ["dxFormGroupItem"] = createFormItemAlias("GroupItem"),
                ["dxFormTabbedItem"] = createFormItemAlias("TabbedItem"),
                ["dxFormEmptyItem"] = createFormItemAlias("EmptyItem"),
                ["dxFormButtonItem"] = createFormItemAlias("ButtonItem")
            };
        }
    }
}
