/*
 * Static logging facade over NLog for one tool run, keeping counts of warnings and errors plus any
 * named counters. Start must run first. It points the log file and Readme.md at the artifacts
 * directory, installs the routing rules and starts the timer that Stop reads. Warn, Error and
 * Fatal raise the counters as they log. Stop writes a summary whose SUCCEEDED or FAILED verdict
 * depends on whether any error was counted, and returns that error count.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using NLog;
using NLog.Targets;

namespace DevExtreme.Infrastructure.Diagnostics {
    public class Log {
        const string README_LOGGER_ID = "Readme Logger";

        static string _areaName = "";
        static Stopwatch _timer;
        /// <summary>
        /// Size in bytes past which the log file is archived; with MaxArchiveFiles set to 1, only
        /// one archive is kept.
        /// </summary>
        static readonly int _archiveAboveSize = 1_000_000;
        static int _warnCount = 0;
        static int _errorsCount = 0;
        static readonly List<LogCounter> _customCounters = new List<LogCounter>();

        public static int countEmptyTopics = 0;
        public static int countEmptyDescriptions = 0;

        /// <summary>
        /// Whole rows are colored by level, while the word rules below color only matching words,
        /// so the SUCCEEDED or FAILED in Stop's summary gets its own color.
        /// </summary>
        static readonly ConsoleRowHighlightingRule highlightRuleWarn = new ConsoleRowHighlightingRule {
            Condition = NLog.Conditions.ConditionParser.ParseExpression("level == LogLevel.Warn"),
            ForegroundColor = ConsoleOutputColor.Yellow
        };

        static readonly ConsoleRowHighlightingRule highlightRuleError = new ConsoleRowHighlightingRule {
            Condition = NLog.Conditions.ConditionParser.ParseExpression("level == LogLevel.Error"),
            ForegroundColor = ConsoleOutputColor.DarkRed
        };

        static readonly ConsoleRowHighlightingRule highlightRuleFatal = new ConsoleRowHighlightingRule {
            Condition = NLog.Conditions.ConditionParser.ParseExpression("level == LogLevel.Fatal"),
            ForegroundColor = ConsoleOutputColor.White,
            BackgroundColor = ConsoleOutputColor.DarkRed
        };

        static readonly ConsoleWordHighlightingRule highlightRuleSucceeded = new ConsoleWordHighlightingRule {
            Text = "succeeded",
            WholeWords = true,
            IgnoreCase = true,
            ForegroundColor = ConsoleOutputColor.Green
        };

        static readonly ConsoleWordHighlightingRule highlightRuleSuccess = new ConsoleWordHighlightingRule {
            Text = "success",
            WholeWords = true,
            IgnoreCase = true,
            ForegroundColor = ConsoleOutputColor.Green
        };

        static readonly ConsoleWordHighlightingRule highlightRuleFail = new ConsoleWordHighlightingRule {
            Text = "fail",
            WholeWords = true,
            IgnoreCase = true,
            ForegroundColor = ConsoleOutputColor.DarkRed
        };

        static readonly ConsoleWordHighlightingRule highlightRuleFailed = new ConsoleWordHighlightingRule {
            Text = "failed",
            WholeWords = true,
            IgnoreCase = true,
            ForegroundColor = ConsoleOutputColor.DarkRed
        };

        static readonly ColoredConsoleTarget logConsole = new ColoredConsoleTarget("logconsole") {
            Layout = "[${processtime}] ${message}${onexception:${newline}${exception:format=tostring}}",
            WordHighlightingRules = {
                highlightRuleSuccess, highlightRuleSucceeded, highlightRuleFail, highlightRuleFailed
            },
            RowHighlightingRules = { highlightRuleWarn, highlightRuleError, highlightRuleFatal }
        };

        static readonly FileTarget logFile = new FileTarget("logfile") {
            Layout = "${shortdate} ${time} | ${level} | ${logger}${newline}${message}${onexception:${newline}${exception:format=tostring}}",
            FileName = AppContext.BaseDirectory + "/empty-log.txt",
            ArchiveAboveSize = _archiveAboveSize,
            MaxArchiveFiles = 1,
            ArchiveFileName = "internal-tools-log-archive.txt",
            KeepFileOpen = true
        };

        /// <summary>
        /// Deleted at startup and written with the bare message text only, so Readme.md holds just
        /// what Log.Readme sent.
        /// </summary>
        static readonly FileTarget readmeFile = new FileTarget("readme") {
            Layout = "${message}",
            DeleteOldFileOnStartup = true,
            KeepFileOpen = true
        };

        public const string LINE = "================================================================";
        public const string OPEN_TAG = "= = = = = = = = {0} = = = = = = = =";
        public const string CLOSE_TAG = "= = = = = = = = = = = = = = = = = = = = = = =";

        /// <summary>
        /// A second call is ignored once a non-empty area name is set, so the first caller's name
        /// and directories stay in force; an empty name leaves Start callable again.
        /// </summary>
        public static void Start(string areaName, string artifactsDir) {
            if(!String.IsNullOrEmpty(_areaName)) {
                return;
            }

            _areaName = areaName;

            string logDir = String.IsNullOrEmpty(artifactsDir) ? AppContext.BaseDirectory : artifactsDir;
            string logPath = System.IO.Path.Combine(logDir, "internal-tools-log.txt");
            logFile.FileName = logPath;
            readmeFile.FileName = System.IO.Path.Combine(logDir, "Readme.md");

            var config = new NLog.Config.LoggingConfiguration();
            // The file gets every level, the console gets Info through Fatal, and Readme.md gets
            // Info only from the Readme logger. The first two rules match any logger name, so
            // Readme messages also reach the file and the console.
            config.AddRuleForAllLevels(logFile);
            config.AddRule(LogLevel.Info, LogLevel.Fatal, logConsole);
            config.AddRuleForOneLevel(LogLevel.Info, readmeFile, README_LOGGER_ID);
            LogManager.Configuration = config;

            _timer = Stopwatch.StartNew();
            var sb = new StringBuilder();
            sb.AppendLine("\n" + LINE);
            sb.AppendLine(_areaName + " Started");
            sb.AppendLine("Path to log file: " + logPath);
            sb.AppendLine(LINE);
            // Messages go to a logger named after the area, which the file layout prints through
            // ${logger}.
            GetLogger().Info(sb.ToString());
        }

        /// <summary>
        /// Relies on Start having created the timer. Elapsed time is milliseconds divided by
        /// 1000.0, so 2500 ms prints 2.5 sec.
        /// </summary>
        public static int Stop() {
            _timer.Stop();
            var sb = new StringBuilder();
            sb.AppendLine("\n" + LINE);
            if(_errorsCount == 0) {
                sb.AppendLine("\n" + _areaName + " SUCCEEDED");
            } else {
                sb.AppendLine("\n" + _areaName + " FAILED");
            }

            if(_customCounters.Count > 0) {
                sb.AppendLine();
                foreach(var counter in _customCounters) {
                    sb.AppendLine(counter.ToString());
                }
            }

            sb.AppendLine();
            sb.AppendLine($"Warnings: { _warnCount }");
            sb.AppendLine($"Errors: { _errorsCount }");
            sb.AppendLine($"Ellapsed time: { _timer.ElapsedMilliseconds / 1000.0 } sec");
            GetLogger().Info(sb.ToString());
            return _errorsCount;
        }

        /// <summary>
        /// Counters are kept for the whole process and printed by Stop in creation order.
        /// </summary>
        public static LogCounter CreateCounter(string msg) {
            var newCounter = new LogCounter(msg);
            _customCounters.Add(newCounter);
            return newCounter;
        }

        public static void Info(string message) {
            GetLogger().Info(message);
        }

        public static void Debug(string message) {
            GetLogger().Debug(message);
        }

        /// <summary>
        /// Uses the fixed logger name that the Readme.md rule matches.
        /// </summary>
        public static void Readme(string message) {
            LogManager.GetLogger(README_LOGGER_ID).Info(message);
        }

        public static void Warn(string message) {
            Warn(null, message);
        }

        public static void Warn(Exception ex, string message) {
            GetLogger().Warn(ex, message);
            _warnCount++;
        }

        public static void Error(string message) {
            Error(null, message);
        }

        public static void Error(Exception ex, string message) {
            GetLogger().Error(ex, message);
            _errorsCount++;
        }

        /// <summary>
        /// Fatal counts toward the same error total as Error, so either one turns the final verdict
        /// into FAILED.
        /// </summary>
        public static void Fatal(Exception ex, string message = null) {
            GetLogger().Fatal(ex, message);
            _errorsCount++;
        }

        /// <summary>
        /// Before Start the area name is empty, so messages go to a logger with an empty name.
        /// </summary>
        private static NLog.Logger GetLogger() {
            return LogManager.GetLogger(_areaName ?? "");
        }
    }
}
