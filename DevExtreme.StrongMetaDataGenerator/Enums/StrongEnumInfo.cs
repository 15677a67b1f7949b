/*
 * Data holders for an enum: its items, and a map from item name to generated name that is null
 * when nothing is renamed.
 */
using System;
using System.Collections.Generic;

namespace DevExtreme.StrongMetaDataGenerator.Enums {
    public class StrongEnumInfo {
        public StrongEnumItemInfo[] Items;
        public IDictionary<string, string> Renamings;
    }

    public class StrongEnumItemInfo : IEquatable<StrongEnumItemInfo> {
        public StrongEnumItemInfo(string name, bool deprecated = false, string insteadUse = null) {
            Name = name;
            Deprecated = deprecated;
            InsteadUse = insteadUse;
        }

        public readonly string Name;
        public readonly bool Deprecated;
        public readonly string InsteadUse;
        public override string ToString() => Name + (Deprecated ? " (deprecated)" : "");

        /// <summary>
        /// Equality ignores InsteadUse, which matches GetHashCode. A string converted implicitly is
        /// never deprecated, so it does not equal a deprecated item of the same name.
        /// </summary>
        public bool Equals(StrongEnumItemInfo other) {
            return other.Name == Name && other.Deprecated == Deprecated;
        }

        public override bool Equals(object obj) => obj is StrongEnumItemInfo item && Equals(item);
        public override int GetHashCode() => Name.GetHashCode() ^ Deprecated.GetHashCode();

        public static implicit operator StrongEnumItemInfo(string name) => new StrongEnumItemInfo(name);
    }
}
