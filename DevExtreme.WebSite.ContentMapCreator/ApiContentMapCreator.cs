/*
 * Builds the API-reference item tree by reusing the base folder walk with ApiContentMapItem
 * objects in place of plain items. It reads each file's topic attributes into item fields and
 * registers every item that declares an id in the shared ItemsRegistry. Registration happens
 * during the walk, so by the time PostProcess hands the root to ApiContentMapTransformer, any id
 * named in an "inherits" list that some topic defines can be resolved.
 */
using System.IO.Abstractions;
using System.Linq;
using DevExtreme.Topics;
using DevExtreme.WebSite.ContentMapCreator.ContentMapItems;

namespace DevExtreme.WebSite.ContentMapCreator
{
	public class ApiContentMapCreator : ContentMapCreator
	{
		private readonly TopicParser _topicParser;
		
		public ApiContentMapCreator(IFileSystem io) : base(io)
		{
			this.ContentMapType = ContentMapTypes.ApiReference;
			_topicParser = new TopicParser();
		}

		protected override IContentMapItem CreateFolderItemWithoutFile(string folder)
		{
			var mapItem = base.CreateFolderItemWithoutFile(folder);
			
			// Only a folder literally named "_hidden" that has no matching topic file is marked
			// hidden here.
			if (mapItem.Name == "_hidden")
				((ApiContentMapItem)mapItem).Visibility = ItemVisibility.Hidden;

			return mapItem;
		}

		protected override void ProcessFile(string fileText, IContentMapItem rawItem)
		{
			var item = (ApiContentMapItem)rawItem;
			base.ProcessFile(fileText, item);

			var attributes = _topicParser.GetAttributes(fileText);
			// When no attribute matches, FirstOrDefault yields a default pair whose Value is null,
			// so text fields stay null and the "!= null" flag checks become false.
			item.Inherits = attributes.FirstOrDefault(i => i.Key == "inherits" || i.Key == "inheritsType").Value;
			item.PropertyOf = attributes.FirstOrDefault(i => i.Key == "propertyOf").Value;
			item.Type = attributes.FirstOrDefault(i => i.Key == "type").Value;
			item.InheritAll = attributes.FirstOrDefault(i => i.Key == "inheritAll").Value != null;
			item.HidePropertyOf = attributes.FirstOrDefault(i => i.Key == "hidePropertyOf").Value != null;
			item.IsDeprecated = attributes.FirstOrDefault(i => i.Key == "dep" || i.Key == "deprecated").Value != null;
			item.Visibility = GetVisibility(attributes.FirstOrDefault(i => i.Key == "hidden").Value);
			item.MemberId = attributes.FirstOrDefault(i => i.Key == "id").Value;
			item.IsOverride = attributes.ContainsKey("override");

			// A repeated id makes AddItem throw, which ends the run.
			if (item.MemberId != null)
				ItemsRegistry.Instance.AddItem(item.MemberId, item);
		}

		protected override IContentMapItem PostProcess(IContentMapItem rootItem)
		{
			rootItem = base.PostProcess(rootItem);
			var transformer = new ApiContentMapTransformer();
			rootItem = transformer.Transform(rootItem as ApiContentMapItem);			
			return rootItem;
		}

		protected override IContentMapItem CreateContentMapItem()
		{
			return new ApiContentMapItem();
		}

		/// <summary>
		/// An empty value counts as hidden, the same as "true". A null value, meaning the attribute
		/// is absent, or any other text gives Undefined.
		/// </summary>
		static ItemVisibility GetVisibility(string hiddenValue)
		{
			switch (hiddenValue)
			{
				case "true":
				case "":
					return ItemVisibility.Hidden;
				case "false":
					return ItemVisibility.Visible;
				default:
					return ItemVisibility.Undefined;
			}
		}
	}
}
