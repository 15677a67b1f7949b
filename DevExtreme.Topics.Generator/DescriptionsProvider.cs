/*
 * Collects each member's documentation attributes and writes them as an indented JSON file keyed
 * by full member name. RegisterTopic pairs each member with its topic file.
 * GenerateDescriptionsFile reads each member's short description and deprecation note and merges
 * in attributes from its base members, handling bases first through recursion. The result is
 * written through the injected file system.
 */
using System;
using System.Collections.Generic;
using DevExtreme.Declarations;
using DevExtreme.Topics.Generator.TopicParsing;
using System.Linq;
using System.IO.Abstractions;
using DevExtreme.Infrastructure;
using DevExtreme.Infrastructure.Helpers;
using Newtonsoft.Json;

namespace DevExtreme.Topics.Generator {
    public class DescriptionsProvider {
        Dictionary<string, TopicInfo> _topics;
        TopicProvider _topicProvider;
        IFileSystem _io;
        string _descriptionsFileName;
        public DescriptionsProvider(string descriptionsFileName, TopicProvider topicProvider, IFileSystem io) {
            _topics = new Dictionary<string, TopicInfo>();
            _topicProvider = topicProvider;
            _io = io;
            _descriptionsFileName = descriptionsFileName;
        }

        public void RegisterTopic(HierarchicalMember member, TopicFileAdapter topic) {
            // Add throws on a duplicate full name. Every base member reached from a registered
            // member must also be registered, or the topics lookup in GetDescriptions throws.
            _topics.Add(member.GetFullName("."), new TopicInfo(member, topic));
        }

        Dictionary<string, Dictionary<string, string>> GetDescriptions(Dictionary<string, TopicInfo> topics) {
            Dictionary<string, Dictionary<string, string>> descriptions = new Dictionary<string, Dictionary<string, string>>();
            foreach(var key in topics.Keys) {
                RegisterTopic(key);
            }

            void RegisterTopic(string key) {
                // Memoizes each key, so a base shared by several members is processed once and
                // descriptions[baseMemberKey] is present after the recursive call.
                if(descriptions.ContainsKey(key)) return;

                var attrs = GetTopicAttrs(topics[key].Member, topics[key].Topic);

                foreach(var baseMemberKey in topics[key].Member.BaseMembers.Select(m => m.GetFullName("."))) {
                    RegisterTopic(baseMemberKey);
                    // Bases are merged one at a time. After an earlier base has filled a key with
                    // a non-empty value, later bases can only fill keys that are still missing or
                    // empty.
                    attrs = MergeAttributes(attrs, descriptions[baseMemberKey]).ToDictionary();
                }

                descriptions.Add(key, attrs);
            }

            // Null notes are left out, and members with no attributes are dropped. The rest are
            // sorted case-insensitively for stable output.
            return descriptions
                .Select(d => KeyValuePair.Create(d.Key, d.Value.Where(a => a.Value != null).ToDictionary()))
                .Where(d => d.Value.Count > 0)
                .OrderBy(d => d.Key, StringComparer.OrdinalIgnoreCase)
                .ToDictionary();
        }

        Dictionary<string, string> MergeAttributes(
            Dictionary<string, string> ownAttrs,
            Dictionary<string, string> inheritedAttrs)
        {
            var mergedAttrs = new Dictionary<string, string>();
            // Example: own {shortDescription: ""} merged with inherited {shortDescription: "Gets
            // data", depNote: "Use x instead."} yields both inherited values. A null own value is
            // not treated as overridden, so it is kept over the base value and later dropped from
            // the output.
            foreach(var key in ownAttrs.Keys.Concat(inheritedAttrs.Keys).Distinct()) {
                var hasOwnValue = ownAttrs.ContainsKey(key);
                var hasInheritedValue = inheritedAttrs.ContainsKey(key);
                var shouldUseInherited = !hasOwnValue || DescriptionInheritanceResolver.IsOverriddenDescription(ownAttrs[key]);
                mergedAttrs.Add(key, (shouldUseInherited && hasInheritedValue) ? inheritedAttrs[key] : ownAttrs[key]);
            }

            return mergedAttrs;
        }

        Dictionary<string, string> GetTopicAttrs(HierarchicalMember member, TopicFileAdapter topic) {
            Dictionary<string, string> attrs = new Dictionary<string, string>();

            var resolvedTopicAttributes = _topicProvider.GetResolvedTopicAttributes(topic);
            if(resolvedTopicAttributes.ContainsKey("shortDescription"))
                attrs.Add("shortDescription", resolvedTopicAttributes["shortDescription"]);

            // Members replaced by another member get a note even when not deprecated. The note may
            // be null and is then filtered out in GetDescriptions.
            if(member.IsDeprecated || member.DocAttributes.ReplacementKind == ReplacementKind.Member) {
                attrs.Add("depNote", member.GetActual(GetFormattedDeprecationNote));
            }

            return attrs;
        }

        private static string GetFormattedDeprecationNote(HierarchicalMember member)
        {
            // An explicit deprecation note takes precedence over any generated text.
            var note = member.GetActual(m => m.DeprecationNote);
            if (!string.IsNullOrEmpty(note)) return note;

            if (String.IsNullOrEmpty(member.DocAttributes.ReplacementID))
                return null;

            string replacementMemberName;
            if (member.DocAttributes.ReplacementKind == ReplacementKind.Member)
            {
                // Example: ReplacementID "a/b.c.text" gives "text" and the note "Use text
                // instead.".
                var lastComponent = member.DocAttributes.ReplacementID.Split('/').Last().Split('.').Last();
                return $"Use {lastComponent} instead.";
            }
            else if (member.Replacement != null)
            {
                var memberTypes = member.Replacement.GetOwnersAndSelf().ToList();

                // Removing the widget's options member keeps it out of the joined path.
                if (memberTypes[0] is WidgetMember widgetType)
                {
                    var optionsType = widgetType.OptionsMember;
                    if (optionsType != null)
                        memberTypes.Remove(optionsType);
                }

                var memberNames = memberTypes.Select(m => m.InternalName);

                // The first name is dropped as the widget name unless it is "Datasource" in any
                // casing, which stays part of the path.
                if (!memberNames.First().EqualsIgnoreCase("Datasource"))
                    memberNames = memberNames.Skip(1); // remove widget name

                replacementMemberName = String.Join(".", memberNames);
            }
            else
            {
                // Example: ReplacementID "dxButton.text" yields "text".
                replacementMemberName = String.Join(".", new PartedString(member.DocAttributes.ReplacementID, '.').Parts.Skip(1)); // remove widget name
            }
            // A replacement ID with a single part, or an owner chain that leaves no names,
            // produces no note.
            if (String.IsNullOrEmpty(replacementMemberName))
            {
                return null;
            }
            if (member.Replacement != null)
            {
                string replacementMemberType = StringifyMemberType(member.Replacement.MemberType);
                if (!String.IsNullOrEmpty(replacementMemberType))
                {
                    // Example: a Property replacement gives "Use the text option instead.". Member
                    // types without a label in StringifyMemberType fall back to the plain form
                    // below.
                    return $"Use the {replacementMemberName} {replacementMemberType} instead.";
                }
            }
            return $"Use {replacementMemberName} instead.";
        }

        private static string StringifyMemberType(MemberType type)
        {
            switch (type)
            {
                case MemberType.Property:
                    return "option";
                case MemberType.Method:
                    return "method";
                case MemberType.Enum:
                    return "enum";
                case MemberType.TypeDef:
                    return "type";
                default:
                    return null;
            }
        }

        public void GenerateDescriptionsFile() {
            var descriptions = GetDescriptions(_topics);
            _io.File.WriteAllText(_descriptionsFileName, JsonConvert.SerializeObject(descriptions, new JsonSerializerSettings {
                    TypeNameHandling = TypeNameHandling.Auto,
                    Formatting = Formatting.Indented,
                    NullValueHandling = NullValueHandling.Ignore
                })
            );
        }
    }
    public struct TopicInfo {
        public HierarchicalMember Member;
        public TopicFileAdapter Topic;

        public TopicInfo(HierarchicalMember member, TopicFileAdapter topic) {
            Member = member;
            Topic = topic;
        }
    }
}
