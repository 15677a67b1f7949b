/*
 * Runs the topics validation program once over a docs tree that has one valid topic and five
 * files, each breaking one rule. It expects one logged error for each broken file and none for the
 * valid topic.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;
using ValidationProgram = DevExtreme.Topics.Validation.Program;

namespace DocTools.Tests {
    public class TopicsValidationTests {
        [Fact]
        public void EachKindOfFaultIsReportedAndACleanTopicIsNot() {
            using var tree = new TempTree(
                ("docs/images/ok.png", "png"), ("docs/includes/note.md", "A note."),
                ("docs/api-reference/dxBox/clean.md", "---\nid: dxBox.clean\n---\n---\n##### shortDescription\nClean.\n\n---\n![ok](/images/ok.png)\n\n#include note with {\n    \"a\": 1\n}\n\n[tags] box\n"),
                ("docs/api-reference/dxBox/include.md", "---\nid: dxBox.include\n---\n#include missing-note\n"),
                ("docs/api-reference/dxBox/json.md", "---\nid: dxBox.json\n---\n#include note with { a: ]\n}\n"),
                ("docs/concepts/image.md", "![lost](/images/lost.png)\n"),
                ("docs/concepts/tags.md", "---\n##### shortDescription\nShort [tags] box\n\n---\nText.\n"),
                ("docs/concepts/tabs.md", "Example:\n\n    ---\n    ##### jQuery\n\n    <!-- tab: index.js -->\n    a\n\n    <!-- tab: index.js -->\n    b\n\n    ---\n"));
            var log = new LogCapture();
            // ProgramConfig and MainCore are reached by reflection. The config is built by the
            // static Create from a Workspace over the command-line arguments, and MainCore gets
            // null as its second argument.
            var config = typeof(ValidationProgram).Assembly.GetType("DevExtreme.Topics.Validation.ProgramConfig")
                .GetMethod("Create").Invoke(null, new object[] { new DevExtreme.Infrastructure.Cli.Workspace(new[] { "--docs-root=" + tree["docs"], "--artifacts=" + tree["art"] }) });
            typeof(ValidationProgram).GetMethod("MainCore", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new[] { config, null });

            var errors = log.Errors;
            // clean.md passes with an existing image, an include whose parameters are valid JSON,
            // and [tags] in the body. tags.md fails because [tags] sits inside shortDescription,
            // and tabs.md fails because its jQuery example names the tab index.js twice.
            Assert.Equal(5, errors.Count);
            Assert.Contains(errors, e => e.Contains("Include missing-note does not exist.") && e.Contains("/api-reference/dxBox/include.md"));
            Assert.Contains(errors, e => e.Contains("note is not valid json."));
            Assert.Contains(errors, e => e.Contains("Image '/images/lost.png' not exsist."));
            Assert.Contains(errors, e => e.Contains("Attribute shortDescription contains [tags]"));
            Assert.Contains(errors, e => e.Contains("Code example for jQuery contains duplicate tabs: index.js"));
            Assert.DoesNotContain(errors, e => e.Contains("clean.md"));
        }
    }
}
