/*
 * Tests the discoverer, which reads JSDoc-style comments in a JS tree and builds members, types,
 * defaults and deprecations from them. Most tests write a sample into a temporary tree, run
 * Program.Process and read the written Declarations.json back through Serializer. The others call
 * the raw comment reader, the attribute parsers, TypeReader and EventNormalizer directly on small
 * inputs. WidgetJs and the two helpers are internal so the generator and validator tests reuse the
 * same sample and discovery step.
 */
using System.IO;
using System.Linq;
using DevExtreme.Declarations;
using DevExtreme.Declarations.Discoverer;
using DevExtreme.Declarations.Discoverer.Parsing;
using DevExtreme.Declarations.Discoverer.RawParsing;
using DevExtreme.Declarations.Serialization;
using DevExtreme.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace DocTools.Tests {
    public class DiscovererTests {
        internal const string WidgetJs = @"
/**
* @name dxBox
* @module ui/box
* @export default
* @wrappable
* @isEditor
*/
var Box = function() {};
/**
* @name dxBoxOptions
*/
var options = {
    /**
    * @name dxBoxOptions.text
    * @type string
    * @default ''
    */
    text: '',
    /**
    * @name dxBoxOptions.mode
    * @type Enums.BoxMode
    * @default 'a'
    */
    mode: 'a',
    /**
    * @name dxBoxOptions.label
    * @type object
    */
    label: {
        /**
        * @name dxBoxOptions.label.visible
        * @type boolean
        * @default true
        */
        visible: true
    },
    /**
    * @name dxBoxOptions.items
    * @type Array<BoxItem>
    */
    items: null,
    /**
    * @name dxBoxOptions.onOpened
    * @type function(e)
    * @type_function_param1 e:object
    * @type_function_param1_field1 component:dxBox
    * @action
    */
    onOpened: null
};
/**
* @name dxBox.open
* @publicName open(index)
* @param1 index:number
* @return Promise<void>
*/
/**
* @name BoxItem
* @type object
*/
/**
* @name BoxItem.title
* @type string
*/
/**
* @name BoxMode
* @typedef {string} Enums.BoxMode
* @enum {'a'|'b'}
*/
";

        /// <summary>
        /// Runs 009 as its Main does and returns the Declarations.json it wrote.
        /// </summary>
        internal static string Discover(TempTree tree, string jsFolder = "js") {
            // Process gets a version, the JS folder, and output paths for the declarations, the TS
            // members meta and a uml file; the first test later reads uml.wsd.
            Program.Process("1.0", tree[jsFolder], tree["Declarations.json"], tree["ts-members-meta.json"], tree["uml.wsd"]);
            return tree.Read("Declarations.json");
        }

        /// <summary>
        /// Runs 009 on the tree's "js" folder into "art/Declarations.json", where the generators
        /// read it.
        /// </summary>
        internal static void DiscoverIntoArtifacts(TempTree tree) {
            // The art folder is made before Process writes into it; no uml path is passed here.
            Directory.CreateDirectory(tree["art"]);
            Program.Process("1.0", tree["js"], tree["art/Declarations.json"], tree["ts.json"]);
        }

        [Fact]
        public void ProcessWritesTheMembersOfAJsTree() {
            using var tree = new TempTree(("js/box.js", WidgetJs));
            new LogCapture();
            // AllMembers flattens the deserialized hierarchy, so members can be found by name.
            var declarations = Serializer.Deserialize(Discover(tree));
            var all = new HierarchicalMemberCollection(declarations.Members).AllMembers;

            var widget = Assert.IsType<WidgetMember>(all.Single(m => m.Name == "dxBox"));
            Assert.True(widget.IsWrappable);
            Assert.Equal(MemberType.Widget, widget.MemberType);
            Assert.Equal("ui/box", widget.ModuleName);
            var text = widget.OptionsMember.NestedMembers.Single(m => m.Name == "text");
            Assert.Equal(DataTypeName.String, Assert.Single(text.Types).Type);
            // The default keeps its JS quotes, so the empty string is read as the two characters
            // "''".
            Assert.Equal("''", Assert.IsType<DefaultValue.Scalar>(text.Default).Value);
            var label = widget.OptionsMember.NestedMembers.Single(m => m.Name == "label");
            Assert.Equal("visible", Assert.Single(label.NestedMembers).Name);
            var items = Assert.IsType<DataTypes.Array>(Assert.Single(widget.OptionsMember.NestedMembers.Single(m => m.Name == "items").Types));
            // "Array<BoxItem>" becomes an Array type whose item is a reference to the BoxItem
            // member object, not just its name.
            Assert.Equal("BoxItem", Assert.IsType<DataTypes.MemberRef>(Assert.Single(items.ItemTypes)).Member.Name);
            var mode = widget.OptionsMember.NestedMembers.Single(m => m.Name == "mode");
            // "Enums.BoxMode" resolves through BoxMode's @typedef to that enum member, whose items
            // come from the "'a'|'b'" union in @enum.
            var boxMode = Assert.IsType<EnumMember>(Assert.IsType<DataTypes.MemberRef>(Assert.Single(mode.Types)).Member);
            Assert.Equal(new[] { "a", "b" }, boxMode.EnumItems.Select(i => i.Value));
            // A method is named by its @publicName, "open(index)", not by the last part of its
            // @name.
            var open = widget.NestedMembers.Single(m => m.Name == "open(index)");
            Assert.Equal(MemberType.Method, open.MemberType);
            Assert.Equal(DataTypeName.Promise, Assert.Single(open.ReturnTypes).Type);
            Assert.True(widget.OptionsMember.NestedMembers.Single(m => m.Name == "onOpened").Flags.HasFlag(Flags.IsAction));
            Assert.Contains("object dxBox", tree.Read("uml.wsd"));
        }

        [Fact]
        public void AProtectedOptionsNameIsStillLinkedToItsWidget() {
            using var tree = new TempTree(("js/box.js", WidgetJs));
            new LogCapture();
            // No uml path is given here. ProtectedFromOverwriting is set on the loader before Load
            // runs, and the raw members pass through the options-owners converter first.
            using var services = Program.GetServiceCollection(tree["js"], tree["ts.json"], null).BuildServiceProvider();
            var loader = services.GetService<MembersLoader>();
            loader.ProtectedFromOverwriting = new[] { "dxBoxOptions" };
            var meta = services.GetService<IRawMetaProvider>().GetRawMetaData();
            var raw = meta.Members.Select(DevExtreme.Declarations.Discoverer.Patches.BuildOptionsOwnersConverter(meta.Members)).ToArray();
            var members = new HierarchicalMemberCollection(loader.Load(raw, meta.Types).RootMembers).AllMembers;
            // Even with "dxBoxOptions" protected, the widget still gets it as its OptionsMember.
            Assert.Equal("dxBoxOptions", members.OfType<WidgetMember>().Single().OptionsMember.InternalName);
        }

        [Fact]
        public void OneLineCommentsAreReadAndTheNextCommentKeepsItsSpan() {
            // A one-line comment is followed by a multi-line one. @name is stored under the
            // "docid" key.
            const string js = "/** @name dxBoxOptions */\nvar options = {};\n/**\n* @name dxBoxOptions.text\n*/\n";
            var found = new RawAttrsDiscoverer().Discover(js, "box.js").ToArray();
            Assert.Equal(new[] { "dxBoxOptions", "dxBoxOptions.text" }, found.Select(f => f.attrs["docid"]));
            // The second comment's span starts at its first content line, "* @name
            // dxBoxOptions.text", so reading the one-line comment does not shift later locations.
            Assert.Equal("* @name dxBoxOptions.text", js.Substring(found[1].fileLocation.Start, found[1].fileLocation.Length));

            var parser = new RawAttrsParser();
            // Parsing a comment that holds only @docid and serializing it gives an empty string,
            // so the docid attribute is not written back.
            Assert.Equal("", parser.Serialize(parser.Parse("* @docid dxBox\n"), 1));
        }

        [Fact]
        public void TypeReaderReadsUnionsAndGenerics() {
            // Only top-level "|" splits the union; the one inside Array<...> splits the item
            // types. "function", "Object" and "jQuery.Event" map to known type names, and an
            // unrecognised name becomes Unknown with its text kept.
            var types = new TypeReader("Array<string|number>|Promise<Object>|function|jQuery.Event|Mystery").ReadAllTypes(false);
            var array = Assert.IsType<DataTypes.Array>(types[0]);
            Assert.Equal(new[] { DataTypeName.String, DataTypeName.Number }, array.ItemTypes.Select(t => t.Type));
            Assert.Equal(DataTypeName.Object, Assert.Single(Assert.IsType<DataTypes.Promise>(types[1]).ItemTypes).Type);
            Assert.IsType<DataTypes.Function>(types[2]);
            Assert.Equal(DataTypeName.jQueryEvent, types[3].Type);
            Assert.Equal("Mystery", Assert.IsType<DataTypes.Unknown>(types[4]).TypeName);
        }

        [Fact]
        public void DefaultsWithConditionsAreReadPerCondition() {
            // The entry without "&for" is the plain default. "&for(ios|Android)" gives 'y' to each
            // listed key with its case kept. The later 'z' for "android" neither adds a third key
            // nor changes the 'y' under "Android".
            var (def, conditional) = new MemberAttrParser().ParseDefaultValues(new[] { "'x'", "'y' &for(ios|Android)", "'z' &for(android)" });
            Assert.Equal("'x'", Assert.IsType<DefaultValue.Scalar>(def).Value);
            Assert.Equal("'y'", Assert.IsType<DefaultValue.Scalar>(conditional["ios"]).Value);
            Assert.Equal("'y'", Assert.IsType<DefaultValue.Scalar>(conditional["Android"]).Value);
            Assert.Equal(2, conditional.Count);
        }

        [Fact]
        public void DeprecationIsReadWithAndWithoutReference() {
            // A braced id is a member reference, text without braces is free text, and empty
            // braces give a null id with kind None.
            Assert.Equal(("dxBoxOptions.text", ReplacementKind.Member), MembersFileParser.ParseReplacement("{dxBoxOptions.text}"));
            Assert.Equal(("Use text instead", ReplacementKind.Text), MembersFileParser.ParseReplacement("Use text instead"));
            Assert.Equal(((string)null, ReplacementKind.None), MembersFileParser.ParseReplacement("{}"));

            using var tree = new TempTree(("js/a.js", @"
/**
* @name dxBoxOptions
*/
/**
* @name dxBoxOptions.old
* @type string
* @deprecated Use the text option
*/
/**
* @name dxBoxOptions.older
* @type string
* @deprecated {dxBoxOptions.missing}
*/
"));
            // A reference to an unknown member is logged as an error, yet discovery still writes
            // the declarations. A plain-text deprecation is kept in ReplacementID.
            var log = new LogCapture();
            var options = Serializer.Deserialize(Discover(tree)).Members.Single(m => m.Name == "dxBoxOptions");
            var old = options.NestedMembers.Single(m => m.Name == "old");
            Assert.True(old.IsDeprecated);
            Assert.Equal("Use the text option", old.DocAttributes.ReplacementID);
            Assert.Contains(log.Errors, e => e.Contains("Replacement refers to an unknown member: dxBoxOptions.missing"));
        }

        [Fact]
        public void ACommentWithoutIdIsReportedAndSkipped() {
            // The second comment has a type but no @name.
            using var tree = new TempTree(("js/a.js", "/**\n* @name dxBoxOptions\n*/\n/**\n* @type string\n*/\n"));
            var log = new LogCapture();
            var declarations = Serializer.Deserialize(Discover(tree));
            Assert.Single(declarations.Members);
            // That comment is logged with "ID attr missing" and left out, so only dxBoxOptions is
            // written.
            Assert.Contains(log.Errors, l => l.Contains("Member building failed") && l.Contains("ID attr missing"));
        }

        [Fact]
        public void EventMembersGetOneClassEventType() {
            var normalizer = new DevExtreme.Declarations.Discoverer.Normalization.EventNormalizer();
            var fromFunction = new HierarchicalMember { DocID = new PartedString("dxBoxEvents.opened"), Types = new DataType[] { new DataTypes.Function(new[] { new DataTypes.Function.Parameter("e") }) } };
            var wrong = new HierarchicalMember { DocID = new PartedString("dxBoxEvents.closed"), Types = new[] { DataTypes.String } };
            var option = new HierarchicalMember { DocID = new PartedString("dxBoxOptions.onOpened"), Types = new DataType[] { new DataTypes.Function() } };
            new LogCapture();
            normalizer.UnifyEventsType(fromFunction);
            normalizer.UnifyEventsType(wrong);
            normalizer.UnifyEventsType(option);

            // The function type of an events member becomes one ClassEventType that keeps the
            // function's parameter "e".
            Assert.Equal("e", Assert.Single(Assert.IsType<DataTypes.ClassEventType>(Assert.Single(fromFunction.Types)).Params).Name);
            Assert.IsType<DataTypes.ClassEventType>(Assert.Single(wrong.Types));
            // A non-function type on an events member is replaced as well, and that member is
            // recorded in WrongEventTypes.
            Assert.Equal("dxBoxEvents.closed", Assert.Single(normalizer.WrongEventTypes).DocID);
            // The handler option under dxBoxOptions keeps its Function type.
            Assert.IsType<DataTypes.Function>(Assert.Single(option.Types));
        }
    }
}
