/*
 * Base record for anything that owns options; its Options map leads to Option entries, which are
 * owners too, so the tree can nest to any depth.
 */
using System.Collections.Generic;
using DevExtreme.Declarations;
using Newtonsoft.Json;

namespace DevExtreme.NgSmdGenerator.Model {
    internal class OptionsOwner {
        public string DocID;
        public bool isDepricated;
        public bool IsTranscludedContent;
        public bool IsExtensionComponent;
        public string Module;
        public bool IsEditor;
        public bool IsCollection;

        public Dictionary<string, Option> Options;
        public string[] OptionsTypeParams;
        /// <summary>
        /// Member is left out of JSON output but stays available to code in this assembly.
        /// </summary>
        [JsonIgnore]
        internal HierarchicalMember Member;

        internal OptionsOwner(HierarchicalMember member) {
            this.Member = member;
        }
    }
}
