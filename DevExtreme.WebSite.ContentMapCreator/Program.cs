/*
 * Runs the tool: reads the workspace and config from the arguments, then builds the API-reference
 * map and then the how-to map. Each map is made by walking its docs subfolder into an item tree,
 * turning that tree into XML, validating it and saving it next to the docs. Everything runs inside
 * a logging session whose Stop result is the exit code.
 */
using System;
using System.Diagnostics;
using System.IO;
using DevExtreme.Infrastructure.Cli;
using DevExtreme.Infrastructure.Diagnostics;
using System.IO.Abstractions;
using DevExtreme.WebSite.ContentMapCreator.Syntax;

namespace DevExtreme.WebSite.ContentMapCreator
{
	class Program
	{
		static int Main(string[] args)
		{
			var workspace = new Workspace(args);
			Log.Start("Content map creation", workspace.ArtifactsDir);
			try
			{
				MainCore(ProgramConfig.Create(workspace));
			}
			catch (Exception ex) when (!Debugger.IsAttached)
			{
				Log.Fatal(ex, null);
			}
			return Log.Stop();
		}

		private static void MainCore(ProgramConfig programConfig)
		{
			IFileSystem io = new FileSystem();
			// Syntax data must be loaded before the API map is serialized, because that generator
			// reads framework selectors from SyntaxAdapter.Instance.
			SyntaxAdapter.Init(programConfig.SyntaxDataPath, null);
			GenerateContentMap(programConfig.DocsPath, programConfig.DocsVersion, ContentMapTypes.ApiReference, io);
			GenerateContentMap(programConfig.DocsPath, programConfig.DocsVersion, ContentMapTypes.Howto, io);
		}

		private static void GenerateContentMap(string docsPath, string version, ContentMapTypes contentMapType, IFileSystem io)
		{
			Log.Info(string.Format("Generate {0} content map", contentMapType));

			var creator = GetContentMapCreator(contentMapType, io);
			var xmlGenerator = GetXmlGenerator(contentMapType, io);

			// Example: with docs "/d", the API map reads "/d/api-reference" and writes
			// "/d/JS-ApiReference.xml".
			var sourcePath = Path.Combine(docsPath, GetSubfolderName(contentMapType));
			var rootItem = creator.CreateContentMap(sourcePath);

			var xmlContentMap = xmlGenerator.CreateXmlContentMap(rootItem, sourcePath, version);
			xmlGenerator.Validation(xmlContentMap);
			xmlContentMap.Save(string.Format("{0}{1}{2}", docsPath, Path.DirectorySeparatorChar, GetXmlName(contentMapType)));
			
		}

		/// <summary>
		/// The how-to map uses the base creator unchanged; any other type throws, as in the three
		/// lookups below.
		/// </summary>
		private static ContentMapCreator GetContentMapCreator(ContentMapTypes type, IFileSystem io)
		{
			switch (type)
			{
				case ContentMapTypes.ApiReference:
					return new ApiContentMapCreator(io);
				case ContentMapTypes.Howto:
					return new ContentMapCreator(io);
				default:
					throw new Exception(string.Format("Unknown content map type: {0}", type));
			}
		}

		private static XmlContentMapGenerator GetXmlGenerator(ContentMapTypes type, IFileSystem io)
		{
			switch (type)
			{
				case ContentMapTypes.ApiReference:
					return new ApiXmlContentMapGenerator(io);
				case ContentMapTypes.Howto:
					return new HowToXmlContentMapGenerator(io);
				default:
					throw new Exception(string.Format("Unknown content map type: {0}", type));
			}
		}

		private static string GetXmlName(ContentMapTypes type)
		{
			string docName;
			switch (type)
			{
				case ContentMapTypes.ApiReference:
					docName = "ApiReference";
					break;
				case ContentMapTypes.Howto:
					docName = "Howto";
					break;
				default:
					throw new Exception(string.Format("Unknown content map type: {0}", type));
			}
			return $"JS-{docName}.xml";
		}

		private static string GetSubfolderName(ContentMapTypes type)
		{
			switch (type)
			{
				case ContentMapTypes.ApiReference:
					return "api-reference";
				case ContentMapTypes.Howto:
					return "concepts";
				default:
					throw new Exception(string.Format("Unknown content map type: {0}", type));
			}
		}
	}
}
