/*
 * Runs four checks on one topic and gathers every message in a single StringBuilder: tags only in
 * the full description attribute, includes that exist with parsable JSON, image links to known
 * files, and no repeated tab within a code approach. When any message was added, the relative path
 * is appended and all of it is logged as one error. The static counters add up over all topics.
 */
namespace DevExtreme.Topics.Validation
{
	using Newtonsoft.Json.Linq;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Text;
	using System.Text.RegularExpressions;
	using DevExtreme.Infrastructure.Diagnostics;

	internal class TopicValidator
	{
		public static LogCounter TagsCounter = Log.CreateCounter("Topics with tag");
		public static LogCounter IncludeCounter = Log.CreateCounter("Includes in topics");
		public static LogCounter ImagesCounter = Log.CreateCounter("Images in topics");

		/// <summary>
		/// The alt text is optional, and the path stops at the first closing parenthesis.
		/// </summary>
		private static readonly Regex _imagesMdRegex = new Regex("!\\[(.+?)?\\]\\((?<path>.+?)\\)", RegexOptions.Compiled);
		/// <summary>
		/// Matches an optionally indented #include line; the optional "with {...}" part may span
		/// lines and ends at the first '}' that closes a line, e.g. "#include note-box with {
		/// \"a\": 1 }" gives name "note-box" and json "{ \"a\": 1 }".
		/// </summary>
		private static readonly Regex _includeRegex = new Regex("^( *)#include\\s*(?<name>[\\w-]*)(\\s*with\\s*(?<json>\\{(.|\\n)+?\\}) ?$)?", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);
		private static readonly Regex _tagsRegex = new Regex(@"\[tags\]((?<tags>).*)?", RegexOptions.IgnoreCase | RegexOptions.Compiled);
		private static Regex _codeTabRegex = new Regex("<!-- ?tab: (?<name>.+) ?-->", RegexOptions.Multiline | RegexOptions.Compiled);
		/// <summary>
		/// Each "##### Name" heading starts an approach whose code runs up to the next heading or
		/// "---"; Singleline lets the code span lines.
		/// </summary>
		private static Regex _approachBlockRegex = new Regex("#{5} (?<approach>\\w+)(?<code>.+?)(?=#{5}|-{3})", RegexOptions.Compiled | RegexOptions.Singleline);
		/// <summary>
		/// A block is delimited by two lines of four spaces and "---", and the match keeps both, so
		/// the last approach can end at the closing "---".
		/// </summary>
		private static Regex _codeBlockRegex = new Regex(@"\ {4}-{3}(?<block>.+?)\ {4}-{3}", RegexOptions.Compiled | RegexOptions.Singleline);

		private TopicFileAdapter _topic;

		public TopicValidator(TopicFileAdapter topic)
		{
			this._topic = topic;
		}

		public bool Validate()
		{
			var err = new StringBuilder();

			ValidateTags(this._topic.Attributes, err);
			ValidateIncludes(this._topic.FileContent, err);
			ValidateImages(this._topic.FileContent, err);
			ValidateCodeBlock(this._topic.FileContent, err);

			if (err.Length != 0)
			{
				err.AppendLine("Path: " + this.GetRelativePath());
				Log.Error(err.ToString());
			}

			return err.Length == 0;
		}

		private void ValidateCodeBlock(string content, StringBuilder err)
		{
			if (!_codeBlockRegex.IsMatch(content))
			{
				return;
			}

			// The tab names are rebuilt on each use, because the query is lazy.
			var codeBlocks = _codeBlockRegex.Matches(content).Cast<Match>().Select(match => match.Value);

			foreach (var block in codeBlocks)
			{
				var matches = _approachBlockRegex.Matches(block);

				foreach (var m in matches.Cast<Match>())
				{
					var tabs = _codeTabRegex.Matches(m.Groups["code"].Value).Cast<Match>().Select(match => match.Groups["name"].Value.Trim());
					// RemoveDuplicate leaves only the repeats, e.g. tabs [React, Vue, React,
					// React] minus [React, Vue] leave [React, React], reported as "React, React".
					if (RemoveDuplicate(tabs, tabs.Distinct()).Any())
					{
						var duplicateTabs = string.Join(", ", RemoveDuplicate(tabs, tabs.Distinct()));
						err.AppendLine($"Code example for {m.Groups["approach"].Value} contains duplicate tabs: {duplicateTabs}");
					}
				}
			}
		}

		private bool IsImages(string imagePath)
		{
			var ext = Path.GetExtension(imagePath).TrimStart('.');

			// The extension is compared after the lowercasing in ValidateImages; links with any
			// other extension are skipped, not reported.
			return ext == "png" || ext == "gif" || ext == "jpg" || ext == "mp4";
		}

		private void ValidateImages(string content, StringBuilder err)
		{
			if (!_imagesMdRegex.IsMatch(content))
			{
				return;
			}



			var images = _imagesMdRegex.Matches(content).Cast<Match>()
						.Select(match => match.Groups["path"].Value.TrimStart('/').ToLowerInvariant())
						.Where(IsImages)
						.Where(image => !image.Contains("{widgetname}") && !image.Contains("{widget-name}")); // exception for images from included topic with templates

			foreach (var image in images)
			{
				// A link "/images/Grid/Row.png" is checked as "images/grid/row.png" against the
				// list built by GetImages.
				if (!TopicValidateAdapter.Instance.Images.Contains(image))
				{
					err.AppendLine($"Image '/{image}' not exsist.");
				}
			}

			// This counts the links that were checked, not the missing ones.
			ImagesCounter.Inc(images.Count());
		}

		private void ValidateIncludes(string content, StringBuilder err)
		{
			if (!_includeRegex.IsMatch(content))
			{
				return;
			}

			var includeMatches = _includeRegex.Matches(content).Cast<Match>();

			foreach (var match in includeMatches)
			{
				var include = match.Groups["name"].Value;
				var json = match.Groups["json"].Value;

				// An include line with no name gives an empty name, which is reported as missing.
				if (!TopicValidateAdapter.Instance.Includes.Contains(include))
				{
					err.AppendLine($"Include {include} does not exist.");
				}

				if (!string.IsNullOrEmpty(json))
				{

					try
					{
						// Any parse exception only adds a message, so the other checks still run.
						JObject.Parse(json);
					}
					catch
					{
						err.AppendLine($"{include} is not valid json.");
					}
				}
			}

			IncludeCounter.Inc(includeMatches.Count());
		}

		private void ValidateTags(IDictionary<string, string> attributes, StringBuilder err)
		{
			var attributesWithTag = attributes.Where(topic => _tagsRegex.IsMatch(topic.Value)).Select(topic => topic.Key);

			// Every attribute other than the full description that holds "[tags]" gets its own
			// message.
			foreach (var attribute in attributesWithTag.Where(attribute => !attribute.Equals(TopicAdapterConstants.FULL_DESCRIPTION_KEY)))
			{
				err.AppendLine($"Attribute {attribute} contains [tags]. Tags must behave included in fullDescription.");
			}

			if (attributesWithTag.Any())
			{
				// This adds one per topic, however many attributes hold tags, and the full
				// description counts too.
				TagsCounter.Inc(1);
			}
		}

		private string GetRelativePath()
		{
			// Starting one character before the folder name keeps the leading separator, e.g.
			// "/repo/concepts/a.md" gives "/concepts/a.md".
			var startFrom = this._topic.FilePath.Contains("api-reference") ? this._topic.FilePath.IndexOf("api-reference") : this._topic.FilePath.IndexOf("concepts");
			return this._topic.FilePath.Substring(startFrom - 1);
		}

		/// <summary>
		/// Removes only the first occurrence of each value of second from a copy of first, so what
		/// is left are the extra occurrences.
		/// </summary>
		private IEnumerable<string> RemoveDuplicate(IEnumerable<string> first, IEnumerable<string> second)
		{
			var newList = first.ToList();
			foreach (var secondValue in second)
			{
				newList.Remove(secondValue);
			}
			return newList;
		}
	}
}
