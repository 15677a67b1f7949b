/*
 * Tells whether a declared member is an element type by comparing its internal name with three
 * fixed names, case-sensitively.
 */
using DevExtreme.Declarations;

namespace DevExtreme.IntegrationDataGenerator.Patches {

    static class ElementPatch {

        public static bool IsElement(this HierarchicalMember member) =>
            member.InternalName == "TElement" ||
            member.InternalName == "DxElement" ||
            member.InternalName == "UserDefinedElement";
    }
}
