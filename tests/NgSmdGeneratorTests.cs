/*
 * Runs the NgSmdGenerator program end to end on the sample widget and checks the JSON it writes,
 * then tests StrongType.Builder and two patches directly. DiscoverIntoArtifacts has to fill the
 * artifacts folder before RunMainCore starts the program, which is looked up by name in the
 * assembly of TypeHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExtreme.Declarations;
using DevExtreme.NgSmdGenerator;
using DevExtreme.NgSmdGenerator.Model;
using DevExtreme.NgSmdGenerator.Patches;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DocTools.Tests {
    public class NgSmdGeneratorTests {
        [Fact]
        public void MainCoreWritesWidgetOptionsAndExtraObjects() {
            using var tree = new TempTree(("js/box.js", DiscovererTests.WidgetJs));
            // Kept only for its side effect: the constructor installs a fresh in-memory NLog
            // configuration, so this run does not log to targets set by an earlier test.
            new LogCapture();
            DiscovererTests.DiscoverIntoArtifacts(tree);
            IntegrationDataGeneratorTests.RunMainCore(typeof(TypeHelper).Assembly.GetType("DevExtreme.NgSmdGenerator.Program"),
                new[] { "--artifacts=" + tree["art"], "--declarations-path=Declarations.json", "--output-path=" + tree["ng.json"] });

            var output = JObject.Parse(tree.Read("ng.json"));
            var box = output["Widgets"]["dxBox"];
            Assert.True((bool)box["IsEditor"]);
            var options = box["Options"];
            Assert.Equal(new[] { "string" }, options["text"]["PrimitiveTypes"].Values<string>());
            Assert.Equal(new[] { "boolean" }, options["label"]["Options"]["visible"]["PrimitiveTypes"].Values<string>());
            // The array option items is marked as a collection with singular name "item" and
            // element type BoxItem, and BoxItem also appears under ExtraObjects with its own
            // options.
            Assert.True((bool)options["items"]["IsCollection"]);
            Assert.Equal("item", options["items"]["SingularName"]);
            Assert.Equal(new[] { "BoxItem" }, options["items"]["ItemComplexTypes"].Values<string>());
            Assert.True((bool)options["onOpened"]["IsEvent"]);
            // Only membership of string is checked for mode; other primitive types may sit beside
            // it.
            Assert.Contains("string", options["mode"]["PrimitiveTypes"].Values<string>());
            Assert.Equal("BoxItem.title", output["ExtraObjects"]["BoxItem"]["Options"]["title"]["DocID"]);
        }

        [Fact]
        public void BuilderClassifiesTypes() {
            var builder = new StrongType.Builder(new TypeHelper());
            // An EventType makes the member both an event and a function, with no complex types.
            var onShown = builder.Build("onShown", "dxBox.onShown", new DataType[] { new DataTypes.EventType() }, false);
            Assert.True(onShown.IsEvent && onShown.IsFunc);
            Assert.Empty(onShown.ComplexTypes);

            // A plain Function next to Number does not make width an event; both come out as
            // primitive type names in the order given.
            var width = builder.Build("width", "dxBox.width", new DataType[] { DataTypes.Number, new DataTypes.Function() }, false);
            Assert.False(width.IsEvent);
            Assert.Equal(new[] { "number", "Function" }, width.PrimitiveTypes);

            // A File type and a null type list both fall back to "any". An array of an unknown
            // type throws, and the message names the doc id.
            Assert.Equal(new[] { "any" }, builder.Build("file", "dxBox.file", new[] { DataTypes.File }, false).PrimitiveTypes);
            Assert.Equal(new[] { "any" }, builder.Build("x", "dxBox.x", null, false).PrimitiveTypes);
            var ex = Assert.Throws<Exception>(() => builder.Build("items", "dxBox.items", new DataType[] { new DataTypes.Array(new DataTypes.Unknown("Mystery")) }, false));
            Assert.Contains("\"dxBox.items\" has unknown type", ex.Message);
        }

        [Fact]
        public void PatchesAddUndefinedAndMatchPropertiesTypes() {
            var option = new Option(new HierarchicalMember()) { PrimitiveTypes = new List<string> { "string" } };
            // A default of 'a' leaves the types alone, while the scalar undefined appends
            // "undefined" to PrimitiveTypes.
            DefaultValuesPatch.TryAddUndefinedTypeForDefault(option, new DefaultValue.Scalar("'a'"));
            Assert.Equal(new[] { "string" }, option.PrimitiveTypes);
            DefaultValuesPatch.TryAddUndefinedTypeForDefault(option, new DefaultValue.Scalar("undefined"));
            Assert.Equal(new[] { "string", "undefined" }, option.PrimitiveTypes);

            Assert.True(TypeImportsPatch.AreSamePropTypeRefs("DevExpress.ui.dxTextBoxOptions", new TsType("Properties", "ui/text_box.d.ts")));
            Assert.False(TypeImportsPatch.AreSamePropTypeRefs("DevExpress.ui.dxTextBoxOptions", new TsType("Options", "ui/text_box.d.ts")));
            Assert.True(TypeImportsPatch.AreSameTypeRefs("DevExpress.ui.Button", new TsType("Button", "ui/button.d.ts")));
        }
    }
}
