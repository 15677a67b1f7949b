/*
 * Logs an error for a member whose function types return an array with an item of Unknown type.
 */
using System;
using System.Linq;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.Infrastructure.Helpers;
using static DevExtreme.Declarations.DataTypes;

namespace DevExtreme.Declarations.IntegrityValidator.Rules {
    class ArrayReturnUnknownType {
        public static void Validate(HierarchicalMember member) {
            // When member.Types is null the ?. chain leaves returnTypes null, and the check below
            // goes through NoneOrNull.
            var returnTypes = member.Types?
                .OfType<Function>()
                .SelectMany(f => f.ReturnTypes);

            // Only the array's direct item types are compared with Unknown, and an array with a
            // null item list never matches.
            if(!returnTypes.NoneOrNull(t => t is DataTypes.Array a && a.ItemTypes?.Any(i => i.Type == DataTypeName.Unknown) == true)) {
                Log.Error("Functions return Array of unknown type:\n" + member.GetFullName(".") + ". Try adding @docid tag to the type.");
            }
        }
    }
}
