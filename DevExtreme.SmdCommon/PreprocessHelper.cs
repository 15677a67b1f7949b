/*
 * Rewrites parsed declaration members in place. Format options get a string-or-format type. Each
 * widget's commonSeriesSettings becomes a detached type of its own, except for dxRangeSelector.
 * Validation rule types get an array type and a list of allowed rule names. The series-settings
 * step also publishes the types it creates through the static CommonSeriesSettingsTypes.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using DevExtreme.Declarations;
using DevExtreme.Infrastructure;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.Infrastructure.Helpers;
using static DevExtreme.Declarations.DataTypes;

namespace DevExtreme.SmdCommon {
    public class PreprocessHelper {
        /// <summary>
        /// SingleOrDefault throws if more than one member is named format. If none is found, it
        /// only logs an error when some option still refers to a format type, and leaves those
        /// options unchanged.
        /// </summary>
        public static void NormalizeFormat(IReadOnlyCollection<HierarchicalMember> allMembers) {
            var formatType = allMembers.SingleOrDefault(m => m.GetFullName(".").ToLower() == "format");
            var formatOptions = allMembers.Where(m => m.Types?.Any(n => n.TypeName.ToLower() == "format") == true);

            if(formatType == null) {
                if(formatOptions.Any())
                    Log.Error("Unable to find 'Format' type");

                return;
            }

            // formatOptions is lazy and is evaluated again here. Each match becomes String or a
            // reference to the format member, and takes that member's AcceptableValues.
            foreach(var option in formatOptions) {
                option.Types = new DataType[] {
                    DataTypes.String,
                    new MemberRef(formatType) };
                option.AcceptableValues = formatType.AcceptableValues;
            }

        }

        /// <summary>
        /// Each NormalizeVizCommonSeriesSettings call replaces this with the set it fills; it stays
        /// null before the first call.
        /// </summary>
        public static IReadOnlyCollection<DataType> CommonSeriesSettingsTypes = null;

        public static IEnumerable<HierarchicalMember> NormalizeVizCommonSeriesSettings(HierarchicalMemberCollection memberCollection) {

            var extraVizTypes = new HashSet<DataType>(
                new Infrastructure.ReferenceComparer<DataType>());

            CommonSeriesSettingsTypes = extraVizTypes;

            var toRegister = new List<HierarchicalMember>();

            foreach(var rootMember in memberCollection.RootMembers) {
                // The name match is exact and case-sensitive, and every depth is searched,
                // including the root itself.
                var csss = rootMember.GetNestedMembersAndSelf().Where(m => m.Name == "commonSeriesSettings").ToArray();
                if(csss.Length == 0)
                    continue;

                var widgetName = rootMember.Name.RemoveSuffix("Options", false);

                foreach(var css in csss) {
                    DataType newType = null;
                    // dxRangeSelector gets the ChartCommonSeriesSettings name but keeps its member
                    // in place; it is not renamed or returned.
                    if(widgetName == "dxRangeSelector") {
                        newType = new Unknown("ChartCommonSeriesSettings");
                        extraVizTypes.Add(newType);
                        css.Types = new DataType[] { newType };
                    } else {
                        // Example: root dxChartOptions gives widget dxChart, and Substring then
                        // gives ChartCommonSeriesSettings. A widget name shorter than two
                        // characters makes Substring throw.
                        var extraTypeName = widgetName.Substring("dx".Length) + "CommonSeriesSettings";
                        newType = new Unknown(extraTypeName);
                        extraVizTypes.Add(newType);
                        css.Types = new DataType[] { newType };

                        foreach(var opt in css.NestedMembers) {
                            if(CommonSeriesSettingsOptions.Contains(opt.Name))
                                opt.Types = new DataType[] { newType };
                        }

                        // The replacement copies the old names and DocID and takes the new type.
                        // It is attached before css is renamed and removed, so the owner keeps an
                        // option called commonSeriesSettings.
                        var pseudoRoot = css.Owner;
                        var replacement = new HierarchicalMember {
                            InternalName = css.InternalName,
                            DocID = css.DocID,
                            Name = css.Name,
                            Types = css.Types
                        };

                        pseudoRoot.AddNested(replacement);

                        css.InternalName = extraTypeName;
                        css.Name = extraTypeName;
                        css.DocID = new PartedString(extraTypeName, '.');

                        toRegister.Add(css);
                        // css becomes the new type's definition and is returned for registration.
                        // ExtraObjectsProvider.Register skips members that still have an Owner.
                        css.Owner.RemoveNested(css);
                    }
                }
            }

            memberCollection.Refresh();

            return toRegister;
        }

        static ICollection<string> CommonSeriesSettingsOptions = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase) {
            "area",
            "bar",
            "bubble",
            "candlestick",
            "fullStackedArea",
            "fullStackedBar",
            "fullStackedLine",
            "fullStackedSplineArea",
            "fullstackedSpline",
            "line",
            "rangeArea",
            "rangeBar",
            "scatter",
            "splineArea",
            "spline",
            "stackedArea",
            "stackedBar",
            "stackedLine",
            "stackedSplineArea",
            "stackedSpline",
            "stepArea",
            "stepLine",
            "stock"
        };

        /// <summary>
        /// Lazy, so nothing changes until the result is enumerated. Allowed values come from
        /// removing Rule and lower-camel-casing the result; for example, StringLengthRule first
        /// becomes StringLength. One array is shared by every rule type.
        /// </summary>
        public static IEnumerable<HierarchicalMember> NormalizeValidationRuleTypeOptions(IEnumerable<HierarchicalMember> rootMembers) {
            var acceptableRules = KnownValidationRules
                .Select(a => a.Replace("Rule", "").ToLowerCamelCase())
                .Select(m => new AcceptableValue(m, false)).ToArray();

            var validationRuleTypes = rootMembers
                .Where(m => KnownValidationRules.Contains(m.GetFullName(".")));

            foreach(var validationRuleType in validationRuleTypes) {
                validationRuleType.Types = new[] { new DataTypes.Array(DataTypes.Any) };

                var ruleOptions = (validationRuleType as WidgetMember)?.OptionsMember?.NestedMembers
                    ?? validationRuleType.NestedMembers;

                // First throws InvalidOperationException when a rule type has no option named
                // type.
                ruleOptions.Where(a => a.Name == "type").First().AcceptableValues = acceptableRules;
                yield return validationRuleType;
            }
        }

        static ICollection<string> KnownValidationRules = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
            "CompareRule",
            "CustomRule",
            "EmailRule",
            "NumericRule",
            "PatternRule",
            "RangeRule",
            "RequiredRule",
            "StringLengthRule"
        };
    }
}
