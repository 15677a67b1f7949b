/*
 * Turns the raw API tree into the published tree: each item is copied, and members pulled in
 * through "inherits" ids are merged into the copy. Children are matched by name, so inherited and
 * own members combine. Transform copies a subtree; ExtendItem merges an inherited raw item into an
 * existing copy and calls back into Transform for children the copy lacks. The inheritor passed
 * through both decides which "propertyOf" members survive. Inherited items are looked up in
 * ItemsRegistry, so all topics must be registered first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExtreme.WebSite.ContentMapCreator.ContentMapItems;
using DevExtreme.Infrastructure.Diagnostics;

namespace DevExtreme.WebSite.ContentMapCreator
{
	public class ApiContentMapTransformer
	{
		public void ExtendItem(ApiContentMapItem targetItem, ApiContentMapItem rawItem)
		{
			ExtendItem(targetItem, rawItem, targetItem);
		}

		public void ExtendItem(ApiContentMapItem targetItem, ApiContentMapItem rawItem, ApiContentMapItem inheritor)
		{						
			if (!string.IsNullOrEmpty(rawItem.File))
			{
				// Inserting at the front keeps the item's own file, which Transform adds first, at
				// the end of Files, after every inherited file.
				targetItem.Files.Insert(0, rawItem.File);
				targetItem.HasRootFile = targetItem.HasRootFile || rawItem.HasRootFile;
			}

			if (targetItem.MemberId == null)
			{
				targetItem.MemberId = rawItem.MemberId;
			}

			foreach (var child in rawItem.Children)
			{
				// Names match case-insensitively; two same-named target children would make
				// SingleOrDefault throw.
				var targetChild = (ApiContentMapItem)targetItem.Children.SingleOrDefault(
					c => c.Name.Equals(child.Name, StringComparison.InvariantCultureIgnoreCase));
				if (targetChild == null)
				{
					var transformedItem = Transform((ApiContentMapItem)child, targetItem, inheritor);
					if (transformedItem != null)
					{
						targetItem.Children.Add(transformedItem);
					}					
				}
				else
				{
					ExtendItem(targetChild, (ApiContentMapItem)child, inheritor);
				}
			}

			// The inherited item's own inherits are followed too, still on behalf of the same
			// inheritor, so a chain A to B to C merges C into A.
			foreach (var inheritedItem in GetInheritedItems(rawItem))
			{
				ExtendItem(targetItem, inheritedItem, inheritor);
			}
		}

		/// <summary>
		/// Transforms a raw item into the content map view. Drops items that are properties of other members, links inherited items
		/// </summary>
		public ApiContentMapItem Transform(ApiContentMapItem rawItem)
		{
			return Transform(rawItem, null, null);
		}

		public ApiContentMapItem Transform(ApiContentMapItem rawItem, ApiContentMapItem parent, ApiContentMapItem inheritor)
		{
			// Example: PropertyOf "X,Y" with inheritor id "Z" drops the item unless Z has
			// InheritAll, while inheritor "y" keeps it. Transform(rawItem) passes a null
			// inheritor, so the raw tree's own items are never dropped; only members brought in
			// through ExtendItem can be.
			if (!string.IsNullOrEmpty(rawItem.PropertyOf)
				&& inheritor != null // we cannot see property of if one overrides the item. does not work for one property only
				&& !rawItem.PropertyOf
					.Split(',', StringSplitOptions.RemoveEmptyEntries)
					.Any(p => p.Equals(inheritor.MemberId, StringComparison.InvariantCultureIgnoreCase))
				&& !inheritor.InheritAll)
			{
				return null;
			}

			var returnedContentMapItem = new ApiContentMapItem
			{
				Name = rawItem.Name,
				Type = rawItem.Type,
				MemberId = rawItem.MemberId,
				SortedName = rawItem.SortedName,
				Visibility = rawItem.Visibility,				
				InheritAll = rawItem.InheritAll,
				HasRootFile = rawItem.HasRootFile,
				Tags = rawItem.Tags,
				IsDeprecated = rawItem.IsDeprecated,
				PropertyOf = rawItem.PropertyOf,
				HidePropertyOf = rawItem.HidePropertyOf,
				Parent = parent,
				IsOverride = rawItem.IsOverride,
				Files = new List<string>()
			};

			if (!string.IsNullOrEmpty(rawItem.File))
			{
				returnedContentMapItem.Files.Add(rawItem.File);
			}

			// Children get the new copy as parent and keep the same inheritor; null results are
			// dropped.
			returnedContentMapItem.Children = rawItem.Children
				.Select(r => Transform((ApiContentMapItem)r, returnedContentMapItem, inheritor))
				.Where(r => r != null)
				.ToList<IContentMapItem>();

			foreach (var inheritedItem in GetInheritedItems(rawItem))
			{
				// The copy becomes the inheritor for its own inherits list, so propertyOf checks
				// beneath it compare against this item's id.
				ExtendItem(returnedContentMapItem, inheritedItem, returnedContentMapItem);
			}

			return returnedContentMapItem;
		}

		public ApiContentMapItem[] GetInheritedItems(ApiContentMapItem rawItem)
		{
			// Every file must be parsed before Transform runs; an id that no topic defines is
			// reported and skipped.
			return string.IsNullOrEmpty(rawItem.Inherits)
				? new ApiContentMapItem[] { }
				: rawItem.Inherits
					.Split(',', StringSplitOptions.RemoveEmptyEntries)
					.Where(i => ItemsRegistry.Instance.Exists(i) || LogUnknownInherits(rawItem, i))
					.Select((i) => ItemsRegistry.Instance.GetItem(i))
					.ToArray();
		}

		/// <summary>
		/// Returns false, so inside the Where an unknown id is logged and then filtered out, while
		/// a known id short-circuits past this call.
		/// </summary>
		private static bool LogUnknownInherits(ApiContentMapItem rawItem, string id)
		{
			Log.Error($"'{rawItem.MemberId}' inherits '{id}', which no topic defines");
			return false;
		}
	}
}
