/*
 * Enum member that holds its underlying data type and its items, with MemberType set to Enum by
 * both constructors.
 */
using System.Collections.Generic;
using DevExtreme.Infrastructure;

namespace DevExtreme.Declarations {
    public class EnumMember : HierarchicalMember {
        /// <summary>
        /// EnumDataType and EnumItems stay null with this constructor.
        /// </summary>
        public EnumMember() {
            this.MemberType = MemberType.Enum;
        }

        public EnumMember(DataType dataType, Item[] items) {
            this.MemberType = MemberType.Enum;
            this.EnumDataType = dataType;
            this.EnumItems = items;
        }

        /// <summary>
        /// Built with a key selector on Value, so IsDeprecated and Replacement take no part in the
        /// comparison.
        /// </summary>
        public static IEqualityComparer<Item> ItemComparer = new ByValueComparer<Item>(i => i.Value);

        public class Item {
            public Item(string value) {
                Value = value;
            }

            public readonly string Value;
            public bool IsDeprecated { get; set; }
            public string Replacement { get; set; }
        }

        public readonly DataType EnumDataType;
        public readonly Item[] EnumItems;
    }
}
