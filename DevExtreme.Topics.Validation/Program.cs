/*
 * Loads every markdown topic under the API reference directory and the concepts folder of the docs
 * path, then checks each one through a shared validator context. Main builds a workspace from the
 * command-line args, runs the work between Log.Start and Log.Stop, and returns the value of
 * Log.Stop as the exit code.
 */
using DevExtreme.Topics.Validation;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Diagnostics;
using System.Linq;
using DevExtreme.Infrastructure.Cli;
using DevExtreme.Infrastructure.Diagnostics;

namespace DevExtreme.Topics.Validation
{
	public class Program
	{
		static int Main(string[] args)
		{
			var workspace = new Workspace(args);

			Log.Start("Start validation documentation", workspace.ArtifactsDir);

			try
			{
				var programConfig = ProgramConfig.Create(workspace);

				MainCore(programConfig);
			}
			catch (Exception ex) when (!Debugger.IsAttached)
			{
				Log.Fatal(ex);
			}

			return Log.Stop();
		}

		private static IEnumerable<TopicFileAdapter> GetTopics(string path, IFileSystem io)
		{
			return io.Directory.GetFiles(path, "*.md", SearchOption.AllDirectories).Select(filePath => TopicFileAdapter.LoadFile(io, filePath));
		}

		private static void MainCore(ProgramConfig programConfig, IFileSystem? io = null)
		{
			io = io ?? new FileSystem();

			Log.Info("Load topics");
			// API reference topics are loaded first, then the ones under DocsPath/concepts.
			// AddRange enumerates the lazy GetTopics query and reads every file.
			var topics = new List<TopicFileAdapter>();
			topics.AddRange(GetTopics(programConfig.ApiReferenceDir, io));
			topics.AddRange(GetTopics(Path.Combine(programConfig.DocsPath, "concepts"), io));

			ValidateTopics(programConfig.DocsPath, topics, io);
		}

		public static void ValidateTopics(string docsPath, IEnumerable<TopicFileAdapter> topics, IFileSystem? io = null)
		{
			Log.Info("Validate topics");

			// Must run before the loop, because ValidateTopic reads the image and include lists
			// that Init builds from docsPath.
			TopicValidateAdapter.Init(docsPath, io);

			foreach (var topic in topics)
			{
				// The bool result is ignored here; failures surface only through Log.Error.
				TopicValidateAdapter.Instance.ValidateTopic(topic);
			}
		}
	}
}
