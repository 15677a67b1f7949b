/*
 * Adjusts raw member metadata and widget option links during discovery.
 * BuildOptionsOwnersConverter returns a mapping that is applied to every raw member before
 * loading. FixOptionsInheritance runs while implicit inheritance is built for a widget, and it
 * queues the widget's options member for the same processing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DevExtreme.Declarations.MetaDataModel;

namespace DevExtreme.Declarations.Discoverer {
    public static class Patches {
        public static Func<MemberMeta, MemberMeta> BuildOptionsOwnersConverter(IEnumerable<MemberMeta> rawMetaData) {
            // Collects each name that forms the first docid segment before "Options.", e.g. docid
            // "dxButtonOptions.text" yields "dxButton"; \w+ cannot cross a dot, so only the first
            // segment can match.
            var optionsOwners = new HashSet<string>(rawMetaData
                .Where(e => e.Tags.ContainsKey("docid"))
                .Select(e => Regex.Match(e.Tags["docid"], @"^(?<name>\w+)Options\."))
                .Where(r => r.Success)
                .Select(r => r.Groups["name"].Value));

            // A member whose own docid is one of those owners, e.g. "dxButton", is rebuilt with
            // its docid as the sixth constructor argument, where the JSON reader passes null; any
            // other member is returned unchanged.
            return (source) => source.Tags.ContainsKey("docid")
                ? optionsOwners.Contains(source.Tags["docid"])
                    ? new MemberMeta(
                        source.Tags,
                        source.SourceLocation,
                        source.FileNamespace,
                        source.IsOptional,
                        source.Type,
                        source.Tags["docid"],
                        default,
                        "",
                        null
                    )
                    : source
                : source;
        }

        public static void FixOptionsInheritance(WidgetMember widget, List<HierarchicalMember> ownMembersToUpdate) {
            // Only bases that are themselves widgets contribute an options base; the options
            // member is then queued so the caller processes it too.
            foreach (var baseWidget in widget.BaseMembers.OfType<WidgetMember>()) {
                widget.OptionsMember.AddBase(baseWidget.OptionsMember);
            }
            ownMembersToUpdate.Add(widget.OptionsMember);
        }
    }
}
