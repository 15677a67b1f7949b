/*
 * Converts one WidgetMember into the Widget model: its plain props, complex options with their
 * nested components, template names, option type parameters, flags and reexports. One
 * ComplexPropExporter, configured from Config, is shared across every Build call, so the
 * statistics it collects cover all widgets and are printed by LogTotals once generation is done.
 */
using System;
using System.Linq;
using DevExtreme.Declarations;
using DevExtreme.Declarations.Helpers;
using DevExtreme.Declarations.MetaDataModel;
using DevExtreme.Infrastructure;
using DevExtreme.Infrastructure.Helpers;
using DevExtreme.IntegrationDataGenerator.Export;
using DevExtreme.IntegrationDataGenerator.Infrastructure;
using DevExtreme.IntegrationDataGenerator.Model;

namespace DevExtreme.IntegrationDataGenerator {
    public class WidgetBuilder {
        private readonly Func<string, TypeMeta> _typeGetter;
        private readonly ComplexPropExporter _complexPropExporter = new ComplexPropExporter(Config.ComplexOptionsAliases, Config.ComplexOptionsForcedNames);

        public WidgetBuilder(Func<string, TypeMeta> typeGetter) {
            this._typeGetter = typeGetter;
        }

        public Widget Build(WidgetMember widgetMember) {
            var items = PropsExporter.GetProps(widgetMember).ToArray();
            // The uppercased name is also the key into Config's per-widget ignore table, e.g.
            // "DxDataGrid".
            var widgetName = widgetMember.InternalName.UppercaseFirst();
            var props = PropsExporter.FormatProps(items, false);
            var (complexOptions, nesteds) = _complexPropExporter.FindComplexProps(items, widgetName);
            var templates = Generator.FormatTemplates(items).ToSerializableArray(t => t);

            // Remains null when the widget has no options type ID or the lookup yields no type
            // parameters, so the field is omitted from the JSON.
            string[] optionsTypeParams = null;
            if(!string.IsNullOrEmpty(widgetMember.OptionsTypeID)) {
                optionsTypeParams = _typeGetter(widgetMember.OptionsTypeID)
                    .GetTypeParamsForIntegration()
                    ?.ToArray();
            }

            // A reexport whose name matches a complex option case-insensitively is dropped,
            // keeping a module name from clashing with a generated nested component.
            var reexports = (widgetMember.Reexports ?? new string[0])
                .Where(reexport => !complexOptions.Any(prop => prop.Name.EqualsIgnoreCase(reexport)))
                .ToArray();

            return new Widget {
                Name = widgetName,
                ExportPath = widgetMember.ModuleName,
                OptionsTypeParams = optionsTypeParams,
                Options = props,
                ComplexOptions = complexOptions.ToSerializableArray(p => p.Name),
                Templates = templates,
                IsEditor = widgetMember.Flags.HasFlag(Flags.IsEditor),
                IsExtension = widgetMember.Flags.HasFlag(Flags.IsExtensionComponent),
                Nesteds = nesteds.ToSerializableArray(n => n.ComponentName),
                HasTranscludedContent = widgetMember.Flags.HasFlag(Flags.HasTranscludedContent),
                Reexports = reexports.Length == 0 ? null : reexports
            };
        }

        public void LogTotals() {
            _complexPropExporter.logEx.LogTotals();
        }
    }
}
