/*
 * Turns the declaration member tree into one indented camelCase JSON document holding the meta
 * block, every widget and the remaining custom types. Widgets come from WidgetBuilder; custom
 * types are built here from the collection's CustomTypes once enums, widget members and element
 * types are filtered out. FormatTemplates is shared with WidgetBuilder so widgets and custom types
 * pick templates by the same rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using DevExtreme.Infrastructure;
using DevExtreme.Declarations;
using DevExtreme.Declarations.Helpers;
using DevExtreme.Declarations.MetaDataModel;
using DevExtreme.IntegrationDataGenerator.Infrastructure;
using DevExtreme.IntegrationDataGenerator.Model;
using DevExtreme.IntegrationDataGenerator.Export;
using DevExtreme.IntegrationDataGenerator.Patches;

namespace DevExtreme.IntegrationDataGenerator {
    public class Generator {
        public string Generate(HierarchicalMemberCollection memberCollection, Meta meta, Func<string, TypeMeta> typeGetter) {
            var widgetBuilder = new WidgetBuilder(typeGetter);
            var widgetMembers = memberCollection.WrappableMembers.OfType<WidgetMember>().ToArray();
            var widgets = widgetMembers.Select(widgetBuilder.Build).ToArray();
            // Compared by object identity, so a custom type is skipped only when it is the very
            // instance already emitted as a widget.
            var widgetCustomTypes = widgetMembers.ToHashSet<HierarchicalMember>(new ReferenceComparer<HierarchicalMember>());
            var customTypes = memberCollection.CustomTypes.Where(m => !(m is EnumMember))
                .Where(m => !widgetCustomTypes.Contains(m))
                .Where(m => !ElementPatch.IsElement(m))
                .Select(BuildCustomType)
                .OrderBy(t => t.Name, System.StringComparer.OrdinalIgnoreCase)
                .ToArray();
            var model = new Model.Model {
                Meta = meta,
                Widgets = widgets,
                CustomTypes = customTypes,
            };
            // Null and default values are left out, so a false IsEditor or a null Reexports does
            // not appear in the output at all.
            var result = JsonConvert.SerializeObject(model, new JsonSerializerSettings {
                Formatting = Formatting.Indented,
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                NullValueHandling = NullValueHandling.Ignore,
                DefaultValueHandling = DefaultValueHandling.Ignore,
            });
            // Logged after serialization, when every widget has gone through the shared builder
            // and its totals are complete.
            widgetBuilder.LogTotals();
            return result;
        }

        private static CustomType BuildCustomType(HierarchicalMember member) {
            // Hidden and deprecated props are dropped before they are used for both props and
            // templates.
            var allProps = member.GetAllProps(true).Where(o => !o.IsHidden && !o.IsDeprecated);

            return new CustomType {
                Name = member.GetFullName("."),
                Props = PropsExporter.FormatProps(allProps, true),
                Types = TypeExporter.GetTypes(member).ToSerializableArray(d => d.Type),
                Templates = FormatTemplates(allProps).ToSerializableArray(t => t)
            };
        }

        public static IEnumerable<string> FormatTemplates(IEnumerable<HierarchicalMember> props) {
            // Types may be null; the "== true" comparison then turns the null from "?." into
            // false, so such props are simply not templates.
            return props.Where(p => p.Types?.Any(t => t.TypeName == "template") == true)
                .Select(p => p.InternalName);
        }
    }
}
