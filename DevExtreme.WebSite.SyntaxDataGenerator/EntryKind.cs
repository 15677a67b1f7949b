/*
 * Kinds a member can be classified as; Unknown and Function fall to the default branch in
 * Generator and produce no entry.
 */
using System;

namespace DevExtreme.WebSite.SyntaxDataGenerator {
    enum EntryKind {
        Unknown,
        Widget,
        Property,
        Event,
        Function,
        Collection,
        Object
    }
}
