/*
 * Converts HierarchicalMember trees to and from a JSON-friendly form in which links to other
 * members (bases, replacement, widget options and member-bearing data types) are held as dotted
 * full names. Wrap copies a member's fields, turns nested members into nested surrogates, and
 * replaces data types and default values with the private surrogate classes below. On load,
 * Json.NET fills the properties, and then OnDeserializedMethod builds the bare member and
 * registers it under ID with the shared SurrogateManager. Unwrap must run after that: it resolves
 * the stored names through the manager and attaches the nested members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using System.Threading.Tasks;
using DevExtreme.Declarations.MetaDataModel;
using DevExtreme.Infrastructure;
using DevExtreme.Infrastructure.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace DevExtreme.Declarations.Serialization {
    internal class HierarchicalMemberSurrogate {
        /// <summary>
        /// Enum-specific state, which Wrap sets only when the source is an EnumMember; CreateMember
        /// needs it to construct the EnumMember when MemberType is Enum.
        /// </summary>
        public class EnumMemberSpecData {
            public DataType DataType { get; set; }
            public EnumMember.Item[] Items { get; set; }
        }

        /// <summary>
        /// Widget-specific state; OptionsMember holds the dotted full name of the options member,
        /// which Unwrap looks up through the manager.
        /// </summary>
        public class WidgetMemberSpecData {
            public string OptionsMember { get; set; }
            public string OptionsTypeID { get; set; }
        }

        /// <summary>
        /// Stands in for DataTypes.Array so that its item types can themselves be surrogates; the
        /// base gets an empty name and the Array kind.
        /// </summary>
        private class ArraySurrogate : DataType {
            public DataType[] ItemTypes { get; set; }
            public ArraySurrogate()
                : base(string.Empty, DataTypeName.Array)
            {
            }
        }

        private class PromiseSurrogate : DataType {
            public DataType[] ItemTypes { get; set; }
            public PromiseSurrogate()
                : base(string.Empty, DataTypeName.Promise)
            {
            }
        }

        /// <summary>
        /// Keeps only the referenced member's name, not the member object; UnwrapDataType turns it
        /// back into a DataTypes.MemberRef through the manager. ThisSurrogate and
        /// GenericArgumentSurrogate below follow the same pattern.
        /// </summary>
        private class MemberRefSurrogate : DataType {
            public string MemberFullName;
            public MemberRefSurrogate(string memberFullName)
                : base(string.Empty, DataTypeName.MemberRef)
            {
                this.MemberFullName = memberFullName;
            }
        }

        private class ThisSurrogate : DataType {
            public string MemberFullName;
            public ThisSurrogate(string memberFullName)
                : base(string.Empty, DataTypeName.This)
            {
                this.MemberFullName = memberFullName;
            }
        }

        private class GenericArgumentSurrogate : DataType {
            public string MemberFullName;
            public GenericArgumentSurrogate(string memberFullName)
                : base(string.Empty, DataTypeName.GenericArgument)
            {
                this.MemberFullName = memberFullName;
            }
        }

        /// <summary>
        /// Function type whose parameter and return types are wrapped recursively, so a parameter
        /// that itself refers to a member is also stored by name.
        /// </summary>
        private class FunctionSurrogate : DataType {
            public ParameterSurrogate[] Params { get; set; }
            public DataType[] ReturnTypes { get; set; }
            public FunctionSurrogate()
                : base(string.Empty, DataTypeName.Function)
            {
            }
        }

        /// <summary>
        /// Like FunctionSurrogate but with parameters only; it unwraps to DataTypes.EventType.
        /// </summary>
        private class EventTypeSurrogate : DataType {
            public ParameterSurrogate[] Params { get; set; }
            public EventTypeSurrogate()
                : base(string.Empty, DataTypeName.EventType)
            {
            }
        }

        /// <summary>
        /// Parameter entry used by both FunctionSurrogate and EventTypeSurrogate; Type holds that
        /// parameter's wrapped data types.
        /// </summary>
        private class ParameterSurrogate {
            public string Name { get; set; }
            public DataType[] Type { get; set; }
            public string Description { get; set; }
        }


        /// <summary>
        /// Abstract base for stored default values, so Default and ConditionalDefaults can hold
        /// either subclass; with TypeNameHandling.Auto, Json.NET writes the concrete subclass into
        /// $type and uses it on read.
        /// </summary>
        public abstract class DefaultValueSurrogate {
        }

        private class ScalarValueSurrogate : DefaultValueSurrogate {
            public string Value { get; set; }
        }

        /// <summary>
        /// Holds a member-valued default as a name-to-value map; WrapMemberValue fills it with keys
        /// sorted case-insensitively.
        /// </summary>
        private class MemberValueSurrogate : DefaultValueSurrogate {
            public IDictionary<string, string> Values { get; set; }
        }

        /// <summary>
        /// Resolves and registers members by name during loading; only the constructor that takes a
        /// SurrogateManager sets it.
        /// </summary>
        private SurrogateManager _manager;
        /// <summary>
        /// The member being rebuilt: OnDeserializedMethod creates it, and Unwrap completes and
        /// returns it. Because it is private, it is not written to JSON.
        /// </summary>
        private HierarchicalMember Member;

        /// <summary>
        /// Dotted full name of the member; on load it is the key passed to RegisterMember, and it
        /// has the same form other surrogates use to refer to this member.
        /// </summary>
        public string ID { get; set; }
        /// <summary>
        /// Dotted full names of base members, looked up in Unwrap rather than during
        /// deserialization.
        /// </summary>
        public string[] BaseMembers { get; set; }
        public List<HierarchicalMemberSurrogate> NestedMembers { get; set; }
        public string Replacement { get; set; }

        public Flags Flags { get; set; }
        public string DocID { get; set; }

        public string FileNamespace { get; set; }
        public string[] FiredEvents { get; set; }
        public string DeclaredNamespace { get; set; }

        public string Name { get; set; }
        public string InternalName { get; set; }

        public MemberType MemberType { get; set; }
        /// <summary>
        /// Member data types; Wrap replaces reference and composite kinds with surrogates, and
        /// UnwrapDataType restores them.
        /// </summary>
        public DataType[] Type { get; set; }

        public DefaultValueSurrogate Default { get; set; }
        public Dictionary<string, DefaultValueSurrogate> ConditionalDefaults { get; set; }

        public AcceptableValue[] AcceptableValues { get; set; }

        public string Description { get; set; }
        public string DeprecationNote { get; set; }
        public string ParentID { get; set; }
        public bool IsDeprecated { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsStatic { get; set; }
        /// <summary>
        /// Nullable so that an unset value is left out of the JSON, because the serializer ignores
        /// nulls.
        /// </summary>
        public bool? IsOptional { get; set; }

        public DocumentationAttributes DocAttributes { get; set; }


        public DataType[] ReturnType { get; set; }

        public string ModuleName { get; set; }
        public string DefaultExport { get; set; }
        public string ReplacementID { get; set; }
        /// <summary>
        /// Null means the source value was unset; OnDeserializedMethod then leaves the new member's
        /// IsHidden untouched. IsOverride works the same way.
        /// </summary>
        public bool? IsHidden { get; set; }
        public bool? IsOverride { get; set; }
        public TsType? TsType { get; set; }

        public EnumMemberSpecData EnumMemberData { get; set; }
        public WidgetMemberSpecData WidgetMemberData { get; set; }

        /// <summary>
        /// Loading constructor; Member stays null until OnDeserializedMethod runs, so Unwrap cannot
        /// be called before that.
        /// </summary>
        public HierarchicalMemberSurrogate(SurrogateManager manager) {
            this._manager = manager;
        }

        /// <summary>
        /// Inline object type: the field types are wrapped recursively, while BaseType is stored
        /// and restored as it is.
        /// </summary>
        private class InlneObjectSurrogate : DataType {

            public InlneObjectFieldSurrogate[] Fields { get; set; }
            public DataType BaseType { get; set; }
            public InlneObjectSurrogate()
                : base(string.Empty, DataTypeName.InlineObject)
            {
            }
        }
        private class InlneObjectFieldSurrogate {
            public string Name { get; set; }
            public DataType[] Types { get; set; }
            public string ReplacementStr { get; set; }
            public bool? IsReadonly { get; set; }
            public bool? IsOptional { get; set; }
        }

        /// <summary>
        /// Writing constructor: it wraps at once and leaves the manager unset. Wrap calls this
        /// constructor for each nested member, so a whole subtree is wrapped in one call.
        /// </summary>
        public HierarchicalMemberSurrogate(HierarchicalMember member)
        {
            this.Wrap( member);
        }

        /// <summary>
        /// Copies plain fields as they are and reduces each member reference to its full name
        /// joined with '.', the same form ID takes, so the names can be matched on load.
        /// </summary>
        public void Wrap(HierarchicalMember source) {
                this.ID = source.GetFullName(".");

                this.BaseMembers = source.BaseMembers.Select(m => m.GetFullName(".")).ToArray();
                this.NestedMembers = source.NestedMembers.Select(m => new HierarchicalMemberSurrogate(m)).ToList();
                this.Replacement = source.Replacement?.GetFullName(".");

                this.Flags = source.Flags;
                // DocID is stored as its string; OnDeserializedMethod splits it back into a
                // PartedString on '.'.
                this.DocID = source.DocID.Value;

                this.DeclaredNamespace = source.DeclaredNamespace;
                this.FileNamespace = source.FileNamespace;
                this.FiredEvents = source.FiredEvents;

                this.Name = source.Name;
                this.InternalName = source.InternalName;

                this.MemberType = source.MemberType;
            // A null type list stays null; the same holds for ReturnTypes below.
            this.Type = source.Types?.Select(WrapDataType).ToArray();

            this.Default = WrapMemberValue(source.Default);
            // Each conditional default is converted the same way as Default; a null dictionary
            // stays null.
            this.ConditionalDefaults = source.ConditionalDefaults?.ToDictionary(WrapMemberValue);

            this.AcceptableValues = source.AcceptableValues;
            this.Description = source.Description;
            this.DeprecationNote = source.DeprecationNote;
                this.ParentID = source.ParentID;
                this.IsDeprecated = source.IsDeprecated;
                this.IsReadOnly = source.IsReadOnly;
                this.IsStatic = source.IsStatic;
                this.IsOptional = source.IsOptionalVal;

                this.DocAttributes = source.DocAttributes;

            this.ReturnType = source.ReturnTypes?.Select(WrapDataType).ToArray();
            
            this.ModuleName = source.ModuleName;
                this.DefaultExport = source.DefaultExport;
                this.IsHidden = source.IsHiddenVal;
                this.IsOverride = source.IsOverrideVal;
                this.TsType = source.TsType;

                // Only enums and widgets carry extra data; for other members both spec fields stay
                // null and are left out of the JSON.
                if(source is EnumMember enumMember)
                {
                    this.EnumMemberData = new EnumMemberSpecData() {
                        DataType = enumMember.EnumDataType,
                        Items = enumMember.EnumItems
                    };

                }
                if (source is WidgetMember widgetMember)
                {
                    this.WidgetMemberData = new WidgetMemberSpecData() {
                        OptionsMember = widgetMember.OptionsMember.GetFullName("."),
                        OptionsTypeID = widgetMember.OptionsTypeID
                    };
                }
        }

        /// <summary>
        /// Completes the member created in OnDeserializedMethod. It is called only after the whole
        /// document has been read, so every surrogate's OnDeserializedMethod has already registered
        /// its member before any name here is looked up.
        /// </summary>
        public HierarchicalMember Unwrap()
        {
            
            foreach (var item in this.BaseMembers) {
                this.Member.AddBase(_manager.GetMember(item));
            }
            // Nested surrogates are unwrapped recursively, and their finished members are attached
            // to this one.
            foreach (var item in this.NestedMembers) {
                this.Member.AddNested(item.Unwrap());
            }
            if(this.Replacement != null) {
                this.Member.Replacement = _manager.GetMember(this.Replacement);
            }

            // Reference kinds inside these types are resolved by name, so they are restored here,
            // after registration, and not in OnDeserializedMethod.
            this.Member.Types = this.Type?.Select(UnwrapDataType).ToArray();
            this.Member.ReturnTypes = this.ReturnType?.Select(UnwrapDataType).ToArray();
            this.Member.Default = UnwrapMemberValue(this.Default);
            this.Member.ConditionalDefaults = this.ConditionalDefaults?.ToDictionary(UnwrapMemberValue);
            
            // CreateMember built the widget with a null options member; it is filled in here from
            // WidgetMemberData.
            if(this.Member is WidgetMember widget) {
                widget.OptionsMember = this._manager.GetMember(this.WidgetMemberData.OptionsMember);
                widget.OptionsTypeID = this.WidgetMemberData.OptionsTypeID;
            }
            return this.Member;
        }

        /// <summary>
        /// Reverses WrapDataType: each surrogate kind becomes its DataTypes counterpart, nested
        /// type arrays are unwrapped recursively, and member names are resolved through the
        /// manager.
        /// </summary>
        private DataType UnwrapDataType(DataType dataType)
        {
            if(dataType is ThisSurrogate thisTy) {
                return new DataTypes.This(this._manager.GetMember(thisTy.MemberFullName));
            } else if(dataType is MemberRefSurrogate memberRefTy) {
                return new DataTypes.MemberRef(this._manager.GetMember(memberRefTy.MemberFullName));
            } else if (dataType is GenericArgumentSurrogate genericArgumentTy) {
                return new DataTypes.GenericArgument(this._manager.GetMember(genericArgumentTy.MemberFullName));
            } else if (dataType is FunctionSurrogate fnTy) {
                // Example: a FunctionSurrogate with one parameter of type
                // [MemberRefSurrogate('x')] becomes a Function whose parameter type is a MemberRef
                // to the member registered as 'x'.
                return new DataTypes.Function(
                    fnTy.Params.Select(p => new DataTypes.Function.Parameter(p.Name, p.Type.Select(UnwrapDataType).ToArray(), p.Description)).ToArray(),
                    fnTy.ReturnTypes.Select(UnwrapDataType).ToArray()
                );
            } else if (dataType is EventTypeSurrogate eventTy) {
                return new DataTypes.EventType(
                    eventTy.Params.Select(
                        p => new DataTypes.Function.Parameter(p.Name, p.Type.Select(UnwrapDataType).ToArray(), p.Description)
                    ).ToArray()
                );
            } else if (dataType is ArraySurrogate arrTy) {
                return new DataTypes.Array(
                   arrTy.ItemTypes.Select(UnwrapDataType).ToArray()
                );
            } else if (dataType is PromiseSurrogate promTy) {
                return new DataTypes.Promise(
                    promTy.ItemTypes.Select(UnwrapDataType).ToArray()
                );
            } else if (dataType is InlneObjectSurrogate inlineObj) {
                // Field types are unwrapped; BaseType is passed on exactly as it was stored.
                return new DataTypes.InlineObject(

                    inlineObj.Fields.Select(f =>
                         new DataTypes.InlineObject.Field(
                             f.Name,
                             f.Types.Select(this.UnwrapDataType).ToArray(),
                             f.ReplacementStr,
                             f.IsReadonly,
                             f.IsOptional
                              )
                         ),
                    inlineObj.BaseType

                    );
            }

            // Anything that is not a surrogate goes through DataTypes.NormalizeType.
            return DataTypes.NormalizeType(dataType);
        }
        /// <summary>
        /// Static because it needs no manager: references are written as names only, and composite
        /// kinds are rebuilt as surrogates with their parts wrapped recursively.
        /// </summary>
        private static DataType WrapDataType(DataType dataType) {
            if (dataType is DataTypes.GenericArgument genericArgumentTy) {
                return new GenericArgumentSurrogate(genericArgumentTy.TypeName);
            } else if (dataType is DataTypes.This thisTy) {
                return new ThisSurrogate(thisTy.TypeName);
            } else if (dataType is DataTypes.MemberRef memberRefTy) {
                return new MemberRefSurrogate(memberRefTy.TypeName);
            } else if (dataType is DataTypes.Function fnType) {
                return new FunctionSurrogate {
                    Params = fnType.Params.Select(p => new ParameterSurrogate { Name = p.Name, Type = p.Types.Select(WrapDataType).ToArray(), Description = p.Description }).ToArray(),
                    ReturnTypes = fnType.ReturnTypes.Select(WrapDataType).ToArray()

                };
            } else if (dataType is DataTypes.EventType eventType) {
                return new EventTypeSurrogate {
                    Params = eventType.Params.Select(p => new ParameterSurrogate { Name = p.Name, Type = p.Types.Select(WrapDataType).ToArray(), Description = p.Description }).ToArray()
                };
            } else if (dataType is DataTypes.Array arrType) {
                return new ArraySurrogate {
                    ItemTypes = arrType.ItemTypes.Select(WrapDataType).ToArray()
                };
            } else if (dataType is DataTypes.Promise promType) {
                return new PromiseSurrogate {
                    ItemTypes = promType.ItemTypes.Select(WrapDataType).ToArray()
                };
            } else if (dataType is DataTypes.InlineObject inlineObject) {
                return new InlneObjectSurrogate {
                    BaseType = inlineObject.BaseType,
                    Fields = inlineObject.Fields.Select(f =>
                         new InlneObjectFieldSurrogate {
                             Name = f.Name,
                             Types = f.Types.Select(WrapDataType).ToArray(),
                             ReplacementStr = f.ReplacementStr,
                             IsReadonly = f.IsReadonly,
                             IsOptional = f.IsOptional
                         }
                              ).ToArray()
                };
            } 
            // Other data types are written as the same instance.
            return dataType;
        }

        /// <summary>
        /// Returns null for a missing default; each surrogate kind maps to the matching
        /// DefaultValue, and any other kind throws.
        /// </summary>
        private DefaultValue UnwrapMemberValue(DefaultValueSurrogate rawSurrogate) {
            if (rawSurrogate == null) {
                return null;
            }

            if (rawSurrogate is ScalarValueSurrogate scalarValue) {
                return new DefaultValue.Scalar(scalarValue.Value);
            }

            if (rawSurrogate is MemberValueSurrogate memberValue) {
                return new DefaultValue.MemberValue {
                    Values = memberValue.Values
                };
            }

            throw new ArgumentException(String.Concat("Unable to unwrap '", rawSurrogate.GetType().Name, "'"));
        }

        /// <summary>
        /// Mirror of UnwrapMemberValue; an unknown DefaultValue subclass raises ArgumentException
        /// instead of being dropped.
        /// </summary>
        private static DefaultValueSurrogate WrapMemberValue(DefaultValue value) {
            if (value == null) {
                return null;
            }

            if (value is DefaultValue.Scalar scalarValue) {
                return new ScalarValueSurrogate {
                    Value = scalarValue.Value
                };
            }

            if (value is DefaultValue.MemberValue memberValue) {
                // Keys are ordered case-insensitively before the dictionary is built; for example,
                // 'b', 'A', 'c' are inserted as 'A', 'b', 'c'.
                return new MemberValueSurrogate {
                    Values = memberValue.Values.OrderBy(e => e.Key, StringComparer.OrdinalIgnoreCase).ToDictionary()
                };
            }

            throw new ArgumentException(String.Concat("Unable to wrap '", value.GetType().Name, "'"));
        }

        /// <summary>
        /// Json.NET calls this after filling the surrogate's properties, so every field read here
        /// is already set; nested surrogates finish deserializing, and so register, before their
        /// parent does.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
        {
            // Only plain fields are copied here; references held by name wait for Unwrap.
            this.Member = this.CreateMember();

            this.Member.Flags = this.Flags;
            // Example: a DocID of 'a.b.c' becomes a PartedString split at each '.'.
            this.Member.DocID = new PartedString(this.DocID, '.');

            this.Member.FileNamespace = this.FileNamespace;
            this.Member.FiredEvents = this.FiredEvents;
            this.Member.DeclaredNamespace = this.DeclaredNamespace;

            this.Member.Name = this.Name;
            this.Member.InternalName = this.InternalName;

            this.Member.AcceptableValues = AcceptableValues;
            this.Member.Description = Description;
            this.Member.DeprecationNote = this.DeprecationNote;
            this.Member.ParentID = ParentID;
            this.Member.IsDeprecated = this.IsDeprecated;
            this.Member.IsReadOnly = this.IsReadOnly;
            this.Member.IsStatic = this.IsStatic;
            this.Member.IsOptionalVal = this.IsOptional;

            this.Member.DocAttributes = this.DocAttributes;
            this.Member.ModuleName = this.ModuleName;
            this.Member.DefaultExport = this.DefaultExport;
            this.Member.TsType = this.TsType;
            if(this.IsHidden != null) {
                this.Member.IsHidden = this.IsHidden.Value;
            }
            if(this.IsOverride != null) {
                this.Member.IsOverride = this.IsOverride.Value;
            }
            // Registers the new member under its dotted full name, the form in which other
            // surrogates store references to it.
            this._manager.RegisterMember(this.Member, this.ID);
        }

        /// <summary>
        /// Picks the concrete member class from MemberType; an Enum is built from EnumMemberData
        /// with its data type normalized.
        /// </summary>
        private HierarchicalMember CreateMember()
        {
            switch (this.MemberType)
            {
                case MemberType.Widget:
                    return new WidgetMember(null);
                case MemberType.Enum:
                    return new EnumMember(DataTypes.NormalizeType(this.EnumMemberData.DataType), this.EnumMemberData.Items);
            }
            // Any other kind gets a plain HierarchicalMember tagged with the stored MemberType.
            return new HierarchicalMember() { MemberType = this.MemberType };

        }
    }
}
