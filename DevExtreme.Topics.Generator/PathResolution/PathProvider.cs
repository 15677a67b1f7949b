/*
 * Maps the dotted full name of each documentation member to a Markdown file path, and records a
 * description file for each numbered subfolder it creates. Paths can be registered directly, then
 * filled in from the file system for properties whose owner folder already holds a "2 Fields"
 * directory, then generated for every remaining member the filter matches. Generation handles the
 * owner chain first, so an owner's path exists before its children are placed under the owner's
 * directory. Members with no owner land under the NewTopics folder of the API reference directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Text.RegularExpressions;
using DevExtreme.Declarations;
using DevExtreme.Topics.Generator.Infrastructure;
using static DevExtreme.Declarations.Patches;
using Log = DevExtreme.Infrastructure.Diagnostics.Log;

namespace DevExtreme.Topics.Generator.PathResolution
{
    public class PathProvider : IPathProvider
    {
        private const string NEW_DOCS_DIR = "NewTopics";

        /// <summary>
        /// Keyed by the member's full name joined with ".", the key every lookup here uses;
        /// registering a name again replaces its path.
        /// </summary>
        private readonly Dictionary<string, string> _paths;
        /// <summary>
        /// Description files, one per distinct subfolder path, e.g. ".../3 Methods/Methods.md".
        /// </summary>
        private readonly List<string> _dirFiles;

        private readonly string _newDocsPath;
        public readonly GeneratorFilter GeneratorFilter;

        public IReadOnlyDictionary<string, string> Paths => _paths;

        public IReadOnlyList<string> DirSpecialPaths => _dirFiles;

        public PathProvider(string apiReferenceDir)
        {
            _paths = new Dictionary<string, string>();
            _dirFiles = new List<string>();

            _newDocsPath = Path.Combine(apiReferenceDir, NEW_DOCS_DIR);
            GeneratorFilter = new GeneratorFilter();
        }

        public void RegisterPath(string memberName, string path)
        {
            _paths[memberName] = path;
        }

        public bool PathExists(HierarchicalMember member)
        {
            return _paths.ContainsKey(member.GetFullName("."));
        }

        public string GetPath(HierarchicalMember member)
        {
            string key = member.GetFullName(".");
            if (!_paths.ContainsKey(key))
            {
                return null;
            }
            else
            {
                return _paths[key];
            }
        }

        public void GuessMissingPathsByFs(IReadOnlyList<HierarchicalMember> allMembers, IFileSystem fs)
        {
            Log.Debug("Guessing missing paths by fs");
            foreach (HierarchicalMember member in
                allMembers.Where(m => !PathExists(m) && GeneratorFilter.IsMatch(m)))
            {
                if (member.Owner is not null && PathExists(member.Owner))
                {
                    // The directory of the owner's file, not the file itself, is scanned for
                    // subfolders.
                    var ownerPath = Path.GetDirectoryName(_paths[member.Owner.GetFullName(".")]);
                    // Enumerates the real file system, so the owner directory must exist; names go
                    // into a set for the lookup below.
                    var fileSystemEntries = fs.DirectoryInfo.New(ownerPath)
                        .EnumerateDirectories()
                        .Select(d => d.Name)
                        .ToHashSet();

                    // Only properties are placed this way; other members stay unset for
                    // GenerateMissingPaths.
                    if (fileSystemEntries.Contains("2 Fields") && member.MemberType == MemberType.Property)
                    {
                        _paths[member.GetFullName(".")] = Path.Combine(ownerPath, "2 Fields", GetFileName(member));
                    }
                }
            }
        }

        public void GenerateMissingPaths(IReadOnlyList<HierarchicalMember> allMembers)
        {
            Log.Debug("Generate missing paths");
            // Searches again after each step because GeneratePath can also fill in owners; every
            // step adds the member's key, so the loop ends once each matching member has one. Each
            // pass is a linear search, so the cost grows with the square of the member count.
            for (HierarchicalMember member = allMembers.FirstOrDefault(m => !PathExists(m) && GeneratorFilter.IsMatch(m)); member is not null; member = allMembers.FirstOrDefault(m => !PathExists(m) && GeneratorFilter.IsMatch(m)))
            {
                GeneratePath(member);
            }
        }

        /// <summary>
        /// Owners the filter rejects are skipped by climbing to theirs, so children attach to the
        /// nearest matching ancestor's directory, or to the root when the chain ends; a matching
        /// owner without a path gives null.
        /// </summary>
        private string GetOwnerPathOrRoot(HierarchicalMember member)
        {
            var owner = member.Owner;
            if (owner is null)
            {
                return _newDocsPath;
            }
            if (!GeneratorFilter.IsMatch(owner))
            {
                return GetOwnerPathOrRoot(owner);
            }
            string ownerFullName = owner.GetFullName(".");

            if (!_paths.ContainsKey(ownerFullName))
            {
                return null;
            }
            else
            {
                return Path.GetDirectoryName(_paths[ownerFullName]);
            }
        }

        private string GetOptionsPath(HierarchicalMember member)
        {
            var owner = GetOwningWidgetName(member);
            if(owner is null)
                return null;

            // Options members reuse the path registered under the owning widget's name; the
            // indexer throws if that name was never registered.
            return _paths[owner];
        }

        private void GeneratePath(HierarchicalMember member)
        {
            string memberFullName = member.GetFullName(".");
            // Generates the owner first so GetOwnerPathOrRoot finds its path; the recursion
            // repeats this up the chain.
            if (member.Owner is not null && GeneratorFilter.IsMatch(member.Owner) && !PathExists(member.Owner))
            {
                GeneratePath(member.Owner);
            }

            if (Declarations.Patches.IsOptionsMember(member))
            {
                _paths[memberFullName] = GetOptionsPath(member);
                return;
            }

            var ownerPath = GetOwnerPathOrRoot(member);
            var subfolder = GetSubfolder(member);

            // For example, method Foo under an owner at X/Owner/Owner.md goes to X/Owner/3
            // Methods/Foo.md when Foo has no nested members and its DocID count is not 1.
            var path = string.IsNullOrEmpty(subfolder) ? 
                Path.Combine(ownerPath, GetFileName(member)) : 
                Path.Combine(ownerPath, subfolder, GetFileName(member));
            _paths[memberFullName] = path;

            if (!string.IsNullOrEmpty(subfolder))
            {
                AddDirFile(ownerPath, subfolder);
            }
        }

        private void AddDirFile(string ownerPath, string subfolder)
        {
            // Takes the word after the leading number, so "3 Methods" gives "Methods.md"; a
            // subfolder without that pattern yields just ".md".
            var dirFileName = Regex.Match(subfolder, @"\d+ (?<name>\w+)").Groups["name"]?.ToString() + ".md";
            string filePath = Path.Combine(ownerPath, subfolder, dirFileName);
            if (!_dirFiles.Contains(filePath))
            {
                _dirFiles.Add(filePath);
            }
        }

        /// <summary>
        /// The first matching rule wins: members of an options owner go under "1 Configuration"
        /// even if they are methods or events.
        /// </summary>
        private string GetSubfolder(HierarchicalMember member)
        {
            if (member.Owner == null)
            {
                return string.Empty;
            }
            if (Declarations.Patches.IsOptionsMember(member.Owner))
            {
                return "1 Configuration";
            }
            if (member.MemberType == MemberType.Method)
            {
                return "3 Methods";
            }
            if (member.DocExt().IsEvent)
            {
                return "4 Events";
            }
            return string.Empty;
        }

        private string GetFileName(HierarchicalMember member)
        {
            // Top-level DocIDs and members with children get a folder of their own, e.g.
            // Foo/Foo.md, so their children can sit beside the file.
            bool nested = member.DocID.Count == 1 || member.NestedMembers.Count > 0;
            string fileName = $"{member.InternalName}.md";
            // A signature such as "on(a, b).md" becomes "on(a_b).md"; the folder name still uses
            // the raw name.
            if (fileName.Contains("("))
            {
                fileName = fileName.Replace(" ", "").Replace(",", "_");
            }
            return nested ? Path.Combine(member.InternalName, fileName) : fileName;
        }
    }

}
