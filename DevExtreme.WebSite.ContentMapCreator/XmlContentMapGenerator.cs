/*
 * Turns a tree of content-map items into an XML document of nested article elements, then checks
 * that document. CreateXmlContentMap writes a DOCTYPE and an articles root, sorts the item tree,
 * and recursively adds one article per child. Subclasses may override CreateNode to reshape nodes
 * or drop them. Validation reports problems through Log.Error and returns false if any check
 * fails.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.IO.Abstractions;
using System.Linq;
using System.IO;
using DevExtreme.WebSite.ContentMapCreator.ContentMapItems;
using DevExtreme.Infrastructure.Diagnostics;

namespace DevExtreme.WebSite.ContentMapCreator
{
    public enum ContentMapTypes
    {
        ApiReference,
        Howto
    }

    public abstract class XmlContentMapGenerator
    {
        protected IFileSystem Io;
        /// <summary>
        /// Written into the root's type attribute. The constructor sets it to Howto, and only
        /// derived code changes it.
        /// </summary>
        protected ContentMapTypes ContentMapType;

        /// <summary>
        /// A fixed folder, written on the root element and used as the prefix of every file
        /// attribute.
        /// </summary>
        protected const string MapRootDir = "c:\\content";

        /// <summary>
        /// An internal DTD subset that declares the article id attribute as an XML ID.
        /// </summary>
        protected const string doctypeString = "<!ELEMENT articles ANY><!ELEMENT article ANY><!ATTLIST article id ID #REQUIRED>";

        protected const string elementArticles = "articles";
        protected const string attrFolder = "folder";
        protected const string attrType = "type";
        protected const string attrVersion = "version";
        protected const string attrDocsSubfolder = "docsdir";

        protected const string elementArticle = "article";
        protected const string attrName = "name";
        protected const string attrSort = "sort";
        protected const string attrId = "id";
        protected const string attrFile = "file";
        protected const string attrTags = "tags";
        protected const string attrRoot = "root";

        public XmlContentMapGenerator(IFileSystem io)
        {
            Io = io;
            ContentMapType = ContentMapTypes.Howto;
        }

        public XDocument CreateXmlContentMap(IContentMapItem rootItem, string rootDir, string version)
        {
            XDocument xDocument = new XDocument();
            XDocumentType xDocType = new XDocumentType(elementArticles, null, null, doctypeString);

            XElement rootNode = new XElement(elementArticles);
            rootNode.SetAttributeValue(attrFolder, MapRootDir);
            rootNode.SetAttributeValue(attrType, ContentMapType);
            rootNode.SetAttributeValue(attrVersion, version);
            // Keeps only the last path segment, so "docs/guides" becomes "guides".
            rootNode.SetAttributeValue(attrDocsSubfolder, Path.GetFileName(rootDir));

            xDocument.AddFirst(xDocType);
            xDocument.Add(rootNode);

            // Sorting runs before nodes are built, so articles come out in SortedName order at
            // every level.
            rootItem.SortChildren();
            CreateChildNodes(rootNode, rootItem);

            return xDocument;
        }

        protected abstract ContentMapTypes GetMapType();

        protected virtual XElement CreateNode(XElement parentNode, IContentMapItem item)
        {
            // Ids are built as paths. A top-level "Guide" gets the id "Guide", and its child
            // "Setup" gets "Guide/Setup". The articles root has no id, so top-level children use
            // their bare name.
            var parentId = parentNode.Attribute(attrId)?.Value;
            var id = string.IsNullOrEmpty(parentId) ? item.Name : $"{parentId}/{item.Name}";

            XElement xElement = new XElement(elementArticle);
            xElement.SetAttributeValue(attrName, TransformItemName(item.Name));
            xElement.SetAttributeValue(attrSort, TransformItemName(item.SortedName));
            xElement.SetAttributeValue(attrId, id);

            if (!string.IsNullOrEmpty(item.File))
                xElement.SetAttributeValue(attrFile, Path.Combine(MapRootDir, item.File));

            if (!string.IsNullOrEmpty(item.Tags))
                xElement.SetAttributeValue(attrTags, item.Tags);

            return xElement;
        }

        private void CreateChildNodes(XElement currentNode, IContentMapItem currentItem)
        {
            foreach (var item in currentItem.Children)
            {
                var childNode = CreateNode(currentNode, item);
                // When CreateNode returns null, that item and its whole subtree are left out.
                if (childNode != null)
                {
                    currentNode.Add(childNode);
                    CreateChildNodes(childNode, item);
                }
            }
        }

        /// <summary>
        /// Replaces underscores inside the first parenthesized part with a comma and space, so
        /// "fn(a_b)" becomes "fn(a, b)". A name without a ')' after its first '(' comes back
        /// unchanged.
        /// </summary>
        private string TransformItemName(string name)
        {
            var start = name.IndexOf('(');
            var stop = name.IndexOf(')');
            if (start != -1 && stop > start)
            {
                var param = name.Substring(start, stop - start);
                name = name.Replace(param, param.Replace("_", ", "));
            }
            return name;
        }

        /// <summary>
        /// Keeps going after a failure so that every problem is logged. It checks non-empty ids for
        /// duplicates, then checks root attributes through ValidateNode.
        /// </summary>
        public bool Validation(XDocument xmlContentMap)
        {
            bool success = true;

            var topics = new HashSet<string>();
            foreach (var topic in xmlContentMap.Descendants(elementArticle))
            {
                var idAttribute = topic.Attribute(attrId);
                if (idAttribute == null || idAttribute.Value == "")
                    continue;
                if (!topics.Contains(idAttribute.Value))
                {
                    topics.Add(idAttribute.Value);
                    continue;
                }

                Log.Error("Duplicate topics found: " + idAttribute);
                success = false;
            }

            ValidateNode(xmlContentMap, ref success);

            return success;
        }
        /// <summary>
        /// Returns the nearest ancestor that carries a root attribute, or null if there is none.
        /// The starting element itself is never returned.
        /// </summary>
        private XElement GetParent(XElement child)
        {
            var parent = child;
            do {
                parent = parent.Parent;
            }
            while (parent != null && parent.Attribute(attrRoot) == null);
            return parent;
        }

        /// <summary>
        /// For each article with a root attribute, finds its nearest root-marked ancestor. A
        /// top-level ancestor, or one already recorded, is accepted. Any other non-null ancestor is
        /// logged once. The ancestor is then recorded, even when it is null, so later articles
        /// under it are skipped.
        /// </summary>
        protected virtual void ValidateNode(XDocument xmlContentMap, ref bool success)
        {
            var validated = new List<XElement>();
            var rootNodes = xmlContentMap.Descendants(elementArticle)
                .Where(n => n.Attribute(attrRoot) != null);

            // Direct article children of the articles element; Contains below matches them by
            // reference.
            var root = xmlContentMap.Element(elementArticles).Elements(elementArticle);
            foreach (var node in rootNodes)
            {
                    var parent = GetParent(node);
                    if (validated.Contains(parent) || root.Contains(parent))
                    continue;
                if (parent != null)
                {
                    Log.Error("The '" + node.Attribute(attrId).Value + "' topic has root attribute while root itself");
                    success = false;
                }
                validated.Add(parent);
            }
        }
    }
}
