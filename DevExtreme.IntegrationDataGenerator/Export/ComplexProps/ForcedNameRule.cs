/*
 * Names a complex option shared by the listed member paths. The implicit conversion lets a rule be
 * written as a (name, members) tuple.
 */
using System.Collections.Generic;

namespace DevExtreme.IntegrationDataGenerator.Export.ComplexProps {
    public class ForcedNameRule {
        public string Name { get; set; }
        public ICollection<string> Members { get; set; }

        public static implicit operator ForcedNameRule((string, ICollection<string>) tuple) {
            return new ForcedNameRule() {
                Name = tuple.Item1,
                Members = tuple.Item2
            };
        }
    }
}
