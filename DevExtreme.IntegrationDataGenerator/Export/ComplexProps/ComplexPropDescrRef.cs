/*
 * Holds one edge of the descriptor graph: the linked descriptor, plus the option name and
 * collection flag the link was made with.
 */
using System;
using DevExtreme.Infrastructure;

namespace DevExtreme.IntegrationDataGenerator.Export.ComplexProps {
    public struct ComplexPropDescrRef : IEquatable<ComplexPropDescrRef> {
        public ComplexPropDescr Descr;
        public string OptionName;
        public bool IsCollectionItem;

        public ComplexPropDescrRef(ComplexPropDescr descr, string optionName, bool isCollectionItem) {
            Descr = descr;
            OptionName = optionName;
            IsCollectionItem = isCollectionItem;
        }

        public override bool Equals(object obj) {
            if (obj is ComplexPropDescrRef other) {
                return Equals(other);
            }

            return false;
        }

        /// <summary>
        /// Descr is compared by reference, because ComplexPropDescr defines no equality of its own.
        /// Two structurally equal descriptors therefore still give different refs.
        /// </summary>
        public bool Equals(ComplexPropDescrRef other) {
            return
                   Descr == other.Descr
                && OptionName == other.OptionName
                && IsCollectionItem == other.IsCollectionItem;
        }

        public override int GetHashCode() {
            return DevExtreme.Infrastructure.HashCode.Of(Descr)
                .And(OptionName)
                .And(IsCollectionItem);
        }
    }
}
