/*
 * Turns option members flagged as actions into extra event members placed directly under their
 * component. Check validates each flagged member, builds its event clone, records the event DocIDs
 * its base options map to, and adds the clone to _extraMembers. CheckBaseMembers runs after every
 * Check call and links each generated event to the generated events of its bases. A base can only
 * be linked if it was itself an action passed to Check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DevExtreme.Declarations;
using DevExtreme.Infrastructure;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.Topics.Generator
{
    class ActionsRegistry : RegistrarBase
    {
        /// <summary>
        /// Keyed by generated event DocID; the values are the event DocIDs of the member's bases.
        /// They are computed during Check because those base events may not exist yet, and Add
        /// throws if two actions produce the same event DocID.
        /// </summary>
        private Dictionary<string, ICollection<string>> _knownExtraMembers = new Dictionary<string, ICollection<string>>();
        /// <summary>
        /// Example: "dxButtonOptions.onClick" gives componentname "dxButton" and optionname
        /// "Click", and the replacement used below turns it into "dxButton.Click"; matching ignores
        /// case.
        /// </summary>
        static Regex _eventNameRegex = new Regex("(?<componentname>\\w*)Options.on(?<optionname>\\w*)", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        public void Check(Member member)
        {
            if(!member.Flags.HasFlag(Flags.IsAction)) return;

            if(!_eventNameRegex.IsMatch(member.DocID))
                throw new Exception($"@action keyword on non-action docid: {member.DocID}");

            var eventNameRegex = new Regex("on(?<optionname>\\w*)", RegexOptions.IgnoreCase);
            // Only the matched portion is rewritten, and any text around it stays in the new
            // DocID.
            var docId = new PartedString(_eventNameRegex.Replace(member.DocID, "${componentname}.${optionname}"), '.');
            // Strips the leading "on" from the member name, so "onClick" becomes "Click" before
            // LowercaseFirst is applied.
            var name = eventNameRegex.Replace(member.Name, "${optionname}");
            var extraMember = CloneEventMember(member, docId, name.LowercaseFirst());

            // Action members must be HierarchicalMember instances, because the cast result is
            // dereferenced without a check.
            _knownExtraMembers.Add(extraMember.DocID, (member as HierarchicalMember).BaseMembers
                .Select(m => _eventNameRegex.Replace(m.DocID, "${componentname}.${optionname}")).ToList());

            MemberNameProvider.BuildRegName(extraMember.DocID, extraMember.Name, extraMember.MemberType);
            _extraMembers.Add(extraMember);
        }

        /// <summary>
        /// The event an action option raises: same types, description and deprecation as the
        /// option, placed among the events of its component.
        /// </summary>
        private static HierarchicalMember CloneEventMember(Member member, PartedString docId, string name)
        {
            var eventMember = new HierarchicalMember {
                DocID = docId,
                Name = name,
                InternalName = name,
                MemberType = member.MemberType,
                Types = member.Types,
                Description = member.Description,
                DeprecationNote = member.DeprecationNote,
                SourceLocations = member.SourceLocations,
                ModuleName = member.ModuleName
            };
            eventMember.DocExt().IsEvent = true;
            eventMember.DocExt().RelatedEventID = member.DocID;
            eventMember.DocExt().CopyAttrsFrom(member);
            return eventMember;
        }

        public void CheckBaseMembers()
        {
            // First throws if a base's event is not among ExtraMembers, which happens when that
            // base option was not flagged as an action.
            HierarchicalMember GetExtraMemberById(string memberId) =>
                ExtraMembers.First(m => m.DocID == memberId);

            foreach(var extraMember in ExtraMembers)
                foreach(var knownMemberDocID in _knownExtraMembers[extraMember.DocID]) {
                    var baseMember = GetExtraMemberById(knownMemberDocID);
                    extraMember.AddBase(baseMember);
                }
        }
    }
}
