/*
 * Tests the integrity validator, which checks discovered members for missing or unknown types and
 * for bad nesting. Validate builds the config from a JS folder and an artifacts folder, then calls
 * the non-public MainCore by reflection while a LogCapture collects messages. Tests therefore
 * assert on logged errors, not on a return value. Two tests validate whole trees; the others call
 * a rule or the Validator directly on members built in code.
 */
using System.Linq;
using System.Reflection;
using DevExtreme.Declarations;
using DevExtreme.Declarations.IntegrityValidator.Rules;
using DevExtreme.Infrastructure;
using DevExtreme.Infrastructure.Cli;
using Xunit;
using IntegrityProgram = DevExtreme.Declarations.IntegrityValidator.Program;
using IntegrityConfig = DevExtreme.Declarations.IntegrityValidator.ProgramConfig;

namespace DocTools.Tests {
    public class IntegrityValidatorTests {
        static LogCapture Validate(TempTree tree) {
            // The capture is created before the run so it catches messages logged during it.
            // Exceptions stay wrapped in TargetInvocationException here, unlike in RunMainCore.
            var log = new LogCapture();
            var config = IntegrityConfig.Create(new Workspace(new[] { "--js-scripts=" + tree["js"], "--artifacts=" + tree["art"] }));
            typeof(IntegrityProgram).GetMethod("MainCore", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { config });
            return log;
        }

        [Fact]
        public void AFaultIsReportedAndACleanTreeIsNot() {
            // The sample gets an object type on dxBoxOptions, and with that no errors are logged.
            using (var clean = new TempTree(("js/box.js", DiscovererTests.WidgetJs.Replace("* @name dxBoxOptions\n", "* @name dxBoxOptions\n* @type object\n"))))
                Assert.Empty(Validate(clean).Errors);

            using var faulty = new TempTree(("js/a.js", "/**\n* @name dxBoxOptions\n* @type object\n*/\n/**\n* @name dxBoxOptions.value\n* @type Mystery\n*/\n"));
            // One unknown type gives exactly one error. It names the member and quotes its source
            // line, "@type Mystery".
            var error = Assert.Single(Validate(faulty).Errors);
            Assert.Contains("dxBoxOptions.value has unknown type", error);
            Assert.Contains("@type Mystery", error);
        }

        [Fact]
        public void RulesReportTheirFaults() {
            using var tree = new TempTree(("js/a.js", @"
/**
* @name dxBoxOptions
* @type object
*/
/**
* @name dxBoxOptions.untyped
*/
/**
* @name dxBoxOptions.hiddenUntyped
* @hidden
*/
/**
* @name dxBoxOptions.onClick
* @type function(e)
* @type_function_param1 e:object
* @type_function_param1_field1 target:Mystery
*/
/**
* @name dxBox
*/
/**
* @name dxBox.find
* @publicName find(key)
* @param1 key:Mystery
* @return Mystery
*/
"));
            // The tree has a member with no type, a hidden one with no type, a handler whose
            // parameter field has an unknown type, and a method with unknown parameter and return
            // types.
            var errors = Validate(tree).Errors;
            Assert.Contains(errors, e => e.Contains("dxBoxOptions.untyped has no type"));
            // Hidden members are not checked for a missing type.
            Assert.DoesNotContain(errors, e => e.Contains("hiddenUntyped"));
            Assert.Contains(errors, e => e.Contains("Members without type detected:\ndxBoxOptions.onClick"));
            // Methods are listed under these headings by their @publicName.
            Assert.Contains(errors, e => e.Contains("Functions have unknown param types:\ndxBox.find(key)"));
            Assert.Contains(errors, e => e.Contains("Functions have unknown return types:\ndxBox.find(key)"));

            var widget = new WidgetMember(null) { InternalName = "dxBox" };
            var container = new HierarchicalMember { InternalName = "label", Types = new[] { DataTypes.String } };
            widget.AddNested(container);
            container.AddNested(new HierarchicalMember { InternalName = "visible" });
            var log = new LogCapture();
            // The container has a nested member but a string type, so the rule logs an error.
            ContainersHaveObjectTypeRule.Validate(container);
            Assert.Contains(log.Errors, e => e.Contains("Container member 'dxBox.label' should have either object"));
            container.Types = new DataType[] { new DataTypes.Array(DataTypes.Object) };
            ContainersHaveObjectTypeRule.Validate(container);
            // An array of objects satisfies the rule, so the error count stays at one.
            Assert.Single(log.Errors);
        }

        [Fact]
        public void ACycleBelowAMemberIsReportedWhereItCloses() {
            HierarchicalMember Member(string name) => new HierarchicalMember { InternalName = name, Types = new[] { DataTypes.Object } };
            var (options, label, font) = (Member("dxBoxOptions"), Member("label"), Member("font"));
            options.AddNested(label);
            label.AddNested(font);
            // Borrowing label into font makes the chain label, font, label again, so nesting
            // loops.
            font.BorrowNested(label);
            using var tree = new TempTree(("js/a.js", ""));
            var log = new LogCapture();
            // The empty JS file only gives the SourceProvider a folder to read from.
            new DevExtreme.Declarations.IntegrityValidator.Validator().Validate(new[] { options, label, font }, new DevExtreme.Infrastructure.Diagnostics.SourceProvider(tree["js"]));
            // The cycle is reported once at each member on it. The second line of each message
            // holds that member's full name.
            Assert.Equal(new[] { "dxBoxOptions.label", "dxBoxOptions.label.font" }, log.Errors.Where(e => e.Contains("Cyclic nesting detected")).Select(e => e.Split('\n')[1].Trim()));
        }
    }
}
