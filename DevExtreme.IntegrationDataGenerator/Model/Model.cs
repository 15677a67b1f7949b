/*
 * Root of the data: meta information, all widgets and custom types.
 */
namespace DevExtreme.IntegrationDataGenerator.Model {

	class Model {

		public Meta Meta { get; set; }
		public Widget[] Widgets { get; set; }
		public CustomType[] CustomTypes { get; set; }
	}
}
