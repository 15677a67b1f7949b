using System;
using System.Collections.Generic;
using System.Linq;
using DevExtreme.Declarations;
using DevExtreme.Declarations.Serialization;
using DevExtreme.Declarations.MetaDataModel;
using DevExtreme.Infrastructure;
using DevExtreme.Infrastructure.Cli;
using DevExtreme.Topics;
using Xunit;

namespace DocTools.Tests {
    public class LibrariesTests {
        [Fact]
        public void WorkspaceReadsArgsAndReportsMissingRequiredOnes() {
            using var tree = new TempTree(("js/a.js", ""));
            var ws = new Workspace(new[] { "--js-scripts=" + tree["js"], "--artifacts=" + tree["art"], "--Version=21_2", "plain" });
            var (scripts, version, artifacts) = ws.CreateConfig(a => (a.JsScripts(), a.Version(), a.ArtifactsPath()));
            Assert.Equal(tree["js"], scripts);
            Assert.Equal("21_2", version);
            Assert.True(System.IO.Directory.Exists(artifacts));

            var log = new LogCapture();
            var missing = new Workspace(new[] { "--artifacts=" + tree["art"], "--docs-root=" + tree["nowhere"] });
            Assert.Throws<ApplicationException>(() => missing.CreateConfig(a => (a.JsScripts(), a.DocsPath(), a.Version(false))));
            Assert.Contains(log.Errors, e => e.Contains("'js-scripts' arg is missing"));
            Assert.Contains(log.Errors, e => e.Contains("dir not found"));
        }

        [Fact]
        public void SerializerRoundTripsMembersWithTheirTypes() {
            var widget = new WidgetMember(null) { DocID = new PartedString("dxBox"), Name = "dxBox", InternalName = "dxBox", MemberType = MemberType.Widget, Flags = Flags.IsWrappable | Flags.IsEditor };
            var options = new HierarchicalMember { DocID = new PartedString("dxBoxOptions"), Name = "dxBoxOptions", InternalName = "dxBoxOptions", MemberType = MemberType.Property };
            var item = new HierarchicalMember { DocID = new PartedString("BoxItem"), Name = "BoxItem", InternalName = "BoxItem", MemberType = MemberType.TypeDef };
            var items = new HierarchicalMember {
                DocID = new PartedString("dxBoxOptions.items"), Name = "items", InternalName = "items", MemberType = MemberType.Property,
                Types = new DataType[] { new DataTypes.Array(new DataTypes.MemberRef(item)), DataTypes.Null },
                Default = new DefaultValue.Scalar("null"),
                DocAttributes = new DocumentationAttributes { ReplacementKind = ReplacementKind.Text, ReplacementID = "use other" }
            };
            options.AddNested(items);
            widget.OptionsMember = options;

            var json = Serializer.SerializeMembers(new[] { widget, options, item }, new Dictionary<string, TypeMeta>(), "rev", "1.0");
            var read = Serializer.Deserialize(json);

            Assert.Equal("rev", read.ScriptsRevision);
            var readWidget = Assert.IsType<WidgetMember>(read.Members.Single(m => m.Name == "dxBox"));
            Assert.True(readWidget.IsWrappable);
            var readItems = Assert.Single(readWidget.OptionsMember.NestedMembers);
            var array = Assert.IsType<DataTypes.Array>(readItems.Types[0]);
            Assert.Same(read.Members.Single(m => m.Name == "BoxItem"), Assert.IsType<DataTypes.MemberRef>(array.ItemTypes[0]).Member);
            Assert.Equal(DataTypeName.Null, readItems.Types[1].Type);
            Assert.Equal("null", Assert.IsType<DefaultValue.Scalar>(readItems.Default).Value);
            Assert.Equal(ReplacementKind.Text, readItems.DocAttributes.ReplacementKind);
        }

        [Fact]
        public void TopicParserReadsHeaderAttributes() {
            var attrs = new TopicParser().GetAttributes("---\nid: dxBox.Options.text\ntype: String\ndefault: ''\n---\n---\n##### shortDescription\nThe text.\n\n---\nMore.\n");
            Assert.Equal("dxBox.Options.text", attrs["id"]);
            Assert.Equal("String", attrs["type"]);
            Assert.Equal("The text.", attrs["shortDescription"].Trim());
        }
    }
}
