namespace DevExtreme.Topics.Validation
{
	using System.Collections.Generic;
	using System.IO;
	using System.IO.Abstractions;
	using System.Linq;
	using DevExtreme.Infrastructure.Diagnostics;

	/// <summary>
	/// Holds one shared validation context: the docs root, the normalized paths of all files under
	/// its images folder and the names of include topics. Init replaces the static instance, and
	/// both lists are read in the constructor, so later file changes are not seen.
	/// </summary>
	public class TopicValidateAdapter
	{
		private IFileSystem _io;
		private static TopicValidateAdapter _instance;

		public string DocsPath { get; private set; }

		public IReadOnlyCollection<string> Images { get; private set; }

		public IReadOnlyCollection<string> Includes { get; private set; }

		public static TopicValidateAdapter Instance => _instance;

		private TopicValidateAdapter(string docsPath, IFileSystem? io)
		{
			this._io = io ?? new FileSystem();

			this.DocsPath = docsPath;

			this.Images = this.GetImages();
			this.Includes = this.GetIncludes();
		}

		public static void Init(string docsPath, IFileSystem? io = null)
		{
			io = io ?? new FileSystem();

			_instance = new TopicValidateAdapter(docsPath, io);
		}

		public bool ValidateTopic(TopicFileAdapter topic)
		{
			Log.Debug("Validate " + topic.FilePath + " topic");

			var validator = new TopicValidator(topic);

			return validator.Validate();
		}

		/// <summary>
		/// Turns each image path into the form ValidateImages builds from markdown links, e.g. docs
		/// root "/docs" and file "/docs/images/Grid/Row.PNG" give "/images/Grid/Row.PNG", then
		/// "images/Grid/Row.PNG", then "images/grid/row.png".
		/// </summary>
		private IReadOnlyCollection<string> GetImages()
		{
			var path = Path.Combine(this.DocsPath, "images");

			return this._io.Directory.GetFiles(path, "*", SearchOption.AllDirectories)
										.Select(imagePath => imagePath.Replace(DocsPath, string.Empty).TrimStart(Path.DirectorySeparatorChar).Replace('\\', '/').ToLowerInvariant())
										.ToArray();
		}

		/// <summary>
		/// Only the top level of includes is read, and names keep their case, so lookups in
		/// ValidateIncludes are case-sensitive.
		/// </summary>
		private IReadOnlyCollection<string> GetIncludes()
		{
			var path = Path.Combine(this.DocsPath, "includes");

			return this._io.Directory.GetFiles(path, "*.md")
										.Select(filePath => Path.GetFileNameWithoutExtension(filePath))
										.ToArray();
		}
	}
}
