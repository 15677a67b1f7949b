/*
 * Checks the modules guide against the module list in meta.json. DocModuleProvider reads exports
 * from a folder of markdown files, MetaModuleProvider reads them from the JSON, and
 * ModulesValidator compares the two, logging an error for each faulty module and then throwing.
 * One test builds a guide that matches and expects no errors; the other leaves out a module and
 * adds a stray export.
 */
using System;
using System.IO.Abstractions;
using System.Linq;
using DevExtreme.Topics.ModulesGuideValidator;
using DevExtreme.Topics.ModulesGuideValidator.ModuleDataProviders;
using Xunit;

namespace DocTools.Tests {
    public class ModulesGuideValidatorTests {
        const string Meta = "{\"Modules\":{\"ui/box\":{\"default\":{},\"BoxItem\":{}},\"ui/widget\":{\"default\":{}}}}";

        /// <summary>
        /// The meta data is the reference: a module found only in meta.json is reported missing,
        /// and an export found only in the guide is reported redundant.
        /// </summary>
        static void Validate(TempTree tree) {
            var fs = new FileSystem();
            new ModulesValidator(new DocModuleProvider(tree["10 Modules Guide"], fs).GetModulesData(),
                new MetaModuleProvider(tree["meta.json"], fs).GetModulesData()).Validate();
        }

        [Fact]
        public void AGuideThatAgreesWithTheMetaPasses() {
            using var tree = new TempTree(("meta.json", Meta),
                ("10 Modules Guide/Modules Guide.md", "Intro\n- *NotAModule*\n"),
                ("10 Modules Guide/10 ui/box/box.md", "Box\n- *default*\n- *BoxItem*\n"),
                ("10 Modules Guide/10 ui/widget.md", "Widget\n- *default*\n"),
                ("10 Modules Guide/10 ui/notes.md", "No exports here.\n"));
            var modules = new DocModuleProvider(tree["10 Modules Guide"], new FileSystem()).GetModulesData();
            // Number prefixes such as "10 " drop out of module names. Modules Guide.md does not
            // become a module, and neither does notes.md, which has no *name* export list.
            Assert.Equal(new[] { "ui/box", "ui/widget" }, modules.Keys.OrderBy(k => k));
            var log = new LogCapture();
            Validate(tree);
            Assert.Empty(log.Errors);
        }

        [Fact]
        public void MissingModulesAndRedundantExportsFailTheRun() {
            using var tree = new TempTree(("meta.json", Meta),
                ("10 Modules Guide/ui/box/box.md", "Box\n- *default*\n- *BoxItem*\n- *Gone*\n"));
            var log = new LogCapture();
            // The validator first logs its errors and then throws this fixed message, so the log
            // is checked after the throw.
            Assert.Equal("Modules Guide is invalid", Assert.Throws<Exception>(() => Validate(tree)).Message);
            Assert.Contains(log.Errors, e => e.Contains("ui/widget module is missing") && e.Contains("- default"));
            Assert.Contains(log.Errors, e => e.Contains("ui/box module has incorrect exports:") && e.Contains("Redundant exports:") && e.Contains("- Gone"));
            // Exactly two errors are logged, one for ui/widget and one for ui/box; the exports
            // default and BoxItem, which are present, are not reported.
            Assert.Equal(2, log.Errors.Count);
        }
    }
}
