/*
 * Holds the data for one documented API member: names, namespaces, types, defaults, flags and
 * documentation text. DocumentationAttributes carries further documentation settings. IsHidden and
 * IsOverride are stored as nullable values, so "never set" stays distinct from false while the
 * bool properties still read false in that case.
 */
using DevExtreme.Infrastructure;
using System.Collections.Generic;
using System.Diagnostics;

namespace DevExtreme.Declarations {
    /// <summary>
    /// The debugger shows each member by its InternalName.
    /// </summary>
    [DebuggerDisplay("{InternalName}")]
    public class Member {
        /// <summary>
        /// A null value means the property was never assigned. These are set only through IsHidden
        /// and IsOverride.
        /// </summary>
        public bool? IsHiddenVal { get; private set; }
        public bool? IsOverrideVal { get; private set; }

        public ICollection<FileLocation> SourceLocations { get; set; }
        public Flags Flags { get; set; }
        public PartedString DocID { get; set; }
        public string DeclaredNamespace { get; set; }
        public string JsNamespace { get; set; }
        public string FileNamespace { get; set; }
        public string[] FiredEvents { get; set; }
        public string Name { get; set; }
        public string InternalName { get; set; }
        public MemberType MemberType { get; set; }
        public virtual DataType[] Types { get; set; }
        public DefaultValue Default { get; set; }

        public Dictionary<string, DefaultValue> ConditionalDefaults { get; set; }
        public AcceptableValue[] AcceptableValues { get; set; }
        public string Description { get; set; }
        // Handling of deprecation information
        public string DeprecationNote { get; set; }
        public string ParentID { get; set; }
        public bool IsDeprecated { get; set; }
        public bool IsHidden {
            get => IsHiddenVal == true;
            set => IsHiddenVal = value;
        }
        public bool IsOverride {
            get => IsOverrideVal == true;
            set => IsOverrideVal = value;
        }
        public bool IsReadOnly { get; set; }
        public bool IsStatic { get; set; }
        /// <summary>
        /// Unlike the two values above, it has no bool wrapper, so readers must handle null
        /// themselves.
        /// </summary>
        public bool? IsOptionalVal { get; set; }
        public TsType? TsType { get; set; }
        public DocumentationAttributes DocAttributes { get; set; }
        public DataType[] ReturnTypes { get; set; }

        public string ModuleName { get; set; }
        public string DefaultExport { get; set; }
    }

    public class DocumentationAttributes {
        public bool NotUsedInTheme { get; set; }
        public bool InheritAll { get; set; }
        public string PropertyOf { get; set; }
        public string HideDefaults { get; set; }
        public string ReplacementID { get; set; }
        public ReplacementKind ReplacementKind { get; set; }
    }
}
