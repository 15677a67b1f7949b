/*
 * Holds a name paired with a dictionary of preset property values, and lets callers unpack both at
 * once with tuple deconstruction syntax.
 */
using System.Collections.Generic;

namespace DevExtreme.IntegrationDataGenerator.Export.ComplexProps
{
    public class Alias
    {
        public string Name { get; set; }
        public Dictionary<string, object> PredefinedProps { get; set; }

        public void Deconstruct(out string name, out Dictionary<string, object> predefinedProps)
        {
            name = Name;
            predefinedProps = PredefinedProps;
        }
    }
}
