/*
 * Tests the topics generator. One program run over the sample widget writes and updates markdown
 * topics and Descriptions.json. PathProvider, MemberExporter, DescriptionInheritanceResolver and
 * ModuleChecker are then tested on hand-built members and files. Topics are read back with
 * TopicParser.GetAttributes, which returns front-matter fields such as id, type and default
 * together with the description sections.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DevExtreme.Declarations;
using DevExtreme.Infrastructure;
using DevExtreme.Topics;
using DevExtreme.Topics.Generator;
using DevExtreme.Topics.Generator.Export;
using DevExtreme.Topics.Generator.PathResolution;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DocTools.Tests {
    public class TopicsGeneratorTests {
        const string Widget = "docs/api-reference/10 UI Components/dxBox/";

        [Fact]
        public void MainCoreWritesTopicsAndDescriptions() {
            // Adds an object option size, with default "100 &prop(width)", after onOpened. Replace
            // only acts if the sample holds that exact onOpened line, and the run is expected to
            // write a size/width topic.
            var js = DiscovererTests.WidgetJs.Replace("    onOpened: null", "    onOpened: null,\n    /**\n    * @name dxBoxOptions.size\n    * @type object\n    * @default 100 &prop(width)\n    */\n    size: null");
            // dxBox.md and text.md already exist with descriptions, so the run must fill in type
            // and default and keep their text. A ui/box module page is expected beside the modules
            // structure file.
            using var tree = new TempTree(("js/box.js", js),
                (Widget + "dxBox.md", "---\nid: dxBox\n---\n---\n##### shortDescription\nA box.\n\n---\n"),
                (Widget + "1 Configuration/text.md", "---\nid: dxBox.Options.text\n---\n---\n##### shortDescription\nThe box text.\n\n---\nMore about the text.\n"),
                ("docs/types.json", "{ \"Function\": \"function\" }"),
                ("docs/concepts/Modules/DevExtreme Modules Structure.md", "Modules\n"));
            new LogCapture();
            DiscovererTests.DiscoverIntoArtifacts(tree);
            IntegrationDataGeneratorTests.RunMainCore(typeof(TypeExporter).Assembly.GetType("DevExtreme.Topics.Generator.Program"),
                new[] { "--docs-root=" + tree["docs"], "--artifacts=" + tree["art"], "--declarations-path=Declarations.json" });

            var parser = new TopicParser();
            var text = parser.GetAttributes(tree.Read(Widget + "1 Configuration/text.md"));
            Assert.Equal("dxBox.Options.text", text["id"]);
            // The type String and the default '' come from the declarations, while the
            // descriptions come through unchanged from the existing file.
            Assert.Equal("String", text["type"]);
            Assert.Equal("''", text["default"]);
            Assert.Equal("The box text.", text["shortDescription"].Trim());
            Assert.Equal("More about the text.", text["fullDescription"].Trim());
            // Methods go to 3 Methods under their signature, events to 4 Events without the on
            // prefix, nested options into their parent's folder, and the type BoxItem to
            // NewTopics.
            Assert.Equal("dxBox.open(index)", parser.GetAttributes(tree.Read(Widget + "3 Methods/open(index).md"))["id"]);
            Assert.Equal("dxBox.opened", parser.GetAttributes(tree.Read(Widget + "4 Events/opened.md"))["id"]);
            Assert.Equal("dxBox.Options.size.width", parser.GetAttributes(tree.Read(Widget + "1 Configuration/size/width.md"))["id"]);
            Assert.Equal("BoxItem", parser.GetAttributes(tree.Read("docs/api-reference/NewTopics/BoxItem/BoxItem.md"))["id"]);
            Assert.True(File.Exists(tree["docs/concepts/Modules/ui/box.md"]));

            // Descriptions.json is keyed by declaration names (dxBoxOptions.text), not by topic
            // ids (dxBox.Options.text).
            var descriptions = JObject.Parse(tree.Read("art/Descriptions.json"));
            Assert.Equal("The box text.", descriptions["dxBoxOptions.text"]["shortDescription"]);
            Assert.Equal("A box.", descriptions["dxBox"]["shortDescription"]);
        }

        /// <summary>
        /// The last part of the doc id is used as both name and internal name, so
        /// dxBoxOptions.label.visible gives visible.
        /// </summary>
        static HierarchicalMember Member(string docId, MemberType type = MemberType.Property, params DataType[] types) {
            var id = new PartedString(docId);
            return new HierarchicalMember { DocID = id, Name = id.LastPart, InternalName = id.LastPart, MemberType = type, Types = types };
        }

        [Fact]
        public void PathProviderPlacesMembersByKind() {
            var widget = new WidgetMember(null) { DocID = new PartedString("dxBox"), Name = "dxBox", InternalName = "dxBox", MemberType = MemberType.Widget };
            var options = Member("dxBoxOptions");
            widget.OptionsMember = options;
            var text = Member("dxBoxOptions.text");
            var label = Member("dxBoxOptions.label");
            var visible = Member("dxBoxOptions.label.visible");
            options.AddNested(text);
            options.AddNested(label);
            label.AddNested(visible);
            var open = Member("dxBox.open", MemberType.Method);
            open.InternalName = "open(a, b)";
            widget.AddNested(open);
            var opened = Member("dxBox.opened");
            opened.DocExt().IsEvent = true;
            widget.AddNested(opened);
            var hidden = new HierarchicalMember { DocID = new PartedString("dxBox.x"), InternalName = "x" };

            var paths = new PathProvider("/api");
            paths.RegisterPath("dxBox", "/api/UI/dxBox/dxBox.md");
            paths.GenerateMissingPaths(new[] { widget, options, text, label, visible, open, opened, hidden });
            // The options member shares the widget's file, and a property gets a file in 1
            // Configuration. An object with nested members gets a folder that holds label.md and
            // its children. The method open(a, b) becomes open(a_b).md in 3 Methods, and a member
            // flagged as an event goes to 4 Events.
            Assert.Equal("/api/UI/dxBox/dxBox.md", paths.GetPath(options));
            Assert.Equal("/api/UI/dxBox/1 Configuration/text.md", paths.GetPath(text));
            Assert.Equal("/api/UI/dxBox/1 Configuration/label/label.md", paths.GetPath(label));
            Assert.Equal("/api/UI/dxBox/1 Configuration/label/visible.md", paths.GetPath(visible));
            Assert.Equal("/api/UI/dxBox/3 Methods/open(a_b).md", paths.GetPath(open));
            Assert.Equal("/api/UI/dxBox/4 Events/opened.md", paths.GetPath(opened));
            // A member with no name or member kind that is nested under nothing gets no path.
            Assert.Null(paths.GetPath(hidden));
            Assert.Contains("/api/UI/dxBox/1 Configuration/Configuration.md", paths.DirSpecialPaths);

            var orphan = Member("BoxItem", MemberType.TypeDef);
            paths.GenerateMissingPaths(new[] { orphan });
            // A type def outside any registered path goes under the root passed to the
            // constructor, as NewTopics/<name>/<name>.md.
            Assert.Equal("/api/NewTopics/BoxItem/BoxItem.md", paths.GetPath(orphan));
        }

        [Fact]
        public void MemberExporterFormatsTypesDefaultsAndDeprecation() {
            var mode = new EnumMember(DataTypes.String, new[] { new EnumMember.Item("a"), new EnumMember.Item("b") }) { DocID = new PartedString("Enums.Mode"), Name = "Mode", InternalName = "Mode", MemberType = MemberType.Enum };
            var exporter = new MemberExporter(new TypeExporter(new Dictionary<DataTypeName, string> { [DataTypeName.Function] = "function" }), new InlineTypeRegistry());
            // Returns the single attribute's value, or null when the exporter gives no attribute
            // of that name.
            string Attr(HierarchicalMember m, string name) => exporter.EnumerateAttrs(m, "x.md").SingleOrDefault(a => a.Name == name)?.Value;

            var modeOption = Member("dxBoxOptions.mode", MemberType.Property, new DataTypes.MemberRef(mode), DataTypes.Null);
            modeOption.Default = new DefaultValue.Scalar("'a'");
            modeOption.ConditionalDefaults = new Dictionary<string, DefaultValue> { ["ios"] = new DefaultValue.Scalar("'b'"), ["android"] = new DefaultValue.Scalar("'b'") };
            // An enum reference plus Null shows as (null|'a'|'b'), with null first. Two platforms
            // with the same conditional default 'b' are joined into one entry after the plain
            // default.
            Assert.Equal("(null|'a'|'b')", Attr(modeOption, "type"));
            Assert.Equal("'a', 'b'", Attr(modeOption, "acceptValues"));
            Assert.Equal("'a', 'b' (ios, android)", Attr(modeOption, "default"));

            var flag = Member("dxBoxOptions.flag", MemberType.Property, DataTypes.Boolean);
            flag.Default = new DefaultValue.Scalar("false");
            flag.FiredEvents = new[] { "dxBoxOptions.onFlagChanged" };
            Assert.Equal("Boolean", Attr(flag, "type"));
            Assert.Equal("false", Attr(flag, "default"));
            // A Boolean lists true and false as accepted values. Fired events lose the path and
            // the on prefix, so dxBoxOptions.onFlagChanged gives flagChanged.
            Assert.Equal("true, false", Attr(flag, "acceptValues"));
            Assert.Equal("flagChanged", Attr(flag, "firedEvents"));

            var untyped = Member("dxBoxOptions.any");
            untyped.Types = null;
            // With no types there is no type attribute at all.
            Assert.Null(Attr(untyped, "type"));

            var old = Member("dxBoxOptions.old", MemberType.Property, new DataTypes.Function());
            old.IsDeprecated = true;
            old.DeprecationNote = "Use text.";
            // The type name function comes from the map passed to TypeExporter, and the
            // deprecation note becomes the value of the deprecated attribute.
            Assert.Equal("function", Attr(old, "type"));
            Assert.Equal("Use text.", Attr(old, "deprecated"));
        }
    }
}

namespace DocTools.Tests {
    public class TopicsGeneratorRulesTests {
        [Fact]
        public void DescriptionsAreInheritedOnlyWhereLeftEmpty() {
            HierarchicalMember Member(string name) => new HierarchicalMember { InternalName = name };
            var grandBase = Member("A");
            var emptyBase = Member("B");
            emptyBase.AddBase(grandBase);
            var own = Member("C");
            own.AddBase(emptyBase);
            var resolver = new DescriptionInheritanceResolver();
            resolver.Register(grandBase, new Dictionary<string, string> { ["shortDescription"] = "From A.", ["param(e).description"] = "E of A.", ["fullDescription"] = "Full A." });
            resolver.Register(emptyBase, new Dictionary<string, string> { ["shortDescription"] = "", ["param(e).description"] = "" });
            resolver.Register(own, new Dictionary<string, string> { ["shortDescription"] = "", ["param(e).description"] = "E of C.", ["fullDescription"] = "", ["field(x).deprecated"] = "Use y.", ["field(x).description"] = "" });

            var resolved = resolver.ResolveDescriptions(own).ToDictionary(p => p.Name, p => p.Value);
            // C's empty shortDescription passes over the empty one in B and takes A's, while C's
            // own param text wins. fullDescription, empty in C and absent from B, is left out
            // rather than taken from A. The field entries stay as C has them, empty or not.
            Assert.Equal("From A.", resolved["shortDescription"]);
            Assert.Equal("E of C.", resolved["param(e).description"]);
            Assert.False(resolved.ContainsKey("fullDescription"));
            Assert.Equal("Use y.", resolved["field(x).deprecated"]);
            Assert.Equal("", resolved["field(x).description"]);
        }

        [Fact]
        public void ModuleCheckerCreatesMissingModulesAndNamesThemByFile() {
            using var tree = new TempTree(("modules/ui/box/box.md", "Box\n"), ("modules/ui/list.md", "List\n"));
            var checker = new ModuleChecker(tree["modules"], new System.IO.Abstractions.FileSystem());
            // A file named like its folder stands for the folder, so box/box.md gives ui/box;
            // otherwise the file name without .md is used, so list.md gives ui/list.
            Assert.Equal("ui/box", checker.GetModuleFromFileName(tree["modules/ui/box/box.md"]));
            Assert.Equal("ui/list", checker.GetModuleFromFileName(tree["modules/ui/list.md"]));
            foreach (var module in new[] { "ui/box", "ui/list", "ui/tabs", "data/store" })
                checker.AddModule(module);
            // Returns the added modules that have no file yet, in the order they were added.
            Assert.Equal(new[] { "ui/tabs", "data/store" }, checker.ModulesExists());
            new LogCapture();
            checker.GenerateModules();
            // GenerateModules writes an empty file for each such module, creating folders such as
            // data, after which no module is missing.
            Assert.Equal("", tree.Read("modules/data/store.md"));
            Assert.Empty(checker.ModulesExists());
        }
    }
}
