/*
 * Attaches one lazily created MemberDocExtension to each Member through a static dictionary, so
 * the raw topic attributes and documentation flags set on it persist for the process lifetime. A
 * given member yields the same extension instance on every call.
 */
using DevExtreme.Declarations;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DevExtreme.Topics.Generator {

    public static class MemberDocExtensions {

        private static readonly Dictionary<Member, MemberDocExtension> _extensions = new Dictionary<Member, MemberDocExtension>();

        public static MemberDocExtension DocExt(this Member member) {
            if(member == null) {
                throw new ArgumentNullException("member");
            }
            // The first call for a member creates and caches its extension; later calls return
            // that cached instance.
            if(_extensions.ContainsKey(member)) {
                return _extensions[member];
            }
            _extensions[member] = new MemberDocExtension(member);
            return _extensions[member];
        }
    }

    public class MemberDocExtension {

        private readonly Member _member;
        private readonly Dictionary<string, string> _attrs;
        /// <summary>
        /// A read-only view over the private dictionary, so values added later by SetRawAttr show
        /// up through it.
        /// </summary>
        public readonly IReadOnlyDictionary<string, string> Attrs;

        public MemberDocExtension(Member member) {
            _member = member;
            _attrs = new Dictionary<string, string>();
            Attrs = new ReadOnlyDictionary<string, string>(_attrs);
        }

        #region CopyProperties

        public bool HasInheritedDoc { get; set; }
        public string PropertyOf { get; set; }
        public string RelatedEventID { get; set; }
        public bool IsDefaultValueMember { get; set; }
        public bool IsEvent { get; set; }
        /// <summary>
        /// The default value written in the member's topic, null when the topic has none.
        /// </summary>
        public string DefaultValue => _attrs.GetValueOrDefault("defaultValue");

        /// <summary>
        /// Replaces the target's documentation attributes with a new object holding only the
        /// source's replacement kind and ID. IsDeprecated is always copied; IsHidden is copied only
        /// when the source sets it explicitly, otherwise the target keeps its own.
        /// </summary>
        public void CopyAttrsFrom(Member source) {
            if(source.DocAttributes != null) {
                _member.DocAttributes = new DocumentationAttributes() {
                    ReplacementKind = source.DocAttributes.ReplacementKind,
                    ReplacementID = source.DocAttributes.ReplacementID,
                };
            }
            _member.IsDeprecated = source.IsDeprecated;
            if(source.IsHiddenVal.HasValue) {
                _member.IsHidden = source.IsHidden;
            }
        }

        #endregion CopyProperties

        /// <summary>
        /// A repeated name overwrites the earlier value.
        /// </summary>
        public void SetRawAttr(string name, string value) {
            _attrs[name] = value;
        }
    }
}
