/*
 * Walks a docs folder tree depth-first and turns it into a tree of content map items. Files become
 * leaves, folders become items with children, and a file whose name matches its folder's name
 * stands for the folder itself. Names lose their leading order index, while SortedName keeps the
 * raw name. Subclasses change the item type, the per-file parsing and the final pass through the
 * virtual hooks; CreateContentMap must be the entry point, since it sets the root used for
 * relative paths.
 */
using System.IO.Abstractions;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using DevExtreme.WebSite.ContentMapCreator.ContentMapItems;

namespace DevExtreme.WebSite.ContentMapCreator
{
	public class ContentMapCreator
	{
		protected IFileSystem Io;
		protected string DocsRootFolder;
		protected ContentMapTypes ContentMapType;

		private static readonly Regex tagRegex = new Regex(@"\[tags\](?<tags>.*)", RegexOptions.Compiled);

		public ContentMapCreator(IFileSystem io)
		{
			Io = io;
			ContentMapType = ContentMapTypes.Howto;
		}

		/// <summary>
		/// Creates content map from docs folder
		/// </summary>
		/// <param name="docsRoot">Docs root folder</param>
		public IContentMapItem CreateContentMap(string docsRoot)
		{
			DocsRootFolder = docsRoot;

			var rootItem = CreateItemFromFolder(DocsRootFolder);
			return PostProcess(rootItem);
		}

		private IContentMapItem CreateItemFromFolder(string folder)
		{
			IContentMapItem item = null;
			
			var folderName = Path.GetFileName(folder);
			var strippedFolderName = StripOrderIndex(folderName);

			var children = new List<IContentMapItem>();

			foreach (var file in Io.Directory.EnumerateFiles(folder))
			{
				var fileItem = CreateItemFromFile(file);
				// Example: folder "05 Guides" and file "10 Guides.md" both strip to "Guides", so
				// that file becomes the folder's item. If several files match, the last one
				// enumerated wins, and the earlier ones are not kept as children.
				if (fileItem.Name.Equals(strippedFolderName, System.StringComparison.InvariantCultureIgnoreCase))
				{
					item = fileItem;
					item.SortedName = folderName;
					item.HasRootFile = true;
				}
				else
				{
					children.Add(fileItem);
				}
			}

			// Children list files first, then subfolders, each in enumeration order.
			foreach (var childFolder in Io.Directory.EnumerateDirectories(folder))
			{
				children.Add(CreateItemFromFolder(childFolder));
			}

			if (item == null)
				item = CreateFolderItemWithoutFile(folder);

			item.Children = children;
			
			return item;
		}

		protected virtual IContentMapItem CreateFolderItemWithoutFile(string folder)
		{
			var folderName = Path.GetFileName(folder);
			var strippedFolderName = StripOrderIndex(folderName);

			var item = CreateContentMapItem();
			item.Name = strippedFolderName;
			item.SortedName = folderName;

			return item;
		}

		private IContentMapItem CreateItemFromFile(string file)
		{
			var fileName = Path.GetFileNameWithoutExtension(file);

			var item = CreateContentMapItem();
			item.SortedName = fileName;
			item.Name = StripOrderIndex(fileName);
			// Makes the path relative: root "/docs/api" and file "/docs/api/a/b.md" give "a/b.md".
			item.File = file.Substring(DocsRootFolder.Length).TrimStart(Path.DirectorySeparatorChar);

			var fileText = Io.File.ReadAllText(file);
			ProcessFile(fileText, item);

			return item;
		}

		protected virtual void ProcessFile(string fileText, IContentMapItem item)
		{
			// Only the first "[tags]" match counts, and it captures the rest of that line; "[tags]
			// a, b " becomes "a,b".
			var tagMatch = tagRegex.Match(fileText);

			var tags = tagMatch.Success ? tagMatch.Groups["tags"].Value : null;
			if (tags != null)
			{
				item.Tags = tags.Replace(", ", ",").Trim();
			}
		}

		protected virtual IContentMapItem CreateContentMapItem()
		{
			return new ContentMapItem();
		}

		protected virtual IContentMapItem PostProcess(IContentMapItem rootItem)
		{
			return rootItem;
		}

		private static string StripOrderIndex(string pathItem)
		{
			// see documentation for ~Topic class
			var reOrderPrefix = new Regex(@"^[a-z]{0,2}\d{0,3}\s(.*)");
			return reOrderPrefix.Replace(pathItem, "$1");
		}
	}
}
