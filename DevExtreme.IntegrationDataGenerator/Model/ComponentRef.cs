/*
 * Reference from a widget or complex option to a nested component, with value equality exposed
 * through Comparer for use in sets, dictionaries or Distinct.
 */
using System.Collections.Generic;
using DevExtreme.Infrastructure;

namespace DevExtreme.IntegrationDataGenerator.Model {
    public class ComponentRef {
        public string ComponentName { get; set; }
        public bool IsCollectionItem { get; set; }
        public string OptionName { get; set; }
        /// <summary>
        /// Two references are equal only when component name, option name and collection flag all
        /// match.
        /// </summary>
        private class EqualityComparer : IEqualityComparer<ComponentRef> {
            public bool Equals(ComponentRef x, ComponentRef y) => x.ComponentName == y.ComponentName && x.OptionName == y.OptionName && x.IsCollectionItem == y.IsCollectionItem;

            /// <summary>
            /// Hashes the same three fields Equals compares, so equal references always get equal
            /// hashes.
            /// </summary>
            public int GetHashCode(ComponentRef obj) =>
                HashCode
                    .Of(obj.ComponentName)
                    .And(obj.OptionName)
                    .And(obj.IsCollectionItem);
        }

        public static IEqualityComparer<ComponentRef> Comparer = new EqualityComparer();
    }
}
