/*
 * Runs the SyntaxDataGenerator program on the sample widget and checks the Angular, React and Vue
 * names it writes for each entry. It then checks how Distinctor.GetEntryKind sorts hand-built
 * members into kinds.
 */
using System.Linq;
using DevExtreme.Declarations;
using DevExtreme.WebSite.SyntaxDataGenerator;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DocTools.Tests {
    public class SyntaxDataGeneratorTests {
        [Fact]
        public void MainCoreWritesEachFrameworksSyntax() {
            using var tree = new TempTree(("js/box.js", DiscovererTests.WidgetJs));
            new LogCapture();
            DiscovererTests.DiscoverIntoArtifacts(tree);
            IntegrationDataGeneratorTests.RunMainCore(typeof(EntryKind).Assembly.GetType("DevExtreme.WebSite.SyntaxDataGenerator.Program"),
                new[] { "--artifacts=" + tree["art"], "--declarations-path=Declarations.json", "--output-path=" + tree["syntax.json"] });

            // Entries are keyed by declaration names: the widget as dxBox, options as
            // dxBoxOptions.<name>, and the item type as boxItem.
            var entries = JObject.Parse(tree.Read("syntax.json"))["entries"];
            Assert.Equal("dx-box", entries["dxBox"]["angular"]);
            Assert.Equal("Box", entries["dxBox"]["react"]);
            Assert.Equal("DxBox", entries["dxBox"]["vue"]);
            // A nested object gets an Angular dxo- tag and a collection gets a dxi- tag. The
            // scalar label.visible and the method open(index) get no entry, and the event onOpened
            // becomes @opened in Vue.
            Assert.Equal("dxo-label", entries["dxBoxOptions.label"]["angular"]);
            Assert.Null(entries["dxBoxOptions.label.visible"]);
            Assert.Equal("DxBoxItem", entries["boxItem"]["vue"]);
            Assert.Equal("dxi-item", entries["dxBoxOptions.items"]["angular"]);
            Assert.Equal("@opened", entries["dxBoxOptions.onOpened"]["vue"]);
            Assert.Null(entries["dxBox.open(index)"]);
        }

        [Fact]
        public void DistinctorClassifiesMembersInOrder() {
            HierarchicalMember Member(string name, params DataType[] types) => new HierarchicalMember { InternalName = name, Types = types };
            var label = Member("label", DataTypes.Object);
            label.AddNested(Member("visible", DataTypes.Boolean));

            // An EventType, or a Function on a member named on..., is an event. The on prefix with
            // a String is a property, and so is a template that also allows a Function.
            Assert.Equal(EntryKind.Event, Distinctor.GetEntryKind(Member("onOpened", new DataTypes.EventType())));
            Assert.Equal(EntryKind.Event, Distinctor.GetEntryKind(Member("onClick", new DataTypes.Function())));
            Assert.Equal(EntryKind.Property, Distinctor.GetEntryKind(Member("onlyText", DataTypes.String)));
            Assert.Equal(EntryKind.Property, Distinctor.GetEntryKind(Member("itemTemplate", new DataType("template", DataTypeName.Unknown), new DataTypes.Function())));
            // A Function whose name ends in parentheses is a function. Arrays are a collection for
            // items but a property for dataSource.
            Assert.Equal(EntryKind.Function, Distinctor.GetEntryKind(Member("open()", new DataTypes.Function())));
            Assert.Equal(EntryKind.Property, Distinctor.GetEntryKind(Member("dataSource", new DataTypes.Array(DataTypes.Object))));
            // An Object without nested members is a property, and one with nested members is an
            // object. store in the DevExpress.data namespace is Unknown.
            Assert.Equal(EntryKind.Property, Distinctor.GetEntryKind(Member("editorOptions", DataTypes.Object)));
            Assert.Equal(EntryKind.Collection, Distinctor.GetEntryKind(Member("items", new DataTypes.Array(DataTypes.Object))));
            Assert.Equal(EntryKind.Object, Distinctor.GetEntryKind(label));
            Assert.Equal(EntryKind.Unknown, Distinctor.GetEntryKind(new HierarchicalMember { InternalName = "store", FileNamespace = "DevExpress.data", Types = new[] { DataTypes.Object } }));
        }
    }
}
