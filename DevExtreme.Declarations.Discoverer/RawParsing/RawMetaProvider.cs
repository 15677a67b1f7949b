/*
 * Builds DeclarationsMeta from the .js files under a root directory, optionally placing the
 * members of an existing DeclarationsMeta first and reusing its types. Files are enumerated
 * recursively through the IFileSystem abstraction, with an optional exclude pattern passed along.
 * Each file is read and handed to RawAttrsDiscoverer, and each discovered block becomes a
 * MemberMeta carrying its attributes, location and a namespace taken from the file's first
 * subdirectory. The member sequence is lazy: files are read, counted and logged only as the caller
 * enumerates it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Text.RegularExpressions;
using DevExtreme.Declarations.MetaDataModel;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.Declarations.Discoverer.RawParsing
{
    public class RawMetaProvider: IRawMetaProvider
    {
        private readonly RawAttrsDiscoverer _attrsDiscoverer;
        private readonly string _rootDir;
        private readonly IFileSystem _io;
        private readonly IEnumerable<MemberMeta> _extraMembers;
        private readonly IReadOnlyDictionary<string, TypeMeta> _types;
        private readonly Regex _exclude;

        public RawMetaProvider(string rootDir, IFileSystem io, DeclarationsMeta rawMeta = null, Regex exclude = null)
        {
            _rootDir = rootDir;
            _io = io;
            // Without rawMeta there are no extra members, and the type map is empty rather than
            // null.
            _extraMembers = rawMeta?.Members;
            _types = rawMeta?.Types ?? new Dictionary<string, TypeMeta>();
            _attrsDiscoverer = new RawAttrsDiscoverer();
            _exclude = exclude;
        }

        public DeclarationsMeta GetRawMetaData()
        {
            // Extra members come first, followed by those found on disk.
            return new DeclarationsMeta(
                _extraMembers == null ? GetRawMetaDataCore() : _extraMembers.Concat(GetRawMetaDataCore()),
                _types);
        }

        private IEnumerable<MemberMeta> GetRawMetaDataCore()
        {
            Log.Info($"Searching for members in '{_rootDir}'");
            // The counters advance only as the lazy sequence is consumed, so their totals reflect
            // how far the caller enumerated.
            var searchedCounter = Log.CreateCounter("Files searched");
            var discoveredCounter = Log.CreateCounter("Members discovered");
            foreach (var file in _io.Directory.EnumerateFiles(_rootDir, "*.js", SearchOption.AllDirectories, _exclude))
            {
                var filePath = GetEnsuredFilePath(file);
                if (filePath == null)
                {
                    continue;
                }

                searchedCounter.Inc();
                var membersCount = 0;
                foreach (var member in ParseFile(filePath, _rootDir))
                {
                    membersCount += 1;
                    discoveredCounter.Inc();
                    yield return member;
                }

                if (membersCount > 0)
                {
                    Log.Debug($"{membersCount} members found in {filePath}");
                }
            }
        }

        private IEnumerable<MemberMeta> ParseFile(string filePath, string rootDirPath)
        {
            // ReadAllText and GetNamespace run here inside the try, so an unreadable file or one
            // outside the root is logged and yields no members. The Discover and Select steps are
            // lazy and run later, while the caller enumerates.
            try
            {
                var relFilePath = PathHelper.GetRelativePath(filePath, rootDirPath);
                var fileNamespace = GetNamespace(rootDirPath, filePath);
                
                return _attrsDiscoverer.Discover(_io.File.ReadAllText(filePath), relFilePath)
                    .Select(e => new MemberMeta(
                        e.attrs, 
                        e.fileLocation,
                        fileNamespace)
                        );
            }
            catch (Exception e)
            {
                Log.Warn(e, $"Parsing failed: '{filePath}'");
                return Enumerable.Empty<MemberMeta>();
            }
        }

        private string GetEnsuredFilePath(string path)
        {
            // Trailing separators are trimmed before the existence check; an entry that trims to
            // nothing or does not exist as a file is skipped with an info message.
            var filePath = path.TrimEnd(_io.Path.DirectorySeparatorChar, _io.Path.AltDirectorySeparatorChar);
            if (string.IsNullOrEmpty(filePath))
            {
                Log.Info(" File name is null or empty");
                return null;
            }

            if (!_io.File.Exists(filePath))
            {
                Log.Info($" File does not exist: '{filePath}'");
                return null;
            }

            return filePath;
        }

        private string GetNamespace(string rootDirPath, string filePath)
        {
            // Files outside the root throw, and ParseFile turns that into a warning and no
            // members.
            if (!filePath.StartsWith(rootDirPath))
            {
                throw new ArgumentException("Unable to determine namespace for file not under root folder");
            }

            // With '/' as the separator, root "/src" and file "/src/ui/button.js" give ["ui",
            // "button.js"] and so "DevExpress.ui", while "/src/core.js" gives ["core.js"] and so
            // "DevExpress".
            var namespaceParts = filePath
                .Substring(rootDirPath.Length)
                .Trim(_io.Path.DirectorySeparatorChar, _io.Path.DirectorySeparatorChar)
                .Split(_io.Path.DirectorySeparatorChar, _io.Path.DirectorySeparatorChar);

            if (namespaceParts.Length < 1)
            {
                return null;
            }

            if (namespaceParts.Length == 1)
            {
                return "DevExpress";
            }

            return "DevExpress." + namespaceParts[0];
        }
    }
}
