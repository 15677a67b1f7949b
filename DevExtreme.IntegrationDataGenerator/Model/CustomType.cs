/*
 * A named type with its own props, type descriptors and template names.
 */
using DevExtreme.IntegrationDataGenerator.Model.Types;

namespace DevExtreme.IntegrationDataGenerator.Model {
    public class CustomType {

        public string Name { get; set; }
        public Prop[] Props { get; set; }
        public TypeDescr[] Types { get; set; }
        public string[] Templates { get; set; }
    }
}
