/*
 * Requires that a widget member with nested members has an object type or an array of objects
 * among its actual types, logging an error otherwise.
 */
using System;
using System.Collections.Generic;
using DevExtreme.Infrastructure.Diagnostics;
using System.Linq;
using DevExtreme.Infrastructure.Helpers;
using static DevExtreme.Declarations.DataTypes;

namespace DevExtreme.Declarations.IntegrityValidator.Rules {
    public class ContainersHaveObjectTypeRule {
        /// <summary>
        /// Full dotted names that skip the rule; matching is exact and case-sensitive.
        /// </summary>
        private static readonly HashSet<string> tempExceptions = new HashSet<string>() {
            "dxCircularGauge.Options.valueIndicator",
            "dxCircularGauge.Options.subvalueIndicator",
            "dxLinearGauge.Options.valueIndicator",
            "dxLinearGauge.Options.subvalueIndicator"
        };

        public static void Validate(HierarchicalMember member) {
            if(tempExceptions.Contains(member.GetFullName("."))) return;
            // The rule applies only to members that have nested members and an owner, and whose
            // first owners-and-self entry is a widget member other than dataSource.
            if(member.NestedMembers.NoneOrNull() || member.Owner is null || !IsPartOfWidget(member)) {
                return;
            }

            // One qualifying type is enough: object | string passes, and so does Array<object |
            // number>.
            if(member.ActualTypes?.Any(t => IsObject(t) || IsArrayOfObjects(t)) == true) {
                return;
            }
            var error = $"Container member '{member.GetFullName(".")}' should have either object or Array<object> type";
            Log.Error("Members with nesteds and without object type detected:\n" + error);
        }

        private static bool IsObject(DataType dataType) {
            return dataType.Type == DataTypeName.Object;
        }

        private static bool IsArrayOfObjects(DataType dataType) {
            return dataType is DataTypes.Array array
                && array.ItemTypes.Any(IsObject);
        }

        private static bool IsPartOfWidget(HierarchicalMember member) {
            var owner = member.GetOwnersAndSelf().First();
            // EqualsIgnoreCase means an entry named DataSource is excluded too.
            return owner is WidgetMember && owner.InternalName.EqualsIgnoreCase("dataSource") == false;
        }
    }
}
