/*
 * Builds how-to XML nodes and marks as root each node that has its own file or a root file, unless
 * an enclosing article other than the outermost one already carries the root flag.
 */
using System.Linq;
using System.Xml.Linq;
using System.IO.Abstractions;
using DevExtreme.WebSite.ContentMapCreator.ContentMapItems;

namespace DevExtreme.WebSite.ContentMapCreator
{
	public class HowToXmlContentMapGenerator:XmlContentMapGenerator
	{
		public HowToXmlContentMapGenerator(IFileSystem io):base(io)
		{
		}

		protected override XElement CreateNode(XElement parentNode, IContentMapItem item)
		{
			var node = base.CreateNode(parentNode, item);

			// Parent
			bool parentHasRootNode = parentNode.AncestorsAndSelf(elementArticle).SkipLast(1).Any(n => n.Attribute(attrRoot) != null);
			bool currentHasRootFile = item.HasRootFile || !string.IsNullOrEmpty(item.File);
			if (!parentHasRootNode && currentHasRootFile)
			{
				// See documentation for the root topic
				node.SetAttributeValue(attrRoot, true);
			}
			
			return node;
		}

		protected override ContentMapTypes GetMapType()
		{
			return ContentMapTypes.Howto;
		}
	}
}
