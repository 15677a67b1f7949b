/*
 * Turns raw documentation attribute strings into declaration model pieces: member kinds from
 * dotted name parts, enum type definitions with deprecation marks, and default values.
 * ParseDefaultValues first tries the '&prop(...)' member form through ParseMemberValue. Only if no
 * entry has that form does it parse every entry as a scalar with optional '&for(...)' conditions
 * via ParseScalarDefault. Both paths pass values through NormalizeScalarDefaultValue, so quoting
 * comes out in single-quote style. Malformed input raises MemberBuildException, except deprecation
 * lines that don't match their pattern, which are ignored.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Text.RegularExpressions;
using static DevExtreme.Declarations.DataTypes;
using DevExtreme.Infrastructure;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.Declarations.Discoverer.Parsing
{
    /// <summary>
    /// Handlers of documentation properties
    /// </summary>
    public class MemberAttrParser
    {
        public const string ATTR_ENUM = "enum";
        public const string ATTR_CONSTANT = "constant";
        public const string ATTR_MEMBER = "member";
        public const string ATTR_PROPERTY = "prop";
        public const string ATTR_TYPEDEF = "typedef";

        /// <summary>
        /// Anchored at both ends, so it only matches a value that starts and ends with a quote; the
        /// two quote characters may differ, and group 1 is the text between them.
        /// </summary>
        private readonly Regex QuotesRegex = new Regex(@"^[""'](.*?)[""']$");
        /// <summary>
        /// The lazy value group still reaches the end because of the final anchor, so "20
        /// &amp;for(a|b)" gives value "20" and conditions "a|b", while "20" alone leaves the
        /// conditions group unmatched.
        /// </summary>
        private readonly Regex ScalarDefaultRegex = new Regex(@"^(?<value>.+?)( &for\((?<conditions>.*)\))?$");
        /// <summary>
        /// The property group name equals ATTR_PROPERTY, which is how ParseMemberValue reads it;
        /// "'top' &amp;prop(position.my)" gives value "'top'" and prop "position.my".
        /// </summary>
        private readonly Regex MemberDefaultRegex = new Regex(@"^(?<value>.+?) &prop\((?<prop>[a-zA-Z.]*)\)$");

        /// <summary>
        /// Get member type by part names and public name
        /// </summary>
        public static MemberType GetMemberTypeByName(IReadOnlyList<string> nameParts, string publicName)
        {
            if (nameParts[0].EndsWith("Options", StringComparison.OrdinalIgnoreCase))
            {
                return MemberType.Property;
            }

            if (nameParts[nameParts.Count - 1] == "ctor")
            {
                return MemberType.Constructor;
            }

            if (HasMethodName(publicName))
            {
                return MemberType.Method;
            }

            // With three or more parts and no parenthesis the result is a property even if the
            // first part ends in "methods": ["gridMethods", "refresh"] reaches the next check and
            // becomes a method, but ["gridMethods", "x", "refresh"] stops here.
            if (nameParts.Count > 2)
            {
                return MemberType.Property;
            }

            if (nameParts[0].EndsWith("methods", StringComparison.OrdinalIgnoreCase))
            {
                return MemberType.Method;
            }

            return MemberType.Property;
        }

        /// <summary>
        /// Returns null when no typedef attribute is present, builds an EnumMember when an enum
        /// attribute accompanies it, and throws NotImplementedException for any other type
        /// definition.
        /// </summary>
        public HierarchicalMember ParseTypeDef(MultiValueDictionary attrs)
        {
            if (!attrs.ContainsKey(ATTR_TYPEDEF))
            {
                return null;
            }

            var rawValue = attrs[ATTR_TYPEDEF];

            // "{string} Format.Kind" yields type "string" and name "Format.Kind"; without a brace
            // pair followed by at least one space the match fails.
            var typedefMatcher = Regex.Match(rawValue, @"{(?<type>\w+)} +(?<name>.*) *$");
            if (!typedefMatcher.Success)
            {
                throw new MemberBuildException("type definition", rawValue);
            }

            var fullName = typedefMatcher.Groups["name"].Value;
            var nameParts = new PartedString(fullName, '.');

            var typeName = typedefMatcher.Groups["type"].Value;
            var type = new TypeReader(typeName).Read();

            if (attrs.ContainsKey(ATTR_ENUM))
            {
                var enumValue = attrs[ATTR_ENUM];
                var enumMatcher = Regex.Match(enumValue, "^ *{(?<values>.*)} *$");
                if (!enumMatcher.Success)
                {
                    throw new MemberBuildException("enum values", enumValue);
                }

                // "{'a'|"b"| c}" yields items a, b and c, because each piece is trimmed of spaces
                // and then of quotes; a repeated item makes ToDictionary throw.
                var items = enumMatcher.Groups["values"].Value
                    .Split('|')
                    .Select(v => new EnumMember.Item(v.Trim().Trim('\'', '"')))
                    .ToDictionary(v => v.Value, v => v);

                if (attrs.ContainsKey(ATTR_MEMBER))
                {
                    foreach (var memberValue in attrs.GetValues(ATTR_MEMBER))
                    {
                        // A member line such as "'a' @deprecated 'b'" marks item a deprecated with
                        // b as its replacement; lines without "@deprecated" are skipped, while
                        // unknown item or replacement names throw.
                        var deprecatedSpec = Regex.Match(memberValue, "(?<value>.+) +@deprecated( +(?<replacement>.+))?");
                        if (!deprecatedSpec.Success)
                        {
                            continue;
                        }

                        var name = deprecatedSpec.Groups["value"].Value.Trim().Trim('\'', '"');
                        if (!items.ContainsKey(name))
                        {
                            throw new MemberBuildException("Unable to parse deprecated enum item: item '" + name + "' not found");
                        }

                        items[name].IsDeprecated = true;
                        var replacement = deprecatedSpec.Groups["replacement"];
                        if (replacement.Success)
                        {
                            var v = replacement.Value.Trim().Trim('\'', '"');
                            if (!items.ContainsKey(v))
                            {
                                throw new MemberBuildException("Unable to parse deprecated enum item: replacement item '" + v + "' not found");
                            }

                            items[name].Replacement = v;
                        }
                    }
                }

                var result = new EnumMember(type, items.Values.ToArray());
                // Name, internal name and DocID all come from the dotted name, so "Format.Kind" is
                // named "Kind".
                result.InternalName = nameParts.LastPart;
                result.Name = nameParts.LastPart;
                result.DocID = nameParts;

                return result;
            }

            throw new NotImplementedException("Construction not supported");
        }

        /// <summary>
        /// Returns a member-value default with a null map for the &amp;prop form; otherwise the
        /// single unconditional scalar plus a map from each condition to its scalar, with a null
        /// map when no entry has conditions.
        /// </summary>
        public (DefaultValue def, Dictionary<string, DefaultValue> conditionalDefaults) ParseDefaultValues(IEnumerable<string> rawDefaultValues)
        {
            var memberDefault = ParseMemberValue(rawDefaultValues);
            if (memberDefault != null)
            {
                return (memberDefault, null);
            }

            // Entries without a &for clause supply the unconditional default; the others keep
            // their whole tuples for the condition map.
            var (defaults, conditions) = rawDefaultValues
                .Select(ParseScalarDefault)
                .Split(v => v.conditions.NoneOrNull(), e => e.def, e => e);

            // More than one unconditional entry makes SingleOrDefault throw; none gives a null
            // default.
            var defaultValue = defaults.SingleOrDefault();
            if (conditions.Count == 0)
            {
                return (defaultValue, null);
            }

            // Example: ["10", "20 &for(phone|tablet)"] gives default 10 and {phone: 20, tablet:
            // 20}. Conditions repeated in different case count as one, so the dictionary never
            // gets two keys differing only by case.
            return (
                def: defaultValue,
                conditionalDefaults: conditions
                    .SelectMany(e => e.conditions.Select(c => new { cond = c, def = e.def }))
                    .Distinct((a, b) => a.cond.EqualsIgnoreCase(b.cond), x => x.cond.GetHashCodeIgnoreCase())
                    .ToDictionary(e => e.cond, e => e.def)
            );
        }

        public (DefaultValue def, string[] conditions) ParseScalarDefault(string rawValue)
        {
            // Null or empty input throws here instead of failing the regex below.
            if (string.IsNullOrEmpty(rawValue))
            {
                throw new MemberBuildException("@default", rawValue);
            }

            var defaultMatcher = ScalarDefaultRegex.Match(rawValue);

            if (!defaultMatcher.Success)
            {
                throw new MemberBuildException("default value", rawValue);
            }

            var value = defaultMatcher.Groups["value"].Value;
            value = NormalizeScalarDefaultValue(value);

            var def = new DefaultValue.Scalar(value);

            if (!defaultMatcher.Groups["conditions"].Success)
            {
                return (
                    def: def,
                    conditions: null
                );
            }

            return (
                def: def,
                conditions: defaultMatcher.Groups["conditions"].Value.Split('|')
            );
        }

        /// <summary>
        /// Turns a double-quoted value into a single-quoted one, so "\"left\"" becomes "'left'";
        /// Trim strips every leading and trailing double quote, not just one pair, and other values
        /// come back unchanged.
        /// </summary>
        public static string FormatValue(string value)
        {
            return value.WrappedWith("\"") ? "'" + value.Trim('"') + "'" : value;
        }

        public static bool HasMethodName(string publicName)
        {
            // Any opening parenthesis in the public name marks a method; null or empty means not a
            // method.
            return !string.IsNullOrEmpty(publicName) && publicName.Contains("(");
        }

        private DefaultValue ParseMemberValue(IEnumerable<string> rawValues)
        {
            // An empty sequence satisfies All, so it yields a member-value default with no entries
            // rather than null.
            var matches = rawValues.Select(v => MemberDefaultRegex.Match(v)).ToArray();

            if (matches.All(m => m.Success))
            {
                return new DefaultValue.MemberValue
                {
                    Values = matches.ToDictionary(
                        m => m.Groups[ATTR_PROPERTY].Value,
                        m => NormalizeScalarDefaultValue(m.Groups["value"].Value))
                };
            }

            // Some entries in &prop form and others not is rejected, since one member cannot hold
            // both kinds of default.
            if (matches.Any(m => m.Success))
            {
                throw new MemberBuildException("scalar defaults mixed with custom type values");
            }

            return null;
        }

        private string NormalizeScalarDefaultValue(string value)
        {
            // A wholly quoted value is rewrapped in single quotes with inner single quotes turned
            // double, so "a'b" in double quotes becomes 'a"b'; otherwise every double quote
            // becomes single, so {"x": 1} becomes {'x': 1}.
            var quotesMatch = QuotesRegex.Matches(value);
            if (quotesMatch.Count > 0)
            {
                value = '\'' + quotesMatch[0].Groups[1].ToString().Replace('\'', '"') + '\'';
            }
            else
            {
                value = value.Replace('"', '\'');
            }

            return value;
        }
    }
}
