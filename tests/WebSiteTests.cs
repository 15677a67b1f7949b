/*
 * The tests rely on process-wide singletons: ItemsRegistry, BrokenLinks and ArticlesProvider.
 * ItemsRegistry is cleared before each program run, and the assembly turns off parallel test runs.
 * Programs are started by name through RunMainCore with docs root, version and artifacts
 * arguments. Each test writes a fresh copy of the same docs tree.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DevExtreme.WebSite.ContentMapCreator;
using DevExtreme.WebSite.LinksConverter.LinkHelper.Convert;
using Xunit;

namespace DocTools.Tests {
    /// <summary>
    /// 013 builds the content maps of a small docs tree, 002 converts its links with them and 016
    /// adds React and deprecated-API topics, each as its Main joins them.
    /// </summary>
    public class WebSiteTests {
        const string Box = "docs/api-reference/10 UI Components/dxBox/";

        /// <summary>
        /// dxBox has a folder page and the options text, old (deprecated), itemTemplate and label.
        /// label inherits BoxLabel and so gains visible. The tree also has a concept overview with
        /// [tags], the deprecated-API table page, and syntax.json with framework names for dxBox
        /// and its label.
        /// </summary>
        static TempTree DocsTree() => new TempTree(
            (Box + "dxBox.md", "---\nid: dxBox\n---\n---\n##### shortDescription\nA box.\n\n---\nSee the [overview](/Documentation/Guide/UI_Components/Box/Overview/) and [gone](/Documentation/Guide/Nowhere/).\n"),
            (Box + "1 Configuration/Configuration.md", "---\n##### shortDescription\nOptions.\n\n---\n"),
            (Box + "1 Configuration/text.md", "---\nid: dxBox.Options.text\ntype: String\n---\n---\n##### shortDescription\nThe text.\n\n---\nShown in the [label]({basewidgetpath}/Configuration/label/) and [this]({currentpath}/#itemTemplate).\n"),
            (Box + "1 Configuration/old.md", "---\nid: dxBox.Options.old\ndeprecated: Use text.\n---\n---\n##### shortDescription\nOld.\n\n---\n"),
            (Box + "1 Configuration/itemTemplate.md", "---\nid: dxBox.Options.itemTemplate\ntype: template\n---\n---\n##### shortDescription\nThe item template.\n\n##### param(itemData): Object\nThe data.\n\n---\n"),
            (Box + "1 Configuration/label/label.md", "---\nid: dxBox.Options.label\ninherits: BoxLabel\n---\n---\n##### shortDescription\nThe label.\n\n---\n"),
            ("docs/api-reference/20 Types/BoxLabel/BoxLabel.md", "---\nid: BoxLabel\n---\n---\n##### shortDescription\nA label.\n\n---\n"),
            ("docs/api-reference/20 Types/BoxLabel/visible.md", "---\nid: BoxLabel.visible\ntype: Boolean\n---\n---\n##### shortDescription\nVisibility.\n\n---\n"),
            ("docs/concepts/05 UI Components/Box/00 Overview.md", "The [API](/Documentation/ApiReference/UI_Components/dxBox/) at [the site](http://example.com/box).\n\n[tags] box\n"),
            ("docs/concepts/10 Common/1 Deprecated Properties and Methods/1 Deprecated Properties and Methods.md", "Table.\n"),
            ("syntax.json", "{ \"entries\": { \"dxBox\": { \"angular\": \"dx-box\", \"react\": \"Box\", \"vue\": \"DxBox\" }, \"dxBoxOptions.label\": { \"angular\": \"dxo-label\" } } }"));

        /// <summary>
        /// ItemsRegistry keeps its items between runs in the same process, so it is cleared before
        /// each run.
        /// </summary>
        static void CreateMaps(TempTree tree) {
            ItemsRegistry.Instance.Clear();
            IntegrationDataGeneratorTests.RunMainCore(typeof(ItemsRegistry).Assembly.GetType("DevExtreme.WebSite.ContentMapCreator.Program"),
                new[] { "--docs-root=" + tree["docs"], "--version=24_1", "--syntaxdata-path=" + tree["syntax.json"], "--artifacts=" + tree["art"] });
        }

        [Fact]
        public void ContentMapsHoldItemsNestingInheritanceAndSelectors() {
            using var tree = DocsTree();
            var log = new LogCapture();
            CreateMaps(tree);
            Assert.Empty(log.Errors);

            // Article ids drop number prefixes and the .md extension, so 10 UI Components/dxBox/1
            // Configuration/text.md becomes UI Components/dxBox/Configuration/text.
            var api = XDocument.Load(tree["docs/JS-ApiReference.xml"]);
            XElement Article(string id) => api.Descendants("article").Single(a => (string)a.Attribute("id") == id);
            var box = Article("UI Components/dxBox");
            Assert.Equal("dx-box", (string)box.Attribute("angular"));
            Assert.Equal("Box", (string)box.Attribute("react"));
            Assert.Equal("dxBox.Options.text", (string)Article("UI Components/dxBox/Configuration/text").Attribute("memberId"));
            // memberId carries the topic id, and deprecated is true for a topic that has a
            // deprecated note.
            Assert.Equal("true", (string)Article("UI Components/dxBox/Configuration/old").Attribute("deprecated"));
            // label takes its Angular name from syntax.json and its visible article from BoxLabel,
            // which it inherits.
            var label = Article("UI Components/dxBox/Configuration/label");
            Assert.Equal("dxo-label", (string)label.Attribute("angular"));
            Assert.Contains(label.Elements("article"), a => (string)a.Attribute("name") == "visible");
            // The option articles sit under a single Configuration child of dxBox.
            Assert.Equal(new[] { "Configuration" }, box.Elements("article").Select(a => (string)a.Attribute("name")));

            var howto = XDocument.Load(tree["docs/JS-Howto.xml"]);
            var overview = howto.Descendants("article").Single(a => (string)a.Attribute("id") == "UI Components/Box/Overview");
            // Concept ids drop the 05 and 00 prefixes, and the [tags] line becomes the tags
            // attribute.
            Assert.Equal("box", (string)overview.Attribute("tags"));
        }

        [Fact]
        public void AnInheritsIdThatNoTopicDefinesIsReported() {
            using var tree = DocsTree();
            tree.Write(Box + "1 Configuration/label/label.md", "---\nid: dxBox.Options.label\ninherits: Missing\n---\n");
            var log = new LogCapture();
            CreateMaps(tree);
            // An inherits id that no topic defines is logged as an error, but the run goes on and
            // still writes the Howto map.
            Assert.Contains(log.Errors, e => e.Contains("'dxBox.Options.label' inherits 'Missing', which no topic defines"));
            Assert.True(File.Exists(tree["docs/JS-Howto.xml"]));
        }

        [Fact]
        public void LinksAreConvertedAndReported() {
            using var tree = DocsTree();
            var log = new LogCapture();
            CreateMaps(tree);
            var before = tree.Read(Box + "dxBox.md");
            // With true as the last argument nothing is written, and the file stays the same.
            DevExtreme.WebSite.LinksConverter.Program.Process(tree["docs"], tree["docs"], true);
            Assert.Equal(before, tree.Read(Box + "dxBox.md"));

            DevExtreme.WebSite.LinksConverter.Program.Process(tree["docs"], tree["docs"], false);
            // Converted links point at the docs path of their target, with spaces as %20, and keep
            // the old URL as the link title. {basewidgetpath} resolves to the label folder,
            // {currentpath}/#itemTemplate resolves to itemTemplate.md, and the http link becomes
            // https.
            Assert.Contains("[overview](/concepts/05%20UI%20Components/Box/00%20Overview.md '/Documentation/Guide/UI_Components/Box/Overview/')", tree.Read(Box + "dxBox.md"));
            Assert.Contains("[label](/api-reference/10%20UI%20Components/dxBox/1%20Configuration/label '{basewidgetpath}/Configuration/label/')", tree.Read(Box + "1 Configuration/text.md"));
            Assert.Contains("[this](/api-reference/10%20UI%20Components/dxBox/1%20Configuration/itemTemplate.md '{currentpath}/#itemTemplate')", tree.Read(Box + "1 Configuration/text.md"));
            Assert.Contains("[API](/api-reference/10%20UI%20Components/dxBox '/Documentation/ApiReference/UI_Components/dxBox/')", tree.Read("docs/concepts/05 UI Components/Box/00 Overview.md"));
            Assert.Contains("[the site](https://example.com/box)", tree.Read("docs/concepts/05 UI Components/Box/00 Overview.md"));
            // A link that matches no article is logged as broken.
            Assert.Contains(log.Errors, e => e.Contains("Broken links: /Documentation/Guide/Nowhere/"));

            // The broken links collected during Process are saved from the BrokenLinks singleton.
            DevExtreme.WebSite.LinksConverter.LinkHelper.LinkLog.BrokenLinks.Instance.Save(tree["art/broken.md"]);
            Assert.Contains("/Documentation/Guide/Nowhere/", tree.Read("art/broken.md"));
        }

        [Fact]
        public void ArticlesWithoutFilesAreLookedUpToAnEnd() {
            using var tree = new TempTree(
                ("maps/JS-ApiReference.xml", "<articles><article id=\"UI Components/dxBox\"><article id=\"UI Components/dxBox/Configuration\" /></article><article id=\"UI Components/dxList\" file=\"api-reference/dxList/dxList.md\" /></articles>"),
                ("maps/JS-Howto.xml", "<articles><article id=\"Widgets\" sort=\"1\"><article id=\"Widgets/Box\" sort=\"1\" /></article></articles>"));
            DevExtreme.WebSite.LinksConverter.ArticleHelper.ArticlesProvider.Initialize(tree["maps"], new System.IO.Abstractions.FileSystem());
            var provider = DevExtreme.WebSite.LinksConverter.ArticleHelper.ArticlesProvider.Instance;
            // A file maps back to a lowercase article key with underscores for spaces, under
            // apireference.
            Assert.Equal("apireference/ui_components/dxlist", Assert.Single(provider.GetArticlesByFile("api-reference/dxList/dxList.md")).Key);
            // Neither Widgets nor its only child names a file, so looking up guide/widgets returns
            // null.
            Assert.Null(provider.GetPathById("guide/widgets"));
        }

        [Fact]
        public void ExtraTopicsAreWrittenOnceAndStaleOnesRemoved() {
            using var tree = DocsTree();
            // A topic marked generated: true that the run does not produce is expected to be
            // deleted.
            tree.Write(Box + "1 Configuration/staleRender.md", "---\nid: dxBox.Options.staleRender\ngenerated: true\n---\n");
            new LogCapture();
            void Run() { ItemsRegistry.Instance.Clear(); IntegrationDataGeneratorTests.RunMainCore(typeof(DevExtreme.Topics.ExtraFilesGenerator.ReactTopicGenerator).Assembly.GetType("DevExtreme.Topics.ExtraFilesGenerator.Program"),
                new[] { "--docs-root=" + tree["docs"], "--version=24_1", "--artifacts=" + tree["art"] }); }
            Run();
            Assert.False(File.Exists(tree[Box + "1 Configuration/staleRender.md"]));
            // From itemTemplate the run writes the React topics itemRender and itemComponent. It
            // also adds a Box row to the deprecated table, with a versioned link to old.
            var render = tree.Read(Box + "1 Configuration/itemRender.md");
            Assert.Contains("id: dxBox.Options.itemRender", render);
            Assert.Contains("id: dxBox.Options.itemComponent", tree.Read(Box + "1 Configuration/itemComponent.md"));
            var table = tree.Read("docs/concepts/10 Common/1 Deprecated Properties and Methods/1 Deprecated Properties and Methods.md");
            Assert.Contains("<td>Box</td>", table);
            Assert.Contains("/Documentation/24_1/ApiReference/UI_Components/dxBox/Configuration/#old\">old</a>", table);
            // A second run, with the registry cleared again, leaves the itemRender topic exactly
            // the same.
            Run();
            Assert.Equal(render, tree.Read(Box + "1 Configuration/itemRender.md"));
        }
    }
}
