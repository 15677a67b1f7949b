/*
 * Turns declaration data types into the type names written into topics, and formats enum values
 * and scalar defaults. Member references become underscore-joined full names, generic arguments
 * become {WidgetName}, and arrays and promises list their known item types in angle brackets. Any
 * other type uses its renaming from the types file when there is one, otherwise its own string
 * form.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DevExtreme.Declarations;
using static DevExtreme.Declarations.DataTypes;
using DevExtreme.Declarations.Helpers;

namespace DevExtreme.Topics.Generator {
    public class TypeExporter : ITypeExporter {
        private readonly IReadOnlyDictionary<DataTypeName, string> _renamings;

        public TypeExporter(IDictionary<DataTypeName, string> renamings) {
            // A null map is treated as empty, so types without special handling fall back to
            // Stringify.
            _renamings = new ReadOnlyDictionary<DataTypeName, string>(renamings ?? new Dictionary<DataTypeName, string>());
        }

        public string GetTypeName(DataType dataType) {
            if(dataType is MemberRef memberRef)
                return memberRef.Member.GetFullName("_");

            if(dataType is GenericArgument)
                return "{WidgetName}";

            if(dataType is Array array) {
                // Unknown item types are dropped. If none remain, the array falls through to the
                // renaming lookup and Stringify below and gets no angle brackets.
                var args = array.ItemTypes.Where(t => t.Type != DataTypeName.Unknown).ToArray();
                if(args.Length > 0)
                    return array.Stringify() + "<" + string.Join(", ", args.Select(GetTypeName)) + ">";
            }

            if(dataType is Promise promise) {
                var args = promise.ItemTypes.Where(t => t.Type != DataTypeName.Unknown).ToArray();
                if(args.Length > 0)
                    return promise.Stringify() + "<" + string.Join(", ", args.Select(GetTypeName)) + ">";
            }

            if(_renamings.ContainsKey(dataType.Type))
                return _renamings[dataType.Type];

            return dataType.Stringify();
        }

        public IEnumerable<string> GetEnumValues(EnumMember enumMember) {
            return enumMember.EnumItems.Select(i => Declarations.Helpers.ExportHelper.FormatEnumValue(i.Value, enumMember.EnumDataType, '\''));
        }

        /// <summary>
        /// The scalar default the member has or inherits, null when there is none. A bare value of
        /// a string enum gets the quotes its enum values are written with.
        /// </summary>
        public string GetDefaultValue(HierarchicalMember member) {
            if(!(member.ActualDefault is DefaultValue.Scalar scalar) || string.IsNullOrEmpty(scalar.Value))
                return null;

            // Applies only when the member's single type references an enum member. A value that
            // already starts with a quote is returned as it is.
            if(member.ActualTypes?.SingleOrDefault() is MemberRef { Member: EnumMember enumMember } && !scalar.Value.StartsWith("'"))
                return Declarations.Helpers.ExportHelper.FormatEnumValue(scalar.Value, enumMember.EnumDataType, '\'');

            return scalar.Value;
        }
    }
}
