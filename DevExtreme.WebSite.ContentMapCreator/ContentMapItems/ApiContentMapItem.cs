/*
 * A content-map node for API members that adds member data and a Parent link. Both methods walk
 * this link up through the ancestors.
 */
using System.Collections.Generic;
using System.Linq;

namespace DevExtreme.WebSite.ContentMapCreator.ContentMapItems
{
    public class ApiContentMapItem : ContentMapItem
    {
        public string Type { get; set; }
        public List<string> Files { get; set; }
        public string MemberId { get;set; }
        public string Inherits { get; set; }
        public string PropertyOf { get;set; }
        public bool HidePropertyOf { get; set; }
        public ItemVisibility Visibility { get; set; }
        public bool IsDeprecated { get; set; }
        public bool InheritAll { get; set; }
        public ApiContentMapItem Parent { get; set; }

        /// <summary>
        /// Checks this item's MemberId, then each ancestor's in turn, and returns true at the first
        /// match. A root item with no match yields false.
        /// </summary>
        public bool IsChildOf(string[] memberIds)
        {
            if(memberIds.Any(m => MemberId.Equals(m))) return true;
            if(Parent == null) return false;

            return Parent.IsChildOf(memberIds);
        }

        /// <summary>
        /// True when any ancestor has HidePropertyOf set; this item's own flag is not considered.
        /// </summary>
        public bool GetHidePropertyOfRecursively() {
            return Parent != null && (Parent.HidePropertyOf || Parent.GetHidePropertyOfRecursively());
        }
    }
}
