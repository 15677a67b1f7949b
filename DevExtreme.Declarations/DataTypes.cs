/*
 * Models the vocabulary of declared types: string name constants, a registry of shared instances
 * for simple types keyed by DataTypeName, and subclasses for composite types such as arrays,
 * promises, functions, events, inline objects and member references. NormalizeType swaps a simple
 * type for its registry instance, so values of the same kind share one object. Composite types
 * nest other DataType values. GetAllTypes walks that tree depth-first, and GetAllMemberRefs and
 * FindAllMemberRefs search it for references to members. The registry has to be built before the
 * public static fields read from it, and the order of the declarations makes that happen.
 */
using System.Collections.Generic;
using System.Linq;
using DevExtreme.Infrastructure;

namespace DevExtreme.Declarations {
    public static class DataTypes {
        #region consts

        /*
         * Be sure that you updated all the places where these constants are being used.
         * You can try to find them using IntelliSense.
         */
        public const string
            NULL = "null",
            UNDEFINED = "undefined",
            VOID = "void",
            ARRAY = "Array",
            BOOL = "Boolean",
            DATE = "Date",
            NUMBER = "Number",
            OBJECT = "Object",
            STRING = "String",
            FUNCTION = "function",
            THIS = "this",
            EVENT_TYPE = "eventType",
            CLASS_EVENT_TYPE = "classEventType",
            PROMISE = "Promise",
            FILE = "File",
            ELEMENT = "Element",
            HTMLELEMENT = "HTMLElement",
            SVGELEMENT = "SVGElement",
            SVGGELEMENT = "SVGGElement",
            HTMLCANVASELEMENT = "HTMLCanvasElement",
            WINDOW = "Window",
            REGEXP = "RegExp",
            ERROR = "Error",
            BLOB = "Blob",
            JQUERY = "jQuery",
            JQUERY_EVENT = "jQuery.Event",
            GETTER = "getter",
            SELECT_EXPR = "Select expression",
            FILTER_EXPR = "Filter expression",
            SORT_EXPR = "Sort expression",
            GROUP_EXPR = "Group expression",
            XML_HTTP_REQUEST = "XMLHttpRequest",
            TRUE = "true",
            FALSE = "false",
            ANY = "any";
        #endregion

        /// <summary>
        /// Looks up by Type alone, so the incoming TypeName is dropped: a new DataType("x",
        /// DataTypeName.Number) comes back as the shared Number instance. Kinds that are not in the
        /// registry, such as Array, Function or MemberRef, come back unchanged.
        /// </summary>
        public static DataType NormalizeType(DataType dataType) {
            if (!_dataTypes.ContainsKey(dataType.Type))
                return dataType;
            return DataTypes._dataTypes[dataType.Type];
        }

        /// <summary>
        /// Array type with its element types. The one-type constructor wraps its argument in a
        /// one-element array, while the array constructor stores the array it is given.
        /// </summary>
        public class Array : DataType {

            public Array(DataType itemType) : base(DataTypes.ARRAY, DataTypeName.Array) {
                this.ItemTypes = new DataType[] { itemType };
            }

            public Array(DataType[] itemTypes) : base(DataTypes.ARRAY, DataTypeName.Array) {
                this.ItemTypes = itemTypes;
            }

            public readonly DataType[] ItemTypes;
        }

        /// <summary>
        /// A Function whose TypeName and Type stay those of a function, but whose Stringify prints
        /// only EVENT_TYPE, with no parameter list. Since it is a Function, GetAllTypes walks its
        /// parameters and return types.
        /// </summary>
        public class ClassEventType : Function {
            public ClassEventType(
                IEnumerable<Function.Parameter> @params = null,
                IEnumerable<DataType> returnTypes = null) : base(@params, returnTypes) {
            }

            public override string Stringify() {
                return DataTypes.EVENT_TYPE;
            }
        }

        /// <summary>
        /// Carries parameters as Function does but is not a Function, so GetAllTypes does not
        /// descend into its parameters. Its Stringify is inherited and prints EVENT_TYPE.
        /// </summary>
        public class EventType : DataType, IParametrisedType {
            public EventType(
                IEnumerable<Function.Parameter> parameters = null) : base(EVENT_TYPE, DataTypeName.EventType) {
                _params = new List<Function.Parameter>();
                // Params is a read-only view over _params, so the AddRange below shows through it.
                Params = _params.AsReadOnly();
                if (parameters != null)
                    _params.AddRange(parameters);
            }

            public IReadOnlyList<Function.Parameter> Params { get; }

            readonly List<Function.Parameter> _params;
        }

        public class Function : DataType, IParametrisedType {
            /// <summary>
            /// Types may be null, and GetAllTypes treats that as a parameter with no types.
            /// </summary>
            public struct Parameter {
                public Parameter(string name, DataType[] types = null, string description = null) {
                    this.Name = name;
                    this.Types = types;
                    this.Description = description;
                }

                public readonly string Name, Description;
                public readonly DataType[] Types;
            }

            /// <summary>
            /// Null parameters or null return types give empty collections, and the return types
            /// are copied into a new array.
            /// </summary>
            public Function(
                IEnumerable<Function.Parameter> @params = null,
                IEnumerable<DataType> returnTypes = null) : base(DataTypes.FUNCTION, DataTypeName.Function) {
                _params = new List<Parameter>();
                Params = _params.AsReadOnly();
                if (@params != null)
                    _params.AddRange(@params);
                this.ReturnTypes = returnTypes?.ToArray() ?? new DataType[] { };
            }

            public IReadOnlyList<Function.Parameter> Params { get; }

            public readonly DataType[] ReturnTypes;

            /// <summary>
            /// Joins the parameter names only, without their types: parameters a and b give
            /// "function(a, b)", and no parameters give "function()".
            /// </summary>
            public override string Stringify() {
                return base.Stringify() + "(" + string.Join(", ", _params.Select(p => p.Name)) + ")";
            }

            readonly List<Parameter> _params;
        }

        public class GenericArgument : MemberRefBase {
            public GenericArgument(HierarchicalMember member = null) : base(member, DataTypeName.GenericArgument) {
            }
        }

        /// <summary>
        /// Object type described by a list of fields and a base type. Its TypeName is null and its
        /// Stringify prints OBJECT.
        /// </summary>
        public class InlineObject : DataType {
            public InlineObject(
                IEnumerable<Field> fields,
                DataType baseType) : base(null, DataTypeName.InlineObject) {
                // The fields are copied into a new list and Fields is a read-only view of that
                // list, so InsertField changes what Fields shows.
                _fields = fields.ToList();
                Fields = _fields.AsReadOnly();
                this.BaseType = baseType;
            }

            /// <summary>
            /// List.Insert accepts an index from 0 to Fields.Count, and any other index throws
            /// ArgumentOutOfRangeException.
            /// </summary>
            public void InsertField(Field field, int index) {
                _fields.Insert(index, field);
            }

            public override string Stringify() {
                return DataTypes.OBJECT;
            }

            public struct Field {
                public Field(
                    string name,
                    DataType[] types,
                    string replacementStr = null,
                    bool? isReadonly = null,
                    bool? isOptional = null) {
                    this.Name = name;
                    this.Types = types;
                    this.ReplacementStr = replacementStr;
                    // Only true is kept, and false and null both become null, so passing
                    // isOptional: false stores null.
                    this.IsReadonly = isReadonly == true ? isReadonly : null;
                    this.IsOptional = isOptional == true ? isOptional : null;
                }

                public readonly string ReplacementStr;
                public readonly bool? IsReadonly;
                public readonly bool? IsOptional;
                public readonly string Name;
                public readonly DataType[] Types;
            }

            readonly List<Field> _fields;
            public readonly IReadOnlyList<Field> Fields;
            public readonly DataType BaseType;
        }

        public class MemberRef : MemberRefBase {
            public MemberRef(HierarchicalMember member) : base(member, DataTypeName.MemberRef) {
            }
        }

        public abstract class MemberRefBase : DataType {
            /// <summary>
            /// Computed on each read from the member's full name joined with dots, so it reads
            /// Member and needs it to be set.
            /// </summary>
            public override string TypeName {
                get {
                    return Member.GetFullName(".");
                }
            }

            public readonly HierarchicalMember Member;

            public MemberRefBase(HierarchicalMember member, DataTypeName type) : base(null, type) {
                Member = member;
            }
        }

        /// <summary>
        /// Same shape as Array: the single-type constructor wraps its argument, and the array
        /// constructor stores the array it is given.
        /// </summary>
        public class Promise : DataType {
            public Promise(DataType itemType) : base(DataTypes.PROMISE, DataTypeName.Promise) {
                this.ItemTypes = new DataType[] { itemType };
            }

            public Promise(DataType[] itemTypes) : base(DataTypes.PROMISE, DataTypeName.Promise) {
                this.ItemTypes = itemTypes;
            }

            public readonly DataType[] ItemTypes;
        }

        /// <summary>
        /// Like GenericArgument, it may be built without a member. GetAllMemberRefs leaves both out
        /// because they derive from MemberRefBase, not MemberRef.
        /// </summary>
        public class This : MemberRefBase {
            public This(HierarchicalMember member = null) : base(member, DataTypeName.This) {}
        }

        /// <summary>
        /// Keeps the raw name under DataTypeName.Unknown. NormalizeType returns it unchanged,
        /// because the registry below has no Unknown key.
        /// </summary>
        public class Unknown : DataType {
            public Unknown(string typeName) : base(typeName, DataTypeName.Unknown) {
            }
        }

        /// <summary>
        /// Implemented by Function, its subclass ClassEventType, and EventType, so callers can read
        /// parameters from either family.
        /// </summary>
        public interface IParametrisedType {
            IReadOnlyList<Function.Parameter> Params { get; }
        }


        /// <summary>
        /// Built once from this list. ToDictionary throws on a repeated DataTypeName, so each kind
        /// may appear only once. Composite kinds and Unknown are not listed.
        /// </summary>
        static readonly IReadOnlyDictionary<DataTypeName, DataType> _dataTypes = new List<DataType>
        {
            new DataType(NULL, DataTypeName.Null),
            new DataType(UNDEFINED, DataTypeName.Undefined),
            new DataType(VOID, DataTypeName.Void),
            new DataType(ANY, DataTypeName.Any),
            new DataType(TRUE, DataTypeName.True),
            new DataType(FALSE, DataTypeName.False),
            new DataType(BOOL, DataTypeName.Boolean),
            new DataType(DATE, DataTypeName.Date),
            new DataType(NUMBER, DataTypeName.Number),
            new DataType(OBJECT, DataTypeName.Object),
            new DataType(STRING, DataTypeName.String),
            new DataType(FILE, DataTypeName.File),
            new DataType(ELEMENT, DataTypeName.Element),
            new DataType(HTMLELEMENT, DataTypeName.HTMLElement),
            new DataType(SVGELEMENT, DataTypeName.SVGElement),
            new DataType(SVGGELEMENT, DataTypeName.SVGGElement),
            new DataType(HTMLCANVASELEMENT, DataTypeName.HTMLCanvasElement),
            new DataType(WINDOW, DataTypeName.Window),
            new DataType(REGEXP, DataTypeName.RegExp),
            new DataType(ERROR, DataTypeName.Error),
            new DataType(BLOB, DataTypeName.Blob),
            new DataType(XML_HTTP_REQUEST, DataTypeName.XMLHttpRequest),
            new DataType(JQUERY, DataTypeName.jQuery),
            new DataType(JQUERY_EVENT, DataTypeName.jQueryEvent),
            new DataType(GETTER, DataTypeName.Getter),
            new DataType(SELECT_EXPR, DataTypeName.SelectExpression),
            new DataType(FILTER_EXPR, DataTypeName.FilterExpression),
            new DataType(SORT_EXPR, DataTypeName.SortExpression),
            new DataType(GROUP_EXPR, DataTypeName.GroupExpression)
        }.ToDictionary(t => t.Type, t => t);

        /// <summary>
        /// Static initializers run in textual order after _dataTypes, so moving these fields above
        /// it would make type initialization fail. Each field is the same instance the registry
        /// holds, so a NormalizeType result is reference-equal to the matching field.
        /// </summary>
        public static DataType Null = _dataTypes[DataTypeName.Null];
        public static DataType Undefined = _dataTypes[DataTypeName.Undefined];
        public static DataType Void = _dataTypes[DataTypeName.Void];
        public static DataType Any = _dataTypes[DataTypeName.Any];
        public static DataType True = _dataTypes[DataTypeName.True];
        public static DataType False = _dataTypes[DataTypeName.False];
        public static DataType Boolean = _dataTypes[DataTypeName.Boolean];
        public static DataType Date = _dataTypes[DataTypeName.Date];
        public static DataType Number = _dataTypes[DataTypeName.Number];
        public static DataType Object = _dataTypes[DataTypeName.Object];
        public static DataType String = _dataTypes[DataTypeName.String];
        public static DataType File = _dataTypes[DataTypeName.File];
        public static DataType Element = _dataTypes[DataTypeName.Element];
        public static DataType HTMLElement = _dataTypes[DataTypeName.HTMLElement];
        public static DataType SvgElement = _dataTypes[DataTypeName.SVGElement];
        public static DataType SvgGElement = _dataTypes[DataTypeName.SVGGElement];
        public static DataType HTMLCanvasElement = _dataTypes[DataTypeName.HTMLCanvasElement];
        public static DataType Window = _dataTypes[DataTypeName.Window];
        public static DataType RegExp = _dataTypes[DataTypeName.RegExp];
        public static DataType Error = _dataTypes[DataTypeName.Error];
        public static DataType Blob = _dataTypes[DataTypeName.Blob];
        public static DataType XMLHttpRequest = _dataTypes[DataTypeName.XMLHttpRequest];
        public static DataType JQuery = _dataTypes[DataTypeName.jQuery];
        public static DataType JQueryEvent = _dataTypes[DataTypeName.jQueryEvent];
        public static DataType Getter = _dataTypes[DataTypeName.Getter];
        public static DataType SelectExpression = _dataTypes[DataTypeName.SelectExpression];
        public static DataType FilterExpression = _dataTypes[DataTypeName.FilterExpression];
        public static DataType SortExpression = _dataTypes[DataTypeName.SortExpression];
        public static DataType GroupExpression = _dataTypes[DataTypeName.GroupExpression];


        public static readonly IEqualityComparer<DataType> ReferenceComparer = new ReferenceComparer<DataType>();

        /// <summary>
        /// Collects every MemberRef anywhere in the tree, such as inside return types, parameters,
        /// array or promise items and inline fields.
        /// </summary>
        public static IEnumerable<MemberRef> GetAllMemberRefs(this DataType dataType) {
            return GetAllTypes(dataType).Where(IsScalar).OfType<MemberRef>();
        }

        /// <summary>
        /// False only for the four composite kinds, and every other kind, references included,
        /// counts as scalar.
        /// </summary>
        static bool IsScalar(this DataType dataType) {
            return !(dataType is Function || dataType is Array || dataType is Promise || dataType is InlineObject);
        }

        /// <summary>
        /// Lazy and depth-first: the root comes first, then return types, parameters, array items,
        /// promise items and field types. Example: a Function with parameter x: Number that returns
        /// an Array of MemberRef m yields Function, Array, MemberRef m, Number. It does not follow
        /// a MemberRef into its member's own types.
        /// </summary>
        public static IEnumerable<DataType> GetAllTypes(this DataType dataType) {
            yield return dataType;

            if (dataType is Function df)
                foreach (var t in df.ReturnTypes.SelectMany(GetAllTypes))
                    yield return t;
            // A parameter with null Types adds nothing.
            if (dataType is Function fn)
                foreach (var t in fn.Params?.SelectMany(param => param.Types?.SelectMany(GetAllTypes) ?? Enumerable.Empty<DataType>()))
                    yield return t;
            if (dataType is Array a)
                foreach (var t in a.ItemTypes.SelectMany(GetAllTypes))
                    yield return t;
            if (dataType is Promise p)
                foreach (var t in p.ItemTypes.SelectMany(GetAllTypes))
                    yield return t;
            if (dataType is InlineObject io)
                foreach (var t in io.Fields.SelectMany(field => field.Types.SelectMany(GetAllTypes)))
                    yield return t;
        }

        /// <summary>
        /// Returns the first result of FindAllMemberRefs, or (null, false) when there is none.
        /// </summary>
        public static (HierarchicalMember member, bool isArrayType) FindMemberRef(IEnumerable<DataType> types) {
            var results = FindAllMemberRefs(types);
            if (!results.Any())
                return (null, false);
            return results.First();
        }

        /// <summary>
        /// Searches one level only: a MemberRef in the list gives (member, false), and a MemberRef
        /// directly inside an Array gives (member, true). Promises, functions and nested arrays are
        /// not searched. Example: [String, Array(MemberRef A, Number), MemberRef B] yields (A,
        /// true) then (B, false).
        /// </summary>
        public static IEnumerable<(HierarchicalMember member, bool isArrayType)> FindAllMemberRefs(this IEnumerable<DataType> types) {
            if (types == null)
                yield break;
            foreach (var t in types) {
                if (t is MemberRef mr) {
                    yield return (mr.Member, false);
                }

                if (t is Array a) {
                    foreach (var itemType in a.ItemTypes) {
                        if (itemType is MemberRef itemRef)
                            yield return (itemRef.Member, true);
                    }
                }
            }
        }

        /// <summary>
        /// A case-insensitive substring match on the type name, so any name containing "datasource"
        /// counts. An InlineObject, with a null TypeName, and a reference without a member do not.
        /// </summary>
        public static bool HasDataSourceType(IEnumerable<DataType> types) {
            // Null input and empty input both give false.
            if (types == null) return false;
            return types.Any(m => {
                // The member test must come first, because MemberRefBase.TypeName reads Member.
                return m is not MemberRefBase { Member: null } && m.TypeName?.ToLower().Contains("datasource") == true;
            });
        }
    }
}
