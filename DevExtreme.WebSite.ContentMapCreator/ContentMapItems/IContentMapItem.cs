/*
 * The node contract the XML generator walks: Name, SortedName, File and Tags become article
 * attributes, and Children gives the nesting.
 */
using System.Collections.Generic;

namespace DevExtreme.WebSite.ContentMapCreator.ContentMapItems
{
    public interface IContentMapItem
    {
        string Name { get; set; }

        string SortedName { get; set; }

        List<IContentMapItem> Children { get; set; }

        bool HasRootFile { get; set; }

        string Id { get; set; }

        string Tags { get;set; }

        string File { get; set; }

        bool IsOverride { get; set; }

        void SortChildren();
    }
}
