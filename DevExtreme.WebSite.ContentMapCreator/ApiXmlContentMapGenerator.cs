/*
 * Serializes the transformed API tree into XML article nodes on top of the base generator. It adds
 * member ids, file lists, flags and per-framework selectors, and leaves out hidden items.
 * ValidateNode then checks that each nested article with a file, below the top levels, sits under
 * a parent marked as root.
 */
using System.Collections.Generic;
using System.IO.Abstractions;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.WebSite.ContentMapCreator.ContentMapItems;
using DevExtreme.WebSite.ContentMapCreator.Syntax;

namespace DevExtreme.WebSite.ContentMapCreator
{
	public class ApiXmlContentMapGenerator:XmlContentMapGenerator
	{
		private const string attrMemberId = "memberId";
		private const string attrHidePropertyOf = "hidePropertyOf";
		private const string attrDeprecated = "deprecated";
		private const string attrArray = "array";
		public ApiXmlContentMapGenerator(IFileSystem io):base(io)
		{
			this.ContentMapType = ContentMapTypes.ApiReference;
		}

		protected override XElement CreateNode(XElement parentNode, IContentMapItem item)
		{
			var apiItem = item as ApiContentMapItem;

			// Hidden items yield no node.
			if (apiItem.Visibility == ItemVisibility.Hidden)
				return null;

			var node = base.CreateNode(parentNode, apiItem);
			if (item.HasRootFile)
			{
				node.SetAttributeValue(attrRoot, true);
			}
			if (apiItem.Files.Count > 0)
			{
				IEnumerable<string> distinctFiles = apiItem.Files.Distinct();
				// Files lists inherited files before the item's own one, so an override keeps only
				// the last distinct path. Otherwise all distinct paths, each prefixed with
				// MapRootDir, are joined with ';'.
				string filesValue = apiItem.IsOverride ? 
					Path.Combine(MapRootDir, distinctFiles.Last()) : 
					string.Join(';', distinctFiles.Select(f => Path.Combine(MapRootDir, f)));
				    
				node.SetAttributeValue(attrFile, filesValue);
			}
			
			node.SetAttributeValue(attrMemberId, apiItem.MemberId);
			// The flag is set when the type mentions "array" in any case and has no '|':
			// "Array<String>" sets it, "Array<String>|String" does not.
			if (apiItem.Type != null && !apiItem.Type.Contains("|") && apiItem.Type.ToLower().Contains(attrArray))
			{
				node.SetAttributeValue(attrArray, true);
			}

			var hidePropertyOf = apiItem.GetHidePropertyOfRecursively();
			if (hidePropertyOf)
			{
				node.SetAttributeValue(attrHidePropertyOf, hidePropertyOf);
			}

			if (apiItem.IsDeprecated)
			{
				node.SetAttributeValue(attrDeprecated, apiItem.IsDeprecated);
			}

			// Selectors are looked up only when an adapter was initialized, the item has an id and
			// NeedChangeName accepts the node's id; each attribute is written only when its
			// selector is found.
			if (SyntaxAdapter.Instance != null && !string.IsNullOrEmpty(apiItem.MemberId) && NeedChangeName(node))
			{
				if (SyntaxAdapter.Instance.GetAngularSelector(apiItem.MemberId) != null)
				{
					node.SetAttributeValue("angular", SyntaxAdapter.Instance.GetAngularSelector(apiItem.MemberId));
				}
				if (SyntaxAdapter.Instance.GetReactSelector(apiItem.MemberId) != null)
				{
					node.SetAttributeValue("react", SyntaxAdapter.Instance.GetReactSelector(apiItem.MemberId));
				}
				if (SyntaxAdapter.Instance.GetVueSelector(apiItem.MemberId) != null)
				{
					node.SetAttributeValue("vue", SyntaxAdapter.Instance.GetVueSelector(apiItem.MemberId));
				}
			}

			return node;
		}

		/// <summary>
		/// Decides from the node's id path. Ids outside "UI Components/" and any containing
		/// "/Methods" or "/Events" are rejected, and ids containing "/Configuration" are accepted.
		/// The rest are rejected at 3 or 4 segments, for example "UI Components/A/B" with 3, and
		/// accepted otherwise, for example "UI Components/A" with 2.
		/// </summary>
		private bool NeedChangeName(XElement node)
		{
			const string widgetPrefix = "UI Components/";
			string id = node.Attribute(attrId).Value;
			if (!id.StartsWith(widgetPrefix))
			{
				return false;
			}
			if (id.Contains("/Methods") || id.Contains("/Events"))
			{
				return false;
			}
			if (id.Contains("/Configuration"))
			{
				return true;
			}
			int slashCount = id.Split('/').Count();
			if (slashCount == 3 || slashCount == 4)
			{
				return false;
			}
	
			return true;
		}

		protected override ContentMapTypes GetMapType()
		{
			return ContentMapTypes.ApiReference;
		}

		protected override void ValidateNode(XDocument xmlContentMap, ref bool success)
		{
            List<XElement> nodesToCheck = new List<XElement>();
            IEnumerable<XElement> rootChilds = xmlContentMap.Element(elementArticles).Elements(elementArticle);
            var fileNodes = xmlContentMap.Descendants(elementArticle).Where(n => n.Attribute(attrFile) != null);
			foreach (var n in fileNodes)
			{
				// A top-level article or any child of one is skipped. Each parent is checked once,
				// and a failure clears success without stopping the scan.
				var parent = n.Parent;
				if (!nodesToCheck.Contains(parent) 
                    && !rootChilds.Contains(parent) 
                    && !rootChilds.Contains(n) )
                {
                    if (parent.Attribute(attrRoot) == null)
					{
						Log.Error("The '" + parent.Attribute(attrId).Value + "' id attribute has no root while has children");
						success = false;
					}
					nodesToCheck.Add(parent);
				}
			}
		}
	}
}
