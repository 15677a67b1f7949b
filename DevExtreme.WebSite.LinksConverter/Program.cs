/*
 * Entry point: builds the configuration from the command-line workspace, runs the conversion, then
 * saves the broken and resolved link logs before returning the code from Log.Stop. Process
 * initializes ArticlesProvider first, because topic loading and link conversion query it. It then
 * converts every topic's links and rewrites the topic files unless validation mode is on.
 */
using DevExtreme.Infrastructure.Cli;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.WebSite.LinksConverter.ArticleHelper;
using DevExtreme.WebSite.LinksConverter.LinkHelper;
using DevExtreme.WebSite.LinksConverter.LinkHelper.LinkLog;
using DevExtreme.WebSite.LinksConverter.TopicHelper;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace DevExtreme.WebSite.LinksConverter
{
    class Program
    {
        static int Main(string[] args)
        {
            Workspace workspace = new Workspace(args);
            Log.Start("LinksConverter", workspace.ArtifactsDir);

            ProgramConfig config = ProgramConfig.Create(workspace);

            try
            {
                MainCore(config);
            }
            catch (Exception error) when (!Debugger.IsAttached)
            {
                Log.Fatal(error);
            }

            // Logs are saved even after a failure, so partial results are kept.
            BrokenLinks.Instance.Save(config.BrokenLinksFile);
            ResolvedLinks.Instance.Save(config.ResolvedLinksFile);

            return Log.Stop();
        }

        static void MainCore(in ProgramConfig config)
        {
            Process(config.DocsPath, config.ContentMapPath, config.Validation);
        }

        public static void Process(string documentationPath, string contentMapPath, bool validation)
        {
            LogCounter countLinks = Log.CreateCounter("Links count");
            LogCounter countTopics = Log.CreateCounter("Topic parsed");

            Log.Info("Parse articles");
            // Must run before TopicList, whose ApiTopic.Load checks ids against ArticlesProvider.
            ArticlesProvider.Initialize(contentMapPath);

            Log.Info("Load topic content");
            TopicList topicList = new TopicList(documentationPath);

            Log.Info("Convert links");
            foreach (ApiTopic topic in topicList.Topics)
            {
                countTopics.Inc();

                Log.Debug($"Topics #{countTopics.Value:0000} parsed links");
                // Every thousandth topic logs a range, e.g. at 2000 it logs "1001-2000".
                if (countTopics.Value % 1000 == 0)
                {
                    Log.Info($"Topics #{countTopics.Value - 999:0000}-{countTopics.Value:0000} parsed links");
                }

                // ToArray converts every link before any save, so the log and cache side effects
                // also occur in validation mode. The result is null when a topic has no content or
                // no links.
                var parsedAndFilteredLinks = topic.ParseLinks()?.Select(rawLink => rawLink.Convert()).ToArray();

                if (parsedAndFilteredLinks == null)
                {
                    continue;
                }

                countLinks.Inc(parsedAndFilteredLinks.Count());

                if (!validation)
                {
                    topic.Save(parsedAndFilteredLinks);
                }
            }
        }
    }
}
