/*
 * Tests the strong metadata generator: first one run of its program over the sample widget and
 * enums.json, then TypeImporter, EnumsRegistry and the SmdCommon normalization helpers on
 * hand-built members. TypeImporter gets its enums from an EnumsRegistry whose rules bind option
 * doc ids to enum names. The Registry helper adds the rule and calls BuildInvertedOptionPaths
 * before the registry is handed on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExtreme.Declarations;
using DevExtreme.SmdCommon;
using DevExtreme.SmdCommon.Normalization;
using DevExtreme.StrongMetaDataGenerator;
using DevExtreme.StrongMetaDataGenerator.Enums;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DocTools.Tests {
    public class StrongMetaDataGeneratorTests {
        /// <summary>
        /// Enum BoxMode has items a and b, belongs to option dxBox.mode and marks a as replaced by
        /// b. ItemsRenamings keys are patterns, so Box.* matches BoxMode and its item b is renamed
        /// to bee.
        /// </summary>
        const string EnumsJson = @"{
  ""Enums"": { ""BoxMode"": { ""Items"": [ ""a"", ""b"" ], ""Options"": [ ""dxBox.mode"" ], ""DeprecatedItems"": { ""a"": ""b"" } } },
  ""ItemsRenamings"": { ""Box.*"": { ""^b$"": ""bee"" } }
}";

        [Fact]
        public void MainCoreWritesWidgetsExtraObjectsAndEnums() {
            using var tree = new TempTree(("js/box.js", DiscovererTests.WidgetJs), ("enums.json", EnumsJson));
            new LogCapture();
            DiscovererTests.DiscoverIntoArtifacts(tree);
            IntegrationDataGeneratorTests.RunMainCore(typeof(Typing).Assembly.GetType("DevExtreme.StrongMetaDataGenerator.Program"),
                new[] { "--artifacts=" + tree["art"], "--enum-json-path=" + tree["enums.json"], "--output-path=" + tree["smd.json"] });

            var output = JObject.Parse(tree.Read("smd.json"));
            var options = output["Widgets"]["dxBox"]["Options"];
            Assert.Equal("string", options["text"]["Types"][0]["Name"]);
            // A boolean option is written as bool, and mode takes the enum BoxMode named in
            // enums.json as its type.
            Assert.Equal("bool", options["label"]["Options"]["visible"]["Types"][0]["Name"]);
            Assert.Equal("BoxMode", options["mode"]["Types"][0]["Name"]);
            Assert.True((bool)options["mode"]["Types"][0]["IsEnum"]);
            Assert.Equal("BoxItem", options["items"]["Types"][0]["Name"]);
            Assert.True((bool)options["items"]["Types"][0]["IsCollection"]);
            Assert.True((bool)options["onOpened"]["IsEvent"]);
            Assert.Equal("BoxItem.title", output["ExtraObjects"]["BoxItem"]["Options"]["title"]["DocID"]);
            var boxMode = output["Enums"]["BoxMode"];
            Assert.Equal("bee", boxMode["Renamings"]["b"]);
            // The renaming is stored beside the items: b keeps its own name in Items, which stay
            // in the order a, b.
            Assert.Equal(new[] { "a", "b" }, boxMode["Items"].Select(i => (string)i["Name"]));
        }

        /// <summary>
        /// One rule: enum Mode with items a, b and c for option dxBox.mode, with c replaced by a.
        /// Optional renamings go to the Renamer, and BuildInvertedOptionPaths is called after the
        /// rule is added.
        /// </summary>
        static EnumsRegistry Registry(Dictionary<string, Dictionary<string, string>> renamings = null) {
            var enums = new EnumsRegistry(new Renamer(renamings ?? new Dictionary<string, Dictionary<string, string>>()));
            enums.AddRule("Mode", new EnumsRegistry.Rule { Items = new[] { "a", "b", "c" }, Options = new[] { "dxBox.mode" }, DeprecatedItems = new Dictionary<string, string> { ["c"] = "a" } });
            enums.BuildInvertedOptionPaths();
            return enums;
        }

        [Fact]
        public void TypeImporterAppliesEnumRulesAndTypeRules() {
            var importer = new TypeImporter(Registry());
            // With the items a, b and c, which match the rule, dxBox.mode resolves to the single
            // type Mode.
            var mode = importer.Build("mode", "dxBox.mode", new[] { DataTypes.String }, new StrongEnumItemInfo[] { "a", "b", new StrongEnumItemInfo("c", true) }, false);
            Assert.Equal("Mode", Assert.Single(mode.Types).Name);

            // Without c the build throws a Redundant items error for Mode. An option that no rule
            // names, here dxBox.kind, also throws, and the message suggests Mode because the items
            // are the same.
            var missing = Assert.Throws<Exception>(() => importer.Build("mode", "dxBox.mode", new[] { DataTypes.String }, new StrongEnumItemInfo[] { "a", "b" }, false));
            Assert.Contains("Redundant items in enum \"Mode\"", missing.Message);
            var unknown = Assert.Throws<Exception>(() => importer.Build("kind", "dxBox.kind", new[] { DataTypes.String }, new StrongEnumItemInfo[] { "a", "b", new StrongEnumItemInfo("c", true) }, false));
            Assert.Contains("Unknown enum: \"dxBox.kind\". Suggested enums: Mode", unknown.Message);

            var onShown = importer.Build("onShown", "dxBox.onShown", new DataType[] { new DataTypes.EventType() }, null, false);
            Assert.True(onShown.IsEvent && onShown.IsFunc);
            Assert.Null(onShown.PrimitiveTypes);
            // String, HTMLElement and Null give the primitive types jquery and null, with no
            // separate string. A Number named pageIndex gives int32, a CssObject gives any, and an
            // unknown type throws.
            var element = importer.Build("container", "dxBox.container", new DataType[] { DataTypes.String, DataTypes.HTMLElement, DataTypes.Null }, null, false);
            Assert.Equal(new[] { "jquery", "null" }, element.PrimitiveTypes);
            Assert.Equal("int32", Assert.Single(importer.Build("pageIndex", "dxBox.pageIndex", new[] { DataTypes.Number }, null, false).Types).Name);
            Assert.Equal("any", Assert.Single(importer.Build("style", "dxBox.style", new[] { new DataType("CssObject", DataTypeName.CssObject) }, null, false).Types).Name);
            Assert.Throws<Exception>(() => importer.Build("x", "dxBox.x", new DataType[] { new DataTypes.Unknown("Mystery") }, null, false));
        }

        [Fact]
        public void EnumsRegistryMergesDeclaredItemsAndRenames() {
            var enums = Registry(new Dictionary<string, Dictionary<string, string>> { ["M.*"] = new Dictionary<string, string> { ["^c$"] = "sea" } });
            enums.AddDeclaredEnum("Mode", new StrongEnumInfo { Items = new StrongEnumItemInfo[] { "b", "a", "c" } });
            enums.AddDeclaredEnum("Other", new StrongEnumInfo { Items = new StrongEnumItemInfo[] { "x" } });
            var known = enums.GetKnownEnums();
            Assert.Equal(new[] { "Mode", "Other" }, known.Keys);
            // Item c takes InsteadUse a from the rule's DeprecatedItems, and the M.* / ^c$
            // renaming gives sea. No renaming applies to Other, so its Renamings stay null.
            Assert.Equal("a", known["Mode"].Items.Single(i => i.Name == "c").InsteadUse);
            Assert.Equal("sea", known["Mode"].Renamings["c"]);
            Assert.Null(known["Other"].Renamings);

            var mismatch = Registry();
            mismatch.AddDeclaredEnum("Mode", new StrongEnumInfo { Items = new StrongEnumItemInfo[] { "a" } });
            // A declared Mode with only item a disagrees with the rule, and the error surfaces
            // from GetKnownEnums, not from AddDeclaredEnum.
            Assert.Throws<Exception>(() => mismatch.GetKnownEnums());

            var loose = Registry();
            loose.AddRule("Loose", new EnumsRegistry.Rule { Options = new[] { "dxBox.loose" } });
            // A rule with options but no items gives an enum whose Items are null.
            Assert.Null(loose.GetKnownEnums()["Loose"].Items);
        }

        [Fact]
        public void SmdCommonNormalizesItemsFormatsAndValidationRules() {
            HierarchicalMember Member(string name, params DataType[] types) => new HierarchicalMember { InternalName = name, Name = name, Types = types };
            var baseItem = Member("CollectionWidgetItem");
            var boxItem = Member("dxBoxItem");
            boxItem.AddBase(baseItem);
            boxItem.AddNested(Member("title", DataTypes.String));
            var options = Member("dxBoxOptions");
            var items = Member("items", new DataTypes.Array(new DataTypes.MemberRef(boxItem)));
            options.AddNested(items);
            var format = Member("format", DataTypes.String);
            format.AcceptableValues = new[] { new AcceptableValue("currency") };
            var valueFormat = Member("valueFormat", new DataType("format", DataTypeName.Unknown));
            options.AddNested(valueFormat);
            var rule = Member("RequiredRule");
            rule.AddNested(Member("type", DataTypes.String));
            // The collection holds the item type dxBoxItem, which derives from
            // CollectionWidgetItem; dxBoxOptions, whose items is an array of dxBoxItem; a format
            // member with acceptable value currency; valueFormat, typed by the unknown name
            // format; and a RequiredRule with a type field.
            var collection = new HierarchicalMemberCollection(new[] { baseItem, boxItem, options, format, rule });

            // Denormalizing removes dxBoxItem from the root members and copies its members onto
            // the items option. items ends up with only title, because the base
            // CollectionWidgetItem has no members.
            TemplateItemsPropagator.DenormalizeCollectionItems(collection);
            Assert.DoesNotContain(boxItem, collection.RootMembers);
            Assert.Equal("title", Assert.Single(items.NestedMembers).Name);

            // The unknown format type becomes a String plus a reference to the format member, and
            // the acceptable value currency is copied onto valueFormat.
            PreprocessHelper.NormalizeFormat(collection.AllMembers);
            Assert.Equal(DataTypeName.String, valueFormat.Types[0].Type);
            Assert.Same(format, Assert.IsType<DataTypes.MemberRef>(valueFormat.Types[1]).Member);
            Assert.Equal("currency", Assert.Single(valueFormat.AcceptableValues).Value);

            // Constructed only for its side effect: the type field of RequiredRule gains the
            // acceptable value required.
            new ExtraObjectsProvider(collection, new string[0]);
            Assert.Contains(rule.NestedMembers.Single().AcceptableValues, v => v.Value == "required");
        }
    }
}
