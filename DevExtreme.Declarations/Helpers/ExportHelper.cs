/*
 * Extension helpers for export: quoting string-typed enum values, dropping function types when a
 * template type is present, and listing type-parameter names for integration.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExtreme.Declarations.Helpers {
    using MetaDataModel;

    public static class ExportHelper {
        public static string FormatEnumValue(this string val, DataType dataType, char quoteChar) {
            if(dataType.Type != DataTypeName.String) {
                return val;
            }
            // For example, val abc with quoteChar ' gives 'abc'; any other data type returns val
            // unchanged.
            return string.Format("{0}{1}{2}", quoteChar, val, quoteChar);
        }

        public static IEnumerable<DataType> RemoveTemplateFunctions(this IEnumerable<DataType> types) {
            if(types == null) {
                return types;
            }

            // If any type is named template, every DataTypes.Function is removed and the result is
            // materialized into an array. Otherwise the input passes through unchanged.
            bool hasTemplateFunctions = types.Any(t => t.TypeName == "template");
            return hasTemplateFunctions
                ? types.Where(t => !(t is DataTypes.Function)).ToArray()
                : types;
        }

        public static IEnumerable<string> GetTypeParamsForIntegration(this TypeMeta type) {
            if(type.TypeParams == null || type.TypeParams.Count == 0) {
                return null;
            }

            // A dictionary whose values are all null yields null. {T: null, U: x} yields T and U.
            bool hasComplexTypeParams = type.TypeParams.All(e => e.Value == null);
            if(hasComplexTypeParams) {
                return null;
            }

            return type.TypeParams.Select(e => e.Key);
        }
    }
}
