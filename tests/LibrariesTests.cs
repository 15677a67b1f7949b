/*
 * Tests the shared libraries the tools rely on: Workspace argument reading, Serializer round
 * trips, walks over data types, ownership of nested members, reading source text, PartedString and
 * case helpers, and topic header and section parsing. Each test builds its input in code or in a
 * small temporary tree and checks the result directly, without running a tool program.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExtreme.Declarations;
using DevExtreme.Declarations.Serialization;
using DevExtreme.Declarations.MetaDataModel;
using DevExtreme.Infrastructure;
using DevExtreme.Infrastructure.Cli;
using DevExtreme.Infrastructure.Helpers;
using DevExtreme.Topics;
using Xunit;

namespace DocTools.Tests {
    public class LibrariesTests {
        [Fact]
        public void WorkspaceReadsArgsAndReportsMissingRequiredOnes() {
            using var tree = new TempTree(("js/a.js", ""));
            // Args take the form "--name=value"; "--Version" is written with a capital letter
            // here, and a bare "plain" argument is accepted.
            var ws = new Workspace(new[] { "--js-scripts=" + tree["js"], "--artifacts=" + tree["art"], "--Version=21_2", "plain" });
            var (scripts, version, artifacts) = ws.CreateConfig(a => (a.JsScripts(), a.Version(), a.ArtifactsPath()));
            Assert.Equal(tree["js"], scripts);
            Assert.Equal("21_2", version);
            // The tree has no art folder, so it exists only after reading the artifacts path.
            Assert.True(System.IO.Directory.Exists(artifacts));

            var log = new LogCapture();
            var missing = new Workspace(new[] { "--artifacts=" + tree["art"], "--docs-root=" + tree["nowhere"] });
            // Both problems are logged, the missing js-scripts arg and the docs root that does not
            // exist, before CreateConfig throws ApplicationException.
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

            // The members are serialized with an empty type meta map, a revision and a version.
            var json = Serializer.SerializeMembers(new[] { widget, options, item }, new Dictionary<string, TypeMeta>(), "rev", "1.0");
            var read = Serializer.Deserialize(json);

            Assert.Equal("rev", read.ScriptsRevision);
            var readWidget = Assert.IsType<WidgetMember>(read.Members.Single(m => m.Name == "dxBox"));
            Assert.True(readWidget.IsWrappable);
            var readItems = Assert.Single(readWidget.OptionsMember.NestedMembers);
            var array = Assert.IsType<DataTypes.Array>(readItems.Types[0]);
            // The MemberRef in the array item is restored as the same deserialized BoxItem object,
            // not a copy.
            Assert.Same(read.Members.Single(m => m.Name == "BoxItem"), Assert.IsType<DataTypes.MemberRef>(array.ItemTypes[0]).Member);
            Assert.Equal(DataTypeName.Null, readItems.Types[1].Type);
            Assert.Equal("null", Assert.IsType<DefaultValue.Scalar>(readItems.Default).Value);
            Assert.Equal(ReplacementKind.Text, readItems.DocAttributes.ReplacementKind);

            var handler = new HierarchicalMember { DocID = new PartedString("dxBoxOptions.onClick"), Name = "onClick", InternalName = "onClick", MemberType = MemberType.Property,
                Types = new DataType[] { new DataTypes.Function(new[] { new DataTypes.Function.Parameter("e", new DataType[] { new DataTypes.InlineObject(
                    new[] { new DataTypes.InlineObject.Field("component", new[] { DataTypes.Object }, null, true, true) }, DataTypes.Object) }) }) } };
            options.AddNested(handler);
            var readHandler = Serializer.Deserialize(Serializer.SerializeMembers(new[] { widget, options, item }, new Dictionary<string, TypeMeta>(), "rev", "1.0"))
                .Members.Single(m => m.Name == "dxBoxOptions").NestedMembers.Single(m => m.Name == "onClick");
            // The readonly and optional flags on an inline object field nested in a function
            // parameter survive the round trip.
            var field = Assert.IsType<DataTypes.InlineObject>(Assert.Single(Assert.IsType<DataTypes.Function>(readHandler.Types[0]).Params).Types[0]).Fields[0];
            Assert.True(field.IsReadonly);
            Assert.True(field.IsOptional);
        }

        [Fact]
        public void TypeWalksAllowParamsWithoutTypesAndTypesWithoutNames() {
            var item = new HierarchicalMember { InternalName = "BoxItem" };
            // The parameter "e" has no types, and the walk still finds the one reference inside
            // "item".
            var handler = new DataTypes.Function(new[] { new DataTypes.Function.Parameter("e"), new DataTypes.Function.Parameter("item", new DataType[] { new DataTypes.MemberRef(item) }) });
            Assert.Same(item, Assert.Single(handler.GetAllMemberRefs()).Member);

            var inline = new DataTypes.InlineObject(new DataTypes.InlineObject.Field[0], DataTypes.Object);
            // An inline object and a This with no member do not count as a data source. Only a
            // reference to a member named "DataSource" does.
            Assert.False(DataTypes.HasDataSourceType(new DataType[] { inline, new DataTypes.This() }));
            Assert.True(DataTypes.HasDataSourceType(new DataType[] { inline, new DataTypes.MemberRef(new HierarchicalMember { InternalName = "DataSource" }) }));
        }

        [Fact]
        public void RemovingABorrowedMemberKeepsItsOwner() {
            var owner = new HierarchicalMember { InternalName = "dxBoxOptions" };
            var borrower = new HierarchicalMember { InternalName = "dxListOptions" };
            var text = new HierarchicalMember { InternalName = "text" };
            owner.AddNested(text);
            borrower.BorrowNested(text);
            // Removing a borrowed member from the borrower succeeds but keeps the owner, so its
            // full name is still built under dxBoxOptions.
            Assert.True(borrower.RemoveNested(text));
            Assert.Equal("dxBoxOptions.text", text.GetFullName("."));
            // Only removal from the owner clears Owner.
            Assert.True(owner.RemoveNested(text));
            Assert.Null(text.Owner);
        }

        [Fact]
        public void SourceIsReadFromAFileOpenForWriting() {
            using var tree = new TempTree(("a.js", "/**\n* @name a\n*/\n"));
            // A writer holds the file open with ReadWrite sharing, and the provider can still read
            // it.
            using var writer = new System.IO.FileStream(tree["a.js"], System.IO.FileMode.Open, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);
            Assert.Equal("* @name a", new DevExtreme.Infrastructure.Diagnostics.SourceProvider(tree.Root).GetSource(new FileLocation("a.js", 4, 9, 0)));
        }

        [Fact]
        public void NamesJoinTheirPartsAndWords() {
            var name = new PartedString("dxBoxOptions.text");
            var copy = name;
            // Setting LastPart through the copy changes name as well, so both variables see one
            // shared value.
            copy.LastPart = "value";
            Assert.Equal("dxBoxOptions.value", name.Value);
            Assert.Equal("dxBoxOptions.value", (string)copy);
            Assert.Equal("stringLength", "string_length".ToLowerCamelCase());
            Assert.Equal("StringLength", "string_length".ToUpperCamelCase());
        }

        [Fact]
        public void TopicParserReadsHeaderAttributes() {
            // The header between the first pair of "---" lines gives key: value attributes. "#####
            // " headings in the next section give one attribute each.
            var attrs = new TopicParser().GetAttributes("---\nid: dxBox.Options.text\ntype: String\ndefault: ''\n---\n---\n##### shortDescription\nThe text.\n\n---\nMore.\n");
            Assert.Equal("dxBox.Options.text", attrs["id"]);
            Assert.Equal("String", attrs["type"]);
            Assert.Equal("The text.", attrs["shortDescription"].Trim());
        }

        [Fact]
        public void SectionsAreReadAfterLeadingLineBreaks() {
            // A line break before the first heading does not stop the section from being read.
            Assert.Equal("The text.", new DevExtreme.Topics.SectionParsing.MainSectionParser().GetSectionAttrs("\n##### shortDescription\nThe text.")["shortDescription"]);
            // Here a blank line follows the header before the section's "---".
            var attrs = new TopicParser().GetAttributes("---\nid: dxBox.Options.text\n---\n\n---\n##### shortDescription\nThe text.\n\n---\nMore.\n");
            Assert.Equal("The text.", attrs["shortDescription"].Trim());
            // Text after the last "---" becomes fullDescription, with its line break kept.
            Assert.Equal("More.\n", attrs["fullDescription"]);
        }
    }
}
