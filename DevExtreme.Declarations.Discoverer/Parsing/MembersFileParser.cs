/*
 * Turns the raw attributes collected for one documented member into a filled HierarchicalMember.
 * If MemberAttrParser recognizes a type definition, that object is returned instead. Otherwise
 * FillHierarchicalMember sets identity, flags, defaults and acceptable values. ParseFunctionAttrs
 * then rebuilds any function or event type, using parameters read from paramN keys written as
 * name:type, and paramN_ keys add inline object fields to a parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using DevExtreme.Infrastructure;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.Declarations.Discoverer.Parsing {
    public class MembersFileParser
    {
#region Attributes
        /// <summary>
        /// Matches one inline field tag such as optional or deprecated(Use x): the word before the
        /// parentheses is the key and everything inside them is the value, and a tag without
        /// parentheses yields an empty value.
        /// </summary>
        private static readonly Regex _fieldAttrRegex = new Regex("^(?<key>\\w*)(\\((?<value>.*)\\))?$");

        public MembersFileParser()
        {
            _memberAttrParser = new MemberAttrParser();
            _idResolver = new IDResolver();
        }

        private readonly MemberAttrParser _memberAttrParser;
        private readonly IDResolver _idResolver;

        public const string TAG_ACCEPTABLE_VALUES = "acceptValues";
        public const string TAG_ACCEPTABLE_VALUES_DEPRECATED = "deprecatedAcceptValues";
        public const string TAG_CONSTANT = "const";
        public const string TAG_DEFAULT = "default";
        public const string TAG_DEPRECATED = "deprecated";
        public const string TAG_DOCID = "docid";
        public const string TAG_EXPORT = "export";
        public const string TAG_FIRES = "fires";
        public const string TAG_HIDDEN = "hidden";
        public const string TAG_MODULE = "module";
        public const string TAG_NAME = "name";
        public const string TAG_NAMESPACE = "namespace";
        public const string TAG_PARENT_ID = "inheritid";
        public const string TAG_PARENT_MEMBER_ID = "inherits";
        public const string TAG_READ_ONLY = "readonly";
        public const string TAG_RETURN = "return";
        public const string TAG_STATIC = "static";
        public const string TAG_TYPE = "type";
        public const string TAG_FILE_NAMESPACE = "prevFileNamespace";
        public const string TAG_OVERRIDE = "override";

#region Generator boost tags
        public const string FLAG_ACTION = "action";
        public const string FLAG_EDITOR = "isEditor";
        public const string FLAG_WRAPPABLE = "wrappable";
        public const string FLAG_EXTENSION = "extension";
        public const string FLAG_TRANSCLUDED_CONTENT = "hasTranscludedContent";
        #endregion
        private const string ATTR_FUNCTION_RETURN_TYPE = "type_function_return";

        private const string FLAG_DEPRECATED = "deprecated";
        private const string FLAG_READONLY = "readonly";
        private const string FLAG_OPTIONAL = "optional";

        private const char PIPE_SPLITTER = '|';
        private const char PARAM_SPLITTER = ':';
        #endregion

        /// <summary>
        /// Returns either the type definition built from attrs, leaving member untouched, or member
        /// itself after filling it, so callers must use the returned object.
        /// </summary>
        public HierarchicalMember FillMember(HierarchicalMember member, MultiValueDictionary attrs)
        {
            var typeDefinition = _memberAttrParser.ParseTypeDef(attrs);
            if (typeDefinition != null)
            {
                return typeDefinition;
            }

            FillHierarchicalMember(member, attrs);
            // The function pass gets a plain dictionary whose keys are inserted in
            // FuncAttrNamesComparer order, and ParseFunctionParams walks that dictionary to build
            // the parameter list.
            var processedAttrs = attrs.Keys
                .OrderBy(k => k, FuncAttrNamesComparer.Instance)
                .ToDictionary(key => key, key => attrs[key]);
            ParseFunctionAttrs(member, processedAttrs);

            return member;
        }

        private void FillHierarchicalMember(HierarchicalMember member, MultiValueDictionary attrs)
        {
            var (docid, resolvedMemberType) = _idResolver.Resolve(attrs);
            member.DocID = docid;

            member.Name = attrs.GetValueOrDefault(TAG_NAME) ?? member.DocID.LastPart;
            // A member type set before this call is kept. Otherwise the resolver's type is used,
            // and only when that is also Unknown is the type guessed from the ID parts and the
            // name.
            if (member.MemberType == MemberType.Unknown)
            {
                member.MemberType = resolvedMemberType != MemberType.Unknown
                    ? resolvedMemberType
                    : MemberAttrParser.GetMemberTypeByName(member.DocID.Parts, member.Name);
            }

            member.Types = new TypeReader(attrs.GetValueOrDefault(TAG_TYPE)).ReadAllTypes(false);
            member.ParentID = attrs.GetValueOrDefault(TAG_PARENT_ID) ?? attrs.GetValueOrDefault(TAG_PARENT_MEMBER_ID);
            member.DeclaredNamespace = attrs.GetValueOrDefault(TAG_NAMESPACE);
            member.ModuleName = attrs.GetValueOrDefault(TAG_MODULE);
            member.DefaultExport = attrs.GetValueOrDefault(TAG_EXPORT);
            member.IsStatic = attrs.ContainsKey(TAG_STATIC);
            member.IsReadOnly = attrs.ContainsKey(FLAG_READONLY);
            member.DocAttributes = new DocumentationAttributes
            {
                NotUsedInTheme = attrs.ContainsKey("notUsedInTheme"),
                InheritAll = attrs.ContainsKey("inheritAll"),
                HideDefaults = attrs.ContainsKey("hideDefaults") ? attrs["hideDefaults"] : null,
                PropertyOf = attrs.ContainsKey("propertyOf") ? attrs["propertyOf"] : null
            };

            if (attrs.ContainsKey(TAG_DEPRECATED))
            {
                (member.DocAttributes.ReplacementID, member.DocAttributes.ReplacementKind) =
                    ParseReplacement(attrs[TAG_DEPRECATED]);
            }

            // Only a deprecation pointing at another member leaves IsDeprecated as it was. For
            // example, {ui.dxForm} gives Member and sets nothing, while Use X gives Text and an
            // empty value gives None, and both of those set IsDeprecated.
            if (attrs.ContainsKey(TAG_DEPRECATED) &&
                member.DocAttributes.ReplacementKind != ReplacementKind.Member)
            {
                member.IsDeprecated = true;
            }

            // Flags are cleared first so bits from an earlier fill do not survive. Each boost key
            // below then adds its bit by presence alone, whatever its value.
            member.Flags = 0;

            if (attrs.ContainsKey(FLAG_ACTION))
            {
                member.Flags |= Flags.IsAction;
            }

            if (attrs.ContainsKey(FLAG_EDITOR))
            {
                member.Flags |= Flags.IsEditor;
            }

            if (attrs.ContainsKey(FLAG_EXTENSION))
            {
                member.Flags |= Flags.IsExtensionComponent;
            }

            if (attrs.ContainsKey(FLAG_TRANSCLUDED_CONTENT))
            {
                member.Flags |= Flags.HasTranscludedContent;
            }

            if (attrs.ContainsKey(FLAG_WRAPPABLE))
            {
                member.Flags |= Flags.IsWrappable;
            }

            if (attrs.ContainsKey(TAG_FIRES))
            {
                member.FiredEvents = attrs.GetValues(TAG_FIRES).ToArray();
            }

            if (attrs.ContainsKey(TAG_DEFAULT))
            {
                (member.Default, member.ConditionalDefaults) =
                    _memberAttrParser.ParseDefaultValues(attrs.GetValues(TAG_DEFAULT));
            }

            // Must run after MemberType is settled above, because the internal name depends on the
            // member type as well as on the last doc ID part and the name.
            member.InternalName =
                MemberNameProvider.NormalizeName(member.DocID.Parts[member.DocID.Parts.Count - 1], member.Name,
                    member.MemberType);
            // Regular values are pipe-split, trimmed and formatted, and deprecated ones are
            // appended unformatted. For example, 'a' | | 'b' yields two values because empty
            // entries are dropped. AcceptableValues is assigned only when at least one value
            // exists.
            var acceptableValues = new List<AcceptableValue>();
            var raw = attrs.GetValueOrDefault(TAG_ACCEPTABLE_VALUES);
            if (!string.IsNullOrEmpty(raw))
            {
                acceptableValues.AddRange(raw
                    .Split(new[] { PIPE_SPLITTER }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(v => new AcceptableValue(MemberAttrParser.FormatValue(v.Trim()))));
            }

            var rawDeprecatedValues = attrs.GetValueOrDefault(TAG_ACCEPTABLE_VALUES_DEPRECATED);
            if (!string.IsNullOrEmpty(rawDeprecatedValues))
            {
                acceptableValues.AddRange(rawDeprecatedValues
                    .Split(new[] { PIPE_SPLITTER }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(v => new AcceptableValue(v.Trim(), true)));
            }

            if (acceptableValues.Count > 0)
            {
                member.AcceptableValues = acceptableValues.ToArray();
            }

            // Presence means true unless the value is false in any letter case, so a value of
            // FALSE clears the flag. The override check below works the same way.
            if (attrs.ContainsKey(TAG_HIDDEN))
            {
                member.IsHidden = !attrs.GetValueOrDefault(TAG_HIDDEN)
                    .Equals("false", StringComparison.OrdinalIgnoreCase);
            }

            if (attrs.ContainsKey(TAG_OVERRIDE))
            {
                member.IsOverride = !attrs.GetValueOrDefault(TAG_OVERRIDE)
                    .Equals("false", StringComparison.OrdinalIgnoreCase);
            }

            // A name recognized as a method replaces whatever the type tag gave with a single
            // Function that has null parameters, which ParseFunctionAttrs then rebuilds.
            if (MemberAttrParser.HasMethodName(member.Name))
            {
                member.Types = new DataType[] { new DataTypes.Function(null) };
            }
        }

        /// <summary>
        /// Return types are always read from the return tag. At most one parametrised type is
        /// allowed, because SingleOrDefault throws on two, and that type is replaced in place
        /// within member.Types.
        /// </summary>
        private void ParseFunctionAttrs(HierarchicalMember member, IReadOnlyDictionary<string, string> attrs)
        {
            member.ReturnTypes = new TypeReader(attrs.GetValueOrDefault(TAG_RETURN)).ReadAllTypes(true);
            var functionType = member.Types?.SingleOrDefault(m => m is DataTypes.IParametrisedType);
            if (functionType == null)
            {
                return;
            }

            // ParseFunctionParams is an iterator, so its body runs only when the constructed type
            // enumerates it, and nothing is parsed for other parametrised types.
            var functionParameters = ParseFunctionParams(attrs);
            switch (functionType.Type)
            {
                case DataTypeName.Function:
                    member.Types[Array.IndexOf(member.Types, functionType)] =
                        new DataTypes.Function(functionParameters,
                            new TypeReader(attrs.GetValueOrDefault(ATTR_FUNCTION_RETURN_TYPE)).ReadAllTypes(true) ??
                            member.ReturnTypes);
                    break;
                case DataTypeName.EventType:
                    member.Types[Array.IndexOf(member.Types, functionType)] =
                        new DataTypes.EventType(functionParameters);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Yields one parameter for each paramN or type_function_paramN key. Values are name:type,
        /// so e:Object gives the name e and the type Object, and a value with no colon makes the
        /// index access throw.
        /// </summary>
        private IEnumerable<DataTypes.Function.Parameter> ParseFunctionParams(
            IReadOnlyDictionary<string, string> attrs)
        {
            foreach (var entry in attrs.Where(m => IsFuncParam(m.Key)))
            {
                var rawParsedValue = entry.Value.Split(PARAM_SPLITTER);
                var rawType = rawParsedValue[1];
                var paramName = rawParsedValue[0];

                var parsedType = new TypeReader(rawType).ReadAllTypes(false);
                // The trailing underscore keeps the param1_ fields from attaching to param10. Such
                // field keys also fail IsFuncParam, since no word boundary lies between the digit
                // and the underscore.
                var prefix = entry.Key + "_";
                var fields = attrs.Where(e => e.Key.StartsWith(prefix))
                    .Select(f =>
                    {
                        var (name, types, tags) = ParseInlineFieldDeclaration(f.Value);
                        return new DataTypes.InlineObject.Field(name, types,
                            tags.GetValueOrDefault(FLAG_DEPRECATED),
                            tags.ContainsKey(FLAG_READONLY), tags.ContainsKey(FLAG_OPTIONAL));
                    })
                    .ToArray();
                if (fields.Length > 0)
                {
                    // Fields can wrap only a single base type, which becomes the InlineObject's
                    // base.
                    if (parsedType.Length != 1)
                        throw new Exception("Unable to add fields to param with more then one or zero type");
                    parsedType = new DataType[] { new DataTypes.InlineObject(fields, parsedType[0]) };
                }

                yield return new DataTypes.Function.Parameter(paramName, parsedType, null);
            }
        }

        /// <summary>
        /// Null, empty or {} give None. A value wholly inside braces gives Member with the inner
        /// text, so {ui.dxForm.items} gives ui.dxForm.items. Anything else gives Text with the full
        /// value.
        /// </summary>
        public static (string? replacementId, ReplacementKind replacementKind) ParseReplacement(string? value)
        {
            if (string.IsNullOrEmpty(value) || value == "{}")
            {
                return (null, ReplacementKind.None);
            }

            var id = Regex.Match(value, "^{(?<typeID>.*)}$");
            if (!id.Success)
            {
                return (value, ReplacementKind.Text);
            }

            return (id.Groups["typeID"].Value, ReplacementKind.Member);
        }

        /// <summary>
        /// Splits on colons. For example, text:String:deprecated(Use x)&amp;optional gives the
        /// title text, the type String, and the tags deprecated = Use x and optional = empty. Parts
        /// after the third are ignored, and a repeated tag key makes ToDictionary throw.
        /// </summary>
        public static (string title, DataType[] types, Dictionary<string, string> tags) ParseInlineFieldDeclaration(
            string value)
        {
            var parsed = value.Split(PARAM_SPLITTER);
            var tags = parsed.Length < 3
                ? new Dictionary<string, string>()
                : parsed[2].Split('&').Select(e => _fieldAttrRegex.Match(e).Groups)
                    .ToDictionary(e => e["key"].Value, e => e["value"].Value);
            return (parsed[0], new TypeReader(parsed[1]).ReadAllTypes(false), tags);
        }

        /// <summary>
        /// Unanchored, so param1 and type_function_param12 both qualify, while three-digit numbers
        /// and keys such as param1_name are rejected.
        /// </summary>
        private static bool IsFuncParam(string entry)
        {
            return Regex.IsMatch(entry, @"param\d{1,2}\b")
                   || Regex.IsMatch(entry, @"type_function_param\d{1,2}\b");
        }
    }
}
