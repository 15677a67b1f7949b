/*
 * Process-wide, lazily created map from API member id to its raw item. ApiContentMapCreator fills
 * it while reading files, and ApiContentMapTransformer reads it while resolving inherits.
 */
using System;
using System.Collections.Generic;
using DevExtreme.WebSite.ContentMapCreator.ContentMapItems;

namespace DevExtreme.WebSite.ContentMapCreator
{
	public class ItemsRegistry
	{
		private static ItemsRegistry instance;
		private Dictionary<string, ApiContentMapItem> items;

		private ItemsRegistry()
		{
			items = new Dictionary<string, ApiContentMapItem>();
		}

		public static ItemsRegistry Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new ItemsRegistry();
				}

				return instance;
			}
		}

		public void AddItem(string key, ApiContentMapItem item)
		{
			// Ids must be unique; a repeat throws instead of overwriting.
			if (items.ContainsKey(key))
				throw new Exception($"Item with the {key} key already exists");

			items.Add(key, item);
		}

		public bool Exists(string key)
		{
			return items.ContainsKey(key);
		}

		public ApiContentMapItem GetItem(string key)
		{
			// The indexer throws KeyNotFoundException for a missing key, so callers check Exists
			// first.
			return items[key];
		}

		public void Clear()
		{
			items.Clear();
		}
	}
}
