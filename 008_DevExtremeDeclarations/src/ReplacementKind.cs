namespace DevExtreme.Declarations {
    /// <summary>
    /// None is the default value.
    /// </summary>
    public enum ReplacementKind {
        None,
        Member,
        Type
    }
}
