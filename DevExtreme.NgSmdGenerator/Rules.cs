/*
 * Static name sets that adjust how options and extra objects are generated.
 */
using System;
using System.Collections.Generic;

namespace DevExtreme.NgSmdGenerator {
     public static class Rules {
          /// <summary>
          /// Extra objects whose InternalName is listed are marked as collections even when their
          /// strong type is not one; names match case-sensitively.
          /// </summary>
          public static readonly ICollection<String> CollectionExtraObjects = new HashSet<string>() {
               "ChartSeries", "PieChartSeries", "PolarChartSeries",
               "CompareRule", "CustomRule", "EmailRule", "NumericRule", "PatternRule", "RangeRule", "RequiredRule", "StringLengthRule"
          };

          /// <summary>
          /// ToSerializable skips a property with a listed InternalName, and with it all of its
          /// nested options.
          /// </summary>
          public static readonly ICollection<string> UselessOptions = new HashSet<string>() {
               "bindingOptions"//due to the workaround in DI,
          };

          /// <summary>
          /// Compared case-insensitively, unlike the other sets here.
          /// </summary>
          public static readonly ICollection<String> KnownVizComplexTypes = new HashSet<String>(StringComparer.OrdinalIgnoreCase) {
               "ChartCommonSeriesSettings", "PieChartCommonSeriesSettings", "PolarChartCommonSeriesSettings", "ChartSeries", "PolarChartSeries", "PieChartSeries", "GaugeIndicator"
          };

          /// <summary>
          /// Uses the default comparer, so names match case-sensitively.
          /// </summary>
          public static readonly ICollection<string> KnownNonComplexTypes = new HashSet<string>() {
               "DataSource", "DataSourceOptions",//due to the workaround in DI,
               "PivotGridDataSource", "PivotGridDataSourceOptions",
               "CollectionWidgetItem", "ContextMenuItem", "FileManagerContextMenuItem",
               "dxSchedulerAppointmentTemplate", "Store"
          };
     }
}
