/*
 * One option of a widget or type: its name, allowed type descriptors, event names it fires and
 * flags for subscribing and deprecation; Props nests child options into a tree.
 */
using System.Diagnostics;
using DevExtreme.IntegrationDataGenerator.Model.Types;

namespace DevExtreme.IntegrationDataGenerator.Model {

    [DebuggerDisplay("{Name}")]
    public class Prop {

        public bool IsSubscribable { get; set; }
        public string Name { get; set; }
        public bool isDeprecated { get; set; }
        public TypeDescr[] Types { get; set; }
        public Prop[] Props { get; set; }
        public string[] FiredEvents { get; set; }
    }
}
