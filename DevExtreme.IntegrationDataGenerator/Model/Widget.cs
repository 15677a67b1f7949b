/*
 * Data for one widget: its name and export path, type parameters of its options, templates, simple
 * and complex options, nested component references, re-exported names and flags for editor,
 * extension and transcluded content.
 */
using System.Diagnostics;

namespace DevExtreme.IntegrationDataGenerator.Model {

    [DebuggerDisplay("{Name}")]
    public class Widget {

        public string Name { get; set; }
        public string ExportPath { get; set; }
        public string[] OptionsTypeParams { get; set; }
        public string[] Templates { get; set; }
        public Prop[] Options { get; set; }
        public ComplexProp[] ComplexOptions { get; set; }
        public ComponentRef[] Nesteds { get; set; }
        public bool IsEditor { get; set; }
        public bool IsExtension { get; set; }
        public bool HasTranscludedContent { get; set; }
        public string[] Reexports { get; set; }
    }
}
