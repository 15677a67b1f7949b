/*
 * Maps documentation ids to one framework's selector names, with lowercase keys.
 */
using System;
using System.Collections.Generic;
using DevExtreme.Declarations;

namespace DevExtreme.WebSite.ContentMapCreator.Syntax
{
	class SyntaxProvider
	{
		private SortedDictionary<string, string> _names = new SortedDictionary<string, string>();

		public void SetName(string docId, string selector)
		{
			if(docId == null || selector == null) return;
			// Stored keys are normalized by Patches.FormatOptionsNamePart and then lowercased,
			// while GetName only lowercases. If a key repeats, the first selector is kept.
			var key = Patches.FormatOptionsNamePart(docId).ToLower();
			if(!_names.ContainsKey(key)) _names.Add(key, selector);
		}

		public string GetName(string docId)
		{
			var key = docId.ToLower();
			if(_names.ContainsKey(key)) return _names[key];
			else return null;
		}
	}
}
