/*
 * Logs an error for a member whose function types take a parameter typed as an array with an item
 * of Unknown type.
 */
using System;
using System.Linq;
using static DevExtreme.Declarations.DataTypes;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.Declarations.IntegrityValidator.Rules {
    class ArrayUnknownTypeParams {
        public static void Validate(HierarchicalMember member) {
            // Flattens every parameter of every function type into one sequence of types; it is
            // null when member.Types is null.
            var paramTypes = member.Types?
                .OfType<Function>()
                .SelectMany(f => f.Params)
                .SelectMany(t => t.Types);

            // Direct array items only; nested types are not expanded through DataTypeHelper.
            if(!paramTypes.NoneOrNull(t => t is DataTypes.Array a && a.ItemTypes?.Any(i => i.Type == DataTypeName.Unknown) == true)) {
                Log.Error("Functions have Array of unknown type as param:\n" + member.GetFullName(".") + ". Try adding @docid tag to the types.");
            }
        }
    }
}
