/*
 * Data for an option that holds an object: option name, owner names, nested component references,
 * its own props, template names and predefined prop values keyed by name, plus a flag for items of
 * a collection.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json;

namespace DevExtreme.IntegrationDataGenerator.Model {

	[DebuggerDisplay("{Name}")]
	public class ComplexProp {

		public string Name { get; set; }
		public string OptionName { get; set; }
		public string[] Owners { get; set; }
		public ComponentRef[] Nesteds { get; set; }
		public Prop[] Props { get; set; }
		public bool IsCollectionItem { get; set; }
		public string[] Templates { get; set; }
		public Dictionary<string, object> PredefinedProps { get; set; }
	}
}
