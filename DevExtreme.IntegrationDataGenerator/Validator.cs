/*
 * Logs a warning, without stopping generation, when a prop's name collides case-insensitively with
 * a name reserved in React and Vue.
 */
using System.Collections.Generic;
using DevExtreme.Declarations;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.IntegrationDataGenerator.Model;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.IntegrationDataGenerator {
    class Validator {
        static readonly HashSet<string> _reservedNames = new HashSet<string> { "key", "ref" };

        public static void ValidateReservedNames(Prop prop, HierarchicalMember member) {
            foreach(var reservedName in _reservedNames) {
                // Case is ignored, so a prop named "Key" or "REF" also triggers the warning.
                if(prop.Name.EqualsIgnoreCase(reservedName)) {
                    Log.Warn($"{member.GetFullName(".")} has wrong name. '{reservedName}' is a reserved word in target platforms (React, Vue)");
                }
            }
        }
    }
}
