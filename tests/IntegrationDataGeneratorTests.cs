/*
 * Tests the integration data generator, which turns Declarations.json into JSON listing widgets,
 * options, templates, complex options and custom types. RunMainCore builds a program's config from
 * command-line args and calls its non-public MainCore by reflection; the injector tests use it
 * too. The end-to-end test first discovers an extended WidgetJs into the artifacts folder, then
 * runs the generator on it. The other tests call type export, complex-prop discovery and the
 * widget-ref patch directly.
 */
using System.Linq;
using System.Reflection;
using DevExtreme.Declarations;
using DevExtreme.Infrastructure;
using DevExtreme.Infrastructure.Cli;
using DevExtreme.IntegrationDataGenerator.Export;
using DevExtreme.IntegrationDataGenerator.Export.ComplexProps;
using DevExtreme.IntegrationDataGenerator.Model.Types;
using DevExtreme.IntegrationDataGenerator.Patches;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DocTools.Tests {
    public class IntegrationDataGeneratorTests {
        internal static void RunMainCore(System.Type program, string[] args) {
            // The config type is found by name, so the program's assembly must contain exactly one
            // type named ProgramConfig, or Single throws.
            var configType = program.Assembly.GetTypes().Single(t => t.Name == "ProgramConfig");
            var config = configType.GetMethod("Create").Invoke(null, new object[] { new Workspace(args) });
            // The metadata generators register their overridden types once per process.
            var overrides = typeof(DevExtreme.SmdCommon.ObjectRegistry).GetField("_overrides", BindingFlags.NonPublic | BindingFlags.Static);
            ((System.Collections.IDictionary)overrides.GetValue(null)).Clear();
            try {
                program.GetMethod("MainCore", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new[] { config });
            } catch (TargetInvocationException e) {
                // Reflection wraps exceptions from MainCore in TargetInvocationException.
                // Rethrowing the inner one keeps its type and original stack trace, so callers see
                // the real error.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        [Fact]
        public void MainCoreWritesWidgetsPropsTemplatesAndCustomTypes() {
            // An itemTemplate option of type template is added after onOpened, which needs a comma
            // after "onOpened: null".
            var js = DiscovererTests.WidgetJs.Replace("    onOpened: null", "    onOpened: null,\n    /**\n    * @name dxBoxOptions.itemTemplate\n    * @type template\n    */\n    itemTemplate: null");
            // modules-meta lists three exports for "ui/box". The output reexports only "default"
            // and "BoxItem".
            using var tree = new TempTree(("js/box.js", js), ("art/modules-meta.json", "{\"Modules\":{\"ui/box\":{\"default\":{},\"Properties\":{},\"BoxItem\":{}}}}"));
            new LogCapture();
            DiscovererTests.DiscoverIntoArtifacts(tree);
            RunMainCore(typeof(DevExtreme.IntegrationDataGenerator.Generator).Assembly.GetType("DevExtreme.IntegrationDataGenerator.Program"),
                new[] { "--artifacts=" + tree["art"], "--declarations-path=Declarations.json", "--output-path=" + tree["out.json"] });

            var output = JObject.Parse(tree.Read("out.json"));
            var widget = (JObject)Assert.Single(output["widgets"]);
            // The widget id "dxBox" is exported with a capital first letter.
            Assert.Equal("DxBox", widget["name"]);
            Assert.True((bool)widget["isEditor"]);
            Assert.Equal(new[] { "default", "BoxItem" }, widget["reexports"].Values<string>());
            Assert.Equal(new[] { "itemTemplate" }, widget["templates"].Values<string>());
            var mode = widget["options"].Single(o => (string)o["name"] == "mode");
            // Enum values are exported in double quotes as the acceptable values of the option's
            // type.
            Assert.Equal(new[] { "\"a\"", "\"b\"" }, mode["types"][0]["acceptableValues"].Values<string>());
            var items = widget["options"].Single(o => (string)o["name"] == "items");
            Assert.Equal("BoxItem", items["types"][0]["itemTypes"][0]["type"]);
            Assert.Equal("title", output["customTypes"].Single(t => (string)t["name"] == "BoxItem")["props"][0]["name"]);
            // The nested label object is exported as a complex option.
            Assert.Contains(widget["complexOptions"], c => (string)c["name"] == "label");
        }

        [Fact]
        public void TypeExporterMapsTypesAndMergesValues() {
            var exporter = TypeExporter.Instance;
            // One Selector type exports as three types: String, Function and Array.
            Assert.Equal(new[] { "String", "Function", "Array" }, exporter.Export(new DataType("Selector", DataTypeName.Selector)).Select(t => t.Type));
            Assert.Equal("Function", Assert.Single(exporter.Export(new DataTypes.EventType())).Type);
            Assert.Equal("Any", Assert.Single(exporter.Export(new DataTypes.Unknown("Mystery"))).Type);
            Assert.Equal("Object", Assert.Single(exporter.Export(DataTypes.Window)).Type);

            // Five descriptions share two type names. Merging keeps one String and one Number.
            var merged = TypeExporter.TestingWrapper.Create().Distinct(new[] {
                new TypeDescr("String"), new TypeDescr("String") { AcceptableValues = new[] { "a" } },
                new TypeDescr("String") { AcceptableValues = new[] { "b", "a" } }, new TypeDescr("Number"), new TypeDescr("Number")
            }).ToArray();
            Assert.Equal(2, merged.Length);
            // The String type's acceptable values from all three entries are combined, with each
            // value kept once.
            Assert.Equal(new[] { "a", "b" }, merged.Single(t => t.Type == "String").AcceptableValues);
        }

        [Fact]
        public void ComplexPropsAreFoundThroughTypeRefsAndRefsToOptionsBecomeWidgetRefs() {
            var item = new HierarchicalMember { InternalName = "BoxItem" };
            item.AddNested(new HierarchicalMember { InternalName = "title", Types = new[] { DataTypes.String } });
            var single = new HierarchicalMember { InternalName = "item", Types = new DataType[] { new DataTypes.MemberRef(item) } };
            var both = new HierarchicalMember { InternalName = "items", Types = new DataType[] { new DataTypes.MemberRef(item), new DataTypes.Array(new DataTypes.MemberRef(item)) } };
            // A plain reference to a member gives that member with false.
            Assert.Equal((item, false), Assert.Single(Discoverer.GetPossibleComplexProps(single)));
            // A reference plus an array of the same member gives one entry, marked true.
            Assert.Equal((item, true), Assert.Single(Discoverer.GetPossibleComplexProps(both)));
            // Two complex props with the same BaseName build a union.
            Assert.True(ComplexPropExporter.BuildComplexPropsUnion(new[] { new ComplexPropDescr { BaseName = "label" }, new ComplexPropDescr { BaseName = "label" } }).CloneWithoutRefs().IsUnion);

            var options = new HierarchicalMember { InternalName = "dxBoxOptions" };
            var widget = new WidgetMember(null) { InternalName = "dxBox", OptionsMember = options };
            var onClick = new HierarchicalMember { InternalName = "onClick", Types = new DataType[] { new DataTypes.Array(new DataTypes.This(options)) }, ReturnTypes = new DataType[] { new DataTypes.This(options) } };
            options.AddNested(onClick);
            // Each This(options) in the options' nested members, inside arrays and in return types
            // too, becomes a MemberRef to the widget.
            WidgetRefsPatch.ReplaceRefsInOptions(widget);
            Assert.Same(widget, Assert.IsType<DataTypes.MemberRef>(((DataTypes.Array)onClick.Types[0]).ItemTypes[0]).Member);
            Assert.Same(widget, Assert.IsType<DataTypes.MemberRef>(onClick.ReturnTypes[0]).Member);
        }
    }
}
