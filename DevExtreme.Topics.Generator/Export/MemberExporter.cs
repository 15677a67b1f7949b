/*
 * Builds the list of name/value attributes written into a member's documentation topic from a
 * HierarchicalMember and its doc extension. EnumerateAttrs chains four generators (common, type,
 * doc-attribute and raw attributes), drops entries whose value is null and keeps one entry per
 * name. Type codes and default values come from the injected ITypeExporter, and member ids in
 * deprecation and propertyOf references are cut to short names by MemberRefResolver. Types found
 * in InlineTypeRegistry are treated as a parent to inherit from rather than as a listed type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Abstractions;
using DevExtreme.Declarations;
using static DevExtreme.Declarations.DataTypes;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.Topics.Generator.Export {
    public class MemberExporter: IMemberExporter {
        readonly ITypeExporter _typeExporter;
        readonly MemberRefResolver _memberRefResolver;
        readonly InlineTypeRegistry _typeRegistrar;

        public const string ATTR_ACCEPTABLE_VALUES = "acceptValues";
        public const string ATTR_DEFAULT = "default";
        public const string ATTR_DEP = "dep";
        public const string ATTR_DEPRECATED = "deprecated";
        public const string ATTR_ID = "id";
        public const string ATTR_EXPORT = "export";
        public const string ATTR_HIDDEN = "hidden";
        public const string ATTR_MODULE = "module";
        public const string ATTR_PARENT_MEMBER_ID = "inherits";
        public const string ATTR_PROPERTY_OF = "propertyOf";
        public const string ATTR_READ_ONLY = "readonly";
        public const string ATTR_RETURN_TYPE = "return.type";
        public const string ATTR_RETURN_DESCRIPTION = "return.description";
        public const string ATTR_TYPE = "type";
        public const string ATTR_OVERRIDE = "override";

        /// <summary>
        /// Raw doc-extension keys copied through unchanged; kept lowercase because
        /// EnumerateRawAttrs lowercases each key before looking it up here.
        /// </summary>
        readonly string[] _rawAttrsToGenerate = {
            "fulldescription",
            "inlinetype",
            "widgettree",
            "lib",
            "hidepropertyof",
            "notusedintheme",
            "inheritstype",
            "hidedefaults",
            "inheritall",
            "defaultvalue"
        };

        public MemberExporter(ITypeExporter typeExporter,
                              InlineTypeRegistry typeRegistrar,
                              MemberRefResolver memberRefResolver = null) {
            _typeExporter = typeExporter;
            // With no resolver supplied, a MemberRefResolver built with null is used, so
            // _memberRefResolver is never null inside this class.
            _memberRefResolver = memberRefResolver ?? new MemberRefResolver(null);
            _typeRegistrar = typeRegistrar;
        }

        /// <summary>
        /// The order of the Concat chain decides the sequence of attributes; the null filter
        /// removes both the null entries returned by ExportFiredEvents and ExportPropOfValue and
        /// entries whose value is null, before names are deduplicated.
        /// </summary>
        public IEnumerable<ParamInfo> EnumerateAttrs(HierarchicalMember member,
                                                     string memberFilePath,
                                                     IFileSystem io = null) {
            var docExt = member.DocExt();
            return EnumerateCommonAttrs(member, memberFilePath, docExt, io)
                .Concat(EnumerateTypeAttrs(member, docExt))
                .Concat(EnumerateDocAttrs(member))
                .Concat(EnumerateRawAttrs(member, docExt))
                .Where(a => a?.Value != null)
                .Distinct(p => p.Name);
        }

        IEnumerable<ParamInfo> EnumerateCommonAttrs(HierarchicalMember member,
                                                    string memberFilePath,
                                                    MemberDocExtension docExt,
                                                    IFileSystem io = null) {
            // Placeholder descriptions are produced only when a file system is passed and the
            // topic file does not exist yet; the shortDescription name is produced again below, so
            // the dedup step in EnumerateAttrs keeps one of them.
            if (io != null && !io.File.Exists(memberFilePath)) {
                yield return new ParamInfo("shortDescription", FileStructureGenerator.DESCRIPTION_PLACEHOLDER);
                yield return new ParamInfo("fullDescription", FileStructureGenerator.DESCRIPTION_PLACEHOLDER);
            }

            yield return new ParamInfo(ATTR_ID, member.GetFullName("."));
            yield return new ParamInfo("shortDescription", member.Description);
            yield return new ParamInfo(ATTR_MODULE, member.ModuleName);
            yield return new ParamInfo(ATTR_EXPORT, member.DefaultExport);
            // Three states: unset emits nothing, true emits an empty-valued flag, false emits the
            // literal "false".
            if (member.IsHiddenVal != null) {
                yield return new ParamInfo(ATTR_HIDDEN, member.IsHiddenVal.Value ? "" : "false");
            }
            if (member.IsOverrideVal != null) {
                yield return new ParamInfo(ATTR_OVERRIDE, member.IsOverrideVal.Value ? "" : "false");
            }

            if (member.IsDeprecated) {
                yield return ExportDeprecatedAttr(member);
            }

            if (member.IsReadOnly) yield return new ParamInfo(ATTR_READ_ONLY, string.Empty);

            yield return ExportFiredEvents(member.FiredEvents);

            yield return ExportPropOfValue(docExt.PropertyOf, memberFilePath);
        }

        IEnumerable<ParamInfo> EnumerateDocAttrs(HierarchicalMember member) {
            if (member.DocAttributes.NotUsedInTheme) {
                yield return new ParamInfo("notUsedInTheme", "");
            }

            if (member.DocAttributes.InheritAll) {
                yield return new ParamInfo("inheritAll", "");
            }

            if (member.DocAttributes.PropertyOf != null) {
                yield return new ParamInfo(ATTR_PROPERTY_OF, member.DocAttributes.PropertyOf);
            }

            if (member.DocAttributes.HideDefaults != null) {
                yield return new ParamInfo("hideDefaults", member.DocAttributes.HideDefaults);
            }
        }

        IEnumerable<ParamInfo> EnumerateTypeAttrs(HierarchicalMember member, MemberDocExtension docExt) {
            // Member.Types may be null; an empty array then yields no type, default or
            // acceptable-values attributes, though nothing here stops a parent from being emitted.
            var (types, parent) = ExtractTypeAsParent(member.Types ?? new DataType[0]);
            var typeCodes = FormatFunctionParamFieldTypes(types).ToArray();
            var customDefaults = CreateDefaultsString(member.Default, member.ConditionalDefaults);
            if (typeCodes.Length > 0) {
                // Several codes are wrapped as one union, e.g. codes a and b give "(a|b)"; a
                // single code is written bare.
                var typeAttrValue = typeCodes.Length > 1 ? "(" + string.Join('|', typeCodes) + ")" : typeCodes[0];
                yield return new ParamInfo(ATTR_TYPE, typeAttrValue);

                // The exporter's computed default is used only for a single-code type and only
                // when the doc extension carries no explicit DefaultValue.
                if (typeCodes.Length == 1 && docExt.DefaultValue == null) {
                    var defaultValue = _typeExporter.GetDefaultValue(member);
                    if (defaultValue != null) {
                        yield return new ParamInfo(ATTR_DEFAULT, defaultValue);
                    }
                }

                // Acceptable values are the values of every referenced enum plus true and false
                // for each Boolean type.
                var acceptableValues = types.OfType<MemberRef>().Where(t => t.Member is EnumMember).SelectMany(t => _typeExporter.GetEnumValues((EnumMember)t.Member))
                                 .Concat(types.Where(t => t.Type == DataTypeName.Boolean).SelectMany(t => new[] { DataTypes.True.Stringify(), DataTypes.False.Stringify() }))
                                 .ToArray();
                if (acceptableValues.Length > 0) {
                    yield return new ParamInfo(ATTR_ACCEPTABLE_VALUES, string.Join(", ", acceptableValues));
                }

                // Defaults taken from the member's declared and conditional values share the name
                // "default" with the computed one above, so EnumerateAttrs leaves only one of the
                // two.
                if (customDefaults != null) {
                    yield return new ParamInfo(ATTR_DEFAULT, customDefaults);
                }
            }

            // A registered inline type becomes an "inherits" attribute pointing at its topic path;
            // nothing is emitted when the path cannot be resolved.
            if (parent != null) {
                var parentPath = DocumentationGeneratingHelpers.GetTopicRelativePath(member, parent);
                if (parentPath != null) {
                    yield return new ParamInfo(ATTR_PARENT_MEMBER_ID, parentPath);
                }
            }
        }

        IEnumerable<ParamInfo> EnumerateRawAttrs(HierarchicalMember member, MemberDocExtension docExt) {
            // Matching is case-insensitive, but the key is emitted with its original casing;
            // ToList materializes the filtered pairs before yielding.
            foreach (var a in docExt.Attrs
                                    .Where(a => _rawAttrsToGenerate.Contains(a.Key.ToLower()))
                                    .ToList()) {
                yield return new ParamInfo(a.Key, a.Value);
            }
        }

        /// <summary>
        /// Joins the plain default with conditional defaults grouped by value. Example: Default
        /// "10", conditional {a: "5", b: "5", c: "3"} gives "10, 5 (a, b), 3 (c)". Returns null
        /// when nothing was appended so no attribute is produced.
        /// </summary>
        private string CreateDefaultsString(DefaultValue memberDefault, IReadOnlyDictionary<string, DefaultValue> conditionalDefaults) {
            IEnumerable<(string code, string val)> GetDefaultsFromConditional() {
                if (conditionalDefaults is null) {
                    yield break;
                }
                foreach (var dKP in conditionalDefaults) {
                    if (dKP.Value is DefaultValue.Scalar s) {
                        // The tuple is (value, condition key), so grouping below collects all
                        // conditions that share one value; non-scalar conditional defaults are
                        // skipped.
                        yield return (s.Value, dKP.Key);
                    }
                }
            }

            var formattedDefaults = new StringBuilder();

            if (memberDefault is DefaultValue.Scalar s) {
                // An empty scalar default is not written, which keeps a leading ", " from
                // appearing when only conditional defaults exist.
                if (!string.IsNullOrEmpty(s.Value)) {
                    formattedDefaults.Append(s.Value);
                }
            }

            // GroupBy keeps groups in the order their values first appear while enumerating the
            // dictionary.
            var conditionalDefaultsArr = GetDefaultsFromConditional()
                            .GroupBy(e => e.code)
                            .ToArray();
            if (conditionalDefaultsArr.Length > 0) {
                if (formattedDefaults.Length > 0) {
                    formattedDefaults.Append(", ");
                }
                formattedDefaults.Append(string.Join(", ", conditionalDefaultsArr.Select(e => $"{e.Key} ({string.Join(", ", e.Select(v => v.val))})")));
            }

            if (formattedDefaults.Length > 0) {
                return formattedDefaults.ToString();
            } else {
                return null;
            }
        }

        ParamInfo ExportFiredEvents(IReadOnlyCollection<string> firedEvents) {
            if (firedEvents.NoneOrNull()) return null;

            // Each event id keeps only its last dotted segment, loses an "on" prefix and is
            // lowercased at the first letter, e.g. "x.onClick" becomes "click".
            var events =
                from e in firedEvents
                let eventName = e.Split('.').Last().RemovePrefix("on", false).LowercaseFirst()
                select eventName;

            return new ParamInfo("firedEvents", string.Join(", ", events));
        }

        /// <summary>
        /// Returns only the member part of the resolved reference; an empty input or a reference
        /// without a member part yields null, which EnumerateAttrs filters out.
        /// </summary>
        ParamInfo ExportPropOfValue(string rawPropOf, string memberFilePath) {
            if (string.IsNullOrEmpty(rawPropOf)) return null;
            var (className, memberName) = _memberRefResolver.ResolveMemberIds(rawPropOf);
            if (string.IsNullOrEmpty(memberName)) return null;
            return new ParamInfo(ATTR_PROPERTY_OF, memberName);
        }

        ParamInfo ExportDeprecatedAttr(HierarchicalMember member) {
            // A missing deprecation note becomes an empty value, so the deprecated flag is still
            // emitted.
            ParamInfo ExportAsDeprecationNote() => new ParamInfo(ATTR_DEPRECATED, member.DeprecationNote ?? string.Empty);

            // A "dep" pointer is produced only for member replacements whose id resolves to a
            // member name; every other case falls back to the plain deprecation note.
            if (member.DocAttributes.ReplacementKind != ReplacementKind.Member) return ExportAsDeprecationNote();

            var replacementFullName = member.DocAttributes.ReplacementID;
            if (string.IsNullOrEmpty(replacementFullName)) return ExportAsDeprecationNote();

            var (className, memberShortName) = _memberRefResolver.ResolveMemberIds(replacementFullName);
            if (string.IsNullOrEmpty(memberShortName)) return ExportAsDeprecationNote();

            return new ParamInfo(ATTR_DEP, memberShortName);
        }

        (DataType[], HierarchicalMember) ExtractTypeAsParent(DataType[] types) {
            var newTypes = new List<DataType>(types);

            // SingleOrDefault throws InvalidOperationException if more than one referenced type is
            // a registered inline type.
            var parentType = types.OfType<MemberRef>()
                                 .SingleOrDefault(t => _typeRegistrar.Contains(t.Member.GetFullName(".")));
            if (parentType != null) {
                // The matched reference is passed to Replace together with DataTypes.Object, so
                // the type list treats it as an object while its member is returned as the parent.
                newTypes.Replace(parentType, DataTypes.Object);
            }

            return (newTypes.ToArray(), parentType?.Member);
        }

        /// <summary>
        /// Enum references are not written as type names; their values are appended after the names
        /// of the remaining types. Except also removes duplicate entries among the non-enum types.
        /// </summary>
        public IEnumerable<string> FormatFunctionParamFieldTypes(DataType[] dataTypes) {
            var enumTypes = new List<DataType>();
            var enumMembers = new List<EnumMember>();
            foreach (var dt in dataTypes) {
                if (dt is MemberRef mRef) {
                    if (mRef.Member is EnumMember eMember) {
                        enumTypes.Add(mRef);
                        enumMembers.Add(eMember);
                    }
                }
            }

            var enumValues = enumMembers.SelectMany(_typeExporter.GetEnumValues);
            return dataTypes.Except(enumTypes)
                        .Select(_typeExporter.GetTypeName)
                        .Concat(enumValues);
        }
    }
}
