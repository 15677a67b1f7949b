/*
 * Tree nodes for exported options: Container carries nested Options keyed by name, and OptionInfo
 * adds the type and kind flags that WidgetExporter fills for each option.
 */
using System.Collections.Generic;

namespace DevExtreme.StrongMetaDataGenerator.Model {
    class Container {
        public string DocID;
        public string ReplacementID;
        public bool IsTranscludedContent;
        public bool IsExtensionComponent;
        public bool IsEditor;
        public bool IsCollection;
        public Dictionary<string, OptionInfo> Options;
    }

    class OptionInfo : Container {
        public IReadOnlyCollection<TypeInfo> Types;
        public bool IsDeprecated;
        public bool IsFunc;
        public bool IsEvent;
        public bool IsTemplate;
        public bool IsDataSource;
        public bool IsReadonly;
        public bool IsFilterExpr;
        public string SingularName;
    }
}
