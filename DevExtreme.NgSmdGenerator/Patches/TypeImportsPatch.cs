/*
 * Helpers that match a qualified type name against a declared TypeScript type, plus a fixed table
 * of imports for data-layer types keyed by their qualified names.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DevExtreme.Declarations;
using DevExtreme.Infrastructure.Helpers;
using DevExtreme.NgSmdGenerator.Model;

namespace DevExtreme.NgSmdGenerator.Patches {
    internal class TypeImportsPatch {
        public static bool AreSameTypeRefs(string type, TsType tsType) {
            // The leading dot makes this a whole-segment match: DevExpress.ui.Foo matches a type
            // named Foo, but DevExpress.ui.BarFoo does not.
            return type.EndsWith("." + tsType.Name);
        }

        public static bool AreSamePropTypeRefs(string type, TsType tsType) {
            if(tsType.Name != "Properties") {
                return false;
            }

            // The greedy group takes everything between ui/ and .d.ts, so
            // ui/pivot_grid/data_source.d.ts yields pivot_grid/data_source before ToUpperCamelCase
            // runs.
            var matchComponent = Regex.Match(tsType.File, @"ui[\/\\](?<component>.*)\.d\.ts");
            var component = matchComponent.Groups["component"].Value.ToUpperCamelCase();

            return type.EndsWith(".dx" + component + "Options");
        }

        /// <summary>
        /// Default exports carry an alias, as the Import constructor requires, and each Options
        /// entry imports that named export under its own alias.
        /// </summary>
        public static IReadOnlyDictionary<string, Import> KnownTypesImports = new Dictionary<string, Import>() {
            ["DevExpress.data.DataSource"] = new Import("default", "data/data_source", "DataSource"),
            ["DevExpress.data.DataSourceOptions"] = new Import("Options", "data/data_source", "DataSourceOptions"),            
            ["DevExpress.data.PivotGridDataSource"] = new Import("default", "ui/pivot_grid/data_source", "PivotGridDataSource"),
            ["DevExpress.data.PivotGridDataSourceOptions"] = new Import("Options", "ui/pivot_grid/data_source", "PivotGridDataSourceOptions"),
            ["DevExpress.data.Store"] = new Import("default", "data/abstract_store", "Store"),
        };
    }
}
