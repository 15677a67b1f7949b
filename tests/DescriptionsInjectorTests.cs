/*
 * Tests the descriptions injector in two ways. The first two tests run the injector's Program
 * through its MainCore on a temporary tree, once over a folder of scripts and once on a single
 * file. The third calls ReplaceDescriptionStubs directly on short strings. The shared constants
 * hold the descriptions JSON, a script with two stubs and the exact text expected after injection,
 * so each run compares whole file contents.
 */
using System.Collections.Generic;
using DevExtreme.Descriptions.Injector;
using Xunit;

namespace DocTools.Tests {
    public class DescriptionsInjectorTests {
        /// <summary>
        /// Each member id maps to its description fields. Only "dxBoxOptions.old" has a "depNote",
        /// so the "[depNote:...]" stub has text to take.
        /// </summary>
        const string Descriptions = "{ \"dxBoxOptions.text\": { \"shortDescription\": \"The text.\" }, \"dxBoxOptions.old\": { \"shortDescription\": \"Old.\", \"depNote\": \"Use text.\" } }";
        /// <summary>
        /// "[descr:X]" is replaced by X's shortDescription and "[depNote:X]" by its depNote.
        /// Injected is this text with both stubs filled in.
        /// </summary>
        const string Stubbed = "/**\n * [descr:dxBoxOptions.text]\n * @deprecated [depNote:dxBoxOptions.old]\n */\n";
        const string Injected = "/**\n * The text.\n * @deprecated Use text.\n */\n";

        static void Run(params string[] args) =>
            IntegrationDataGeneratorTests.RunMainCore(typeof(DescriptionsInjector).Assembly.GetType("DevExtreme.Descriptions.Injector.Program"), args);

        [Fact]
        public void FolderModeRewritesMatchedFilesAndSkipsExcludedOnes() {
            using var tree = new TempTree(("art/Descriptions.json", Descriptions), ("js/a.d.ts", Stubbed), ("js/sub/b.d.ts", Stubbed), ("js/c.js", Stubbed), ("js/excluded/d.d.ts", Stubbed));
            new LogCapture();
            // Only files matching "*.d.ts" are rewritten, including those in subfolders. Paths
            // containing "/excluded/" are skipped, so c.js and excluded/d.d.ts keep their stubs.
            Run("--artifacts=" + tree["art"], "--descriptions-path=Descriptions.json", "--js-scripts=" + tree["js"], "--search-pattern=*.d.ts", "--exclude=/excluded/");
            Assert.Equal(Injected, tree.Read("js/a.d.ts"));
            Assert.Equal(Injected, tree.Read("js/sub/b.d.ts"));
            Assert.Equal(Stubbed, tree.Read("js/c.js"));
            Assert.Equal(Stubbed, tree.Read("js/excluded/d.d.ts"));
        }

        [Fact]
        public void FileModeWritesTheOutputFile() {
            using var tree = new TempTree(("art/Descriptions.json", Descriptions), ("in.js", Stubbed));
            new LogCapture();
            // The "out" folder does not exist beforehand; the result lands in the output file and
            // the input keeps its stubs.
            Run("--artifacts=" + tree["art"], "--descriptions-path=Descriptions.json", "--target-path=" + tree["in.js"], "--output-path=" + tree["out/out.js"]);
            Assert.Equal(Injected, tree.Read("out/out.js"));
            Assert.Equal(Stubbed, tree.Read("in.js"));
        }

        [Fact]
        public void StubsAreReplacedRemovedOrNormalized() {
            var injector = new DescriptionsInjector(new Dictionary<string, Dictionary<string, string>> {
                ["a"] = new Dictionary<string, string> { ["shortDescription"] = " First line\r\n  second */ line \n" },
                ["b"] = new Dictionary<string, string> { ["shortDescription"] = "B." }
            });
            var log = new LogCapture();
            Assert.Equal("/** First line second *\\/ line */", injector.ReplaceDescriptionStubs("/** [descr:a] */"));
            // An unknown id removes only the stub and logs a warning. Both surrounding spaces
            // stay, hence "x  y".
            Assert.Equal("x  y", injector.ReplaceDescriptionStubs("x [descr:missing] y"));
            Assert.Contains(log.All, l => l.StartsWith("Warn|Stubbed member not found: missing"));
            // A depNote stub for a member without a depNote becomes empty, leaving "@deprecated "
            // with its trailing space, and logs a warning.
            Assert.Equal("@deprecated ", injector.ReplaceDescriptionStubs("@deprecated [depNote:b]"));
            Assert.Contains(log.All, l => l.StartsWith("Warn|Member has flag `deprecated`, but it has no deprecation note: b"));
            Assert.Equal(string.Empty, DescriptionNormalizer.Normalize(null));
        }
    }
}
