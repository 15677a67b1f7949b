/*
 * Distinct bit values for component traits, combined with bitwise OR; None means no trait.
 */
namespace DevExtreme.Declarations {
    using System;

    [Flags]
    public enum Flags {
        None = 0,
        IsEditor = 1,
        IsAction = 1 << 1,
        HasTranscludedContent = 1 << 2,
        IsExtensionComponent = 1 << 3,
        IsWrappable = 1 << 4 
    }
}
