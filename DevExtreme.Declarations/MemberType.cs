/*
 * Kinds of declared member; Unknown is zero, the default.
 */
namespace DevExtreme.Declarations {
    public enum MemberType {
        Unknown = 0,
        Widget,
        Constant,
        Constructor,
        Enum,
        Method,
        Property,
        TypeDef
    }
}
