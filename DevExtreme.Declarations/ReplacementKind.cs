namespace DevExtreme.Declarations {
    /// <summary>
    /// None is the default value. Text is a deprecation whose replacement is described in words,
    /// not referenced by id.
    /// </summary>
    public enum ReplacementKind {
        None,
        Member,
        Type,
        Text
    }
}
