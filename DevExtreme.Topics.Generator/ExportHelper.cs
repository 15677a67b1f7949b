/*
 * Prepares types and values for export. ReplaceEnumsInTypes replaces each enum reference,
 * including those nested in array item types, with the enum's underlying data type and gathers the
 * enum's items, quoted with single quotes, into a separate deduplicated set. GetAcceptableValues
 * flattens non-deprecated acceptable values and enum values into one array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExtreme.Declarations;
using DevExtreme.Declarations.Helpers;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.Topics.Generator
{
    public class ExportHelper
    {
        public static (DataType[], EnumMember.Item[]) ReplaceEnumsInTypes(IEnumerable<DataType> types)
        {
            // A null input gives (null, null). An empty input gives an empty array and null items.
            if (types == null) return (null, null);

            // EnumMember.ItemComparer decides equality, so an item appearing in several enums is
            // returned once.
            var enumItems = new HashSet<EnumMember.Item>(EnumMember.ItemComparer);

            DataType[] Replace(IEnumerable<DataType> dataTypes) {
                return dataTypes
                    .Select(dataType => {
                        switch(dataType) {
                            case DataTypes.MemberRef dataTypeMemberRef when dataTypeMemberRef.Member is EnumMember enumMember:
                                foreach (var item in enumMember.EnumItems
                                .Select(v => ExportHelper.FormatItem(v, enumMember.EnumDataType)))
                                {
                                    enumItems.Add(item);
                                }

                                // WhereNotNull below drops the entry when the enum has no
                                // underlying data type.
                                return enumMember.EnumDataType;
                            case DataTypes.Array dataTypeArray:
                                return new DataTypes.Array(Replace(dataTypeArray.ItemTypes));
                            default:
                                return dataType;
                        }
                    })
                    .WhereNotNull()
                    .Distinct(DataTypes.ReferenceComparer)
                    .ToArray();
            }

            var formatted = Replace(types);

            // Null rather than an empty array signals that no enum was found.
            return (formatted, enumItems.Count != 0 ? enumItems.ToArray() : null);
        }

        static Declarations.EnumMember.Item FormatItem(EnumMember.Item item, DataType dataType)
        {
            var formatted = new EnumMember.Item(value: Declarations.Helpers.ExportHelper.FormatEnumValue(item.Value, dataType, '\''));
            // A replacement is carried over only for deprecated items, formatted with the same
            // data type and quote character.
            if (item.IsDeprecated) {
                formatted.IsDeprecated = true;
                formatted.Replacement = Declarations.Helpers.ExportHelper.FormatEnumValue(item.Replacement, dataType, '\'');
            }
            return formatted;
        }

        public static String[] GetAcceptableValues(IReadOnlyCollection<AcceptableValue> acceptableValues, IReadOnlyCollection<string> enumValues)
        {
            var acceptableValuesFlattened = new List<String>();

            if (acceptableValues != null && acceptableValues.Count > 0)
            {
                // Deprecated acceptable values are left out. Enum values are appended after them
                // without deduplication, and a null or empty collection on either side is skipped.
                acceptableValuesFlattened.AddRange(acceptableValues.Where(v => !v.IsDeprecated).Select(v => v.Value));
            }

            if (!enumValues.NoneOrNull())
            {
                acceptableValuesFlattened.AddRange(enumValues);
            }

            return acceptableValuesFlattened.ToArray();
        }
    }
}
