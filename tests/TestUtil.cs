using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NLog;
using NLog.Targets;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DocTools.Tests {
    /// <summary>
    /// A temp folder with files written from (relative path, text) pairs; deleted on dispose.
    /// </summary>
    sealed class TempTree : IDisposable {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "doctools-" + Guid.NewGuid().ToString("N"));

        public TempTree(params (string path, string text)[] files) {
            Directory.CreateDirectory(Root);
            foreach (var (path, text) in files)
                Write(path, text);
        }

        public string this[string relPath] => Path.Combine(Root, relPath);

        public void Write(string relPath, string text) {
            Directory.CreateDirectory(Path.GetDirectoryName(this[relPath]));
            File.WriteAllText(this[relPath], text);
        }

        public string Read(string relPath) => File.ReadAllText(this[relPath]);

        public void Dispose() => Directory.Delete(Root, true);
    }

    /// <summary>
    /// Routes the tools' log into memory, so a test can see what a run reported.
    /// </summary>
    sealed class LogCapture {
        readonly MemoryTarget _target = new MemoryTarget { Layout = "${level}|${message} ${exception}" };

        public LogCapture() {
            var config = new NLog.Config.LoggingConfiguration();
            config.AddRuleForAllLevels(_target);
            LogManager.Configuration = config;
        }

        public IReadOnlyList<string> Errors => _target.Logs.Where(l => l.StartsWith("Error|") || l.StartsWith("Fatal|")).ToList();

        public IReadOnlyList<string> All => _target.Logs.ToList();
    }
}
