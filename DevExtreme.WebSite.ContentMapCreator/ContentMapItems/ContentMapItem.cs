/*
 * A general content-map tree node that starts with an empty child list and can reorder its whole
 * subtree.
 */
using System.Collections.Generic;
using System.Linq;

namespace DevExtreme.WebSite.ContentMapCreator.ContentMapItems
{
    public class ContentMapItem: IContentMapItem
    {
        public ContentMapItem() {
            Children = new List<IContentMapItem>();
        }

        public string Name { get; set; }
        public string SortedName { get; set; }
        public List<IContentMapItem> Children { get; set; }
        public bool HasRootFile { get; set; }
        public string Id { get; set; }
        public string Tags { get; set; }
        public string File { get; set; }
        public bool IsOverride { get; set; }

        /// <summary>
        /// Orders children by SortedName using ordinal comparison that ignores case, so "b" and "B"
        /// tie. It then recurses, so every level below gets sorted too.
        /// </summary>
        public void SortChildren() {
            if(Children != null)
            {
                Children = Children.OrderBy(c => c.SortedName, System.StringComparer.OrdinalIgnoreCase).ToList();
                foreach(var child in Children)
                    child.SortChildren();
            }
        }

        public override string ToString() => Name;
    }
}
