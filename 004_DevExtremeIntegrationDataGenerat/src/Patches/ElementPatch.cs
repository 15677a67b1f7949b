using DevExtreme.Declarations;

namespace DevExtreme.IntegrationDataGenerator.Patches {

    class ElementPatch {

        /// <summary>
        /// An exact, case-sensitive match on three internal names.
        /// </summary>
        public static bool IsElement(HierarchicalMember member) =>
            member.InternalName == "TElement" ||
            member.InternalName == "DxElement" ||
            member.InternalName == "UserDefinedElement";
    }
}
