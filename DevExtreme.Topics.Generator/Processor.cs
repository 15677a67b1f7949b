/*
 * Runs a generation pass. It gathers members with doc IDs, lets two registries create extra
 * members and attaches them to their owners, and records the modules. It then sorts and
 * de-duplicates the members and loads topic descriptions, capturing unmanaged attributes into each
 * member's DocExt and the inline type registry. After that it fills in missing paths, writes the
 * files, checks the modules and reports files no member produced. The order matters: the exporter
 * built after loading relies on the inline registry filled during loading, and the paths must
 * exist before files are written.
 */
using DevExtreme.Declarations;
using DevExtreme.Declarations.MetaDataModel;
using DevExtreme.Infrastructure;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.Infrastructure.Helpers;
using DevExtreme.Topics.Generator.Export;
using DevExtreme.Topics.Generator.PathResolution;
using DevExtreme.Topics.Generator.TopicParsing;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;

namespace DevExtreme.Topics.Generator {
    internal class Processor {

        private readonly IReadOnlyList<HierarchicalMember> _rootMembers;
        private readonly IReadOnlyDictionary<string, TypeMeta> _tsTypes;
        private readonly ServiceProvider _serviceProvider;
        private readonly TopicProvider _topicProvider;
        private readonly PathProvider _pathProvider;
        private readonly IUpdateMonitor _updateMonitor;
        private readonly IFileSystem _io;
        private readonly ITypeExporter _typeExporter;
        private readonly InlineTypeRegistry _inlineTypeRegistrar;
        private readonly string _descriptionsPath;

        public Processor(
            IReadOnlyList<HierarchicalMember> rootMembers,
            IReadOnlyDictionary<string, TypeMeta> tsTypes,
            ServiceProvider serviceProvider,
            TopicProvider topicProvider,
            PathProvider pathProvider,
            IUpdateMonitor updateMonitor,
            ITypeExporter typeExporter,
            IFileSystem io,
            string descriptionsPath
        ) {
            _rootMembers = rootMembers;
            _tsTypes = tsTypes;
            _serviceProvider = serviceProvider;
            _topicProvider = topicProvider;
            _pathProvider = pathProvider;
            _updateMonitor = updateMonitor;
            _io = io;
            _descriptionsPath = descriptionsPath;
            _typeExporter = typeExporter;
            _inlineTypeRegistrar = new InlineTypeRegistry();
        }

        public void Start() {

            Log.Debug("Process Start");

            var moduleChecker = _serviceProvider.GetService<ModuleChecker>();
            var actionsRegistry = new ActionsRegistry();
            var defaultValueMembersRegistrar = new DefaultValueMembersRegistrar();

            // A deferred LINQ query, so it is evaluated again each time it is enumerated below.
            var membersWithIDs = new HierarchicalMemberCollection(_rootMembers).AllMembers
                .Where(m => m.DocID.IsNotEmpty);

            foreach(var member in membersWithIDs) {
                var dotSeparatedNameParts = MemberNameProvider.BuildRegName(member.DocID, member.Name, member.MemberType);

                actionsRegistry.Check(member);
                defaultValueMembersRegistrar.Check(member, dotSeparatedNameParts);
            }

            // Called only after every member has gone through Check, so base members are judged on
            // the full set.
            actionsRegistry.CheckBaseMembers();

            var extraMembers = actionsRegistry.ExtraMembers.Concat(defaultValueMembersRegistrar.ExtraMembers);
            foreach(var extraMember in extraMembers) {
                // Extra members are attached to their owners before modules are checked and the
                // list is sorted.
                var owner = FindOwner(extraMember);
                owner.AddNested(extraMember);
            }

            CheckModules(membersWithIDs, moduleChecker);

            // Sorted by DocID in culture-sensitive string order; Distinct then keeps the first of
            // any items the reference comparer finds equal.
            var members = membersWithIDs.Concat(extraMembers)
                .OrderBy(m => (string)m.DocID, new DocIDComparer())
                .Distinct(new ReferenceComparer<HierarchicalMember>())
                .ToList();

            Log.Info("Loading members descriptions");
            // Subscribed before descriptions load, so attributes met while parsing reach
            // ProcessMemberDocAttr.
            _topicProvider.UnmanagedAttrProcessed += ProcessMemberDocAttr;
            _topicProvider.AddMemberDescriptions(members);

            // Paths found on the file system are tried first; only members still lacking one get a
            // generated path.
            _pathProvider.GuessMissingPathsByFs(members, _io);
            _pathProvider.GenerateMissingPaths(members);
            var fileGenerator = new FileStructureGenerator(
                _updateMonitor,
                _io,
                members,
                _tsTypes,
                _pathProvider,
                new MemberExporter(_typeExporter, _inlineTypeRegistrar, new MemberRefResolver(members.ToArray())),
                _pathProvider.GeneratorFilter.IsMatch,
                _topicProvider,
                _descriptionsPath);

            fileGenerator.GenerateFiles();

            Log.Info($@"Total members generated: {members.Count}");

            moduleChecker.GenerateModules();

            // Runs after all files are written, so every path marked processed during generation
            // is already recorded.
            _updateMonitor.FindUnprocessedFiles(_pathProvider.Paths.Values);

            Log.Info("Saving Readme.md");
        }

        /// <summary>
        /// Walks the DocID parts except the last, matching internal names without regard to case at
        /// each level. For example, parts ["A","B","c"] find root "A", then its nested "B", and
        /// return "B". Single throws if a level has no match or several matches.
        /// </summary>
        private HierarchicalMember FindOwner(HierarchicalMember member) {

            HierarchicalMember owner = null;
            IReadOnlyList<HierarchicalMember> ownerCollection = _rootMembers;

            foreach(var docIdPart in member.DocID.Parts.SkipLast(1)) {
                owner = ownerCollection.Single(m => string.Equals(m.InternalName, docIdPart, StringComparison.InvariantCultureIgnoreCase));
                ownerCollection = owner.NestedMembers;
            }
            return owner;
        }

        /// <summary>
        /// Every unmanaged attribute is kept raw on the member; an "inlineType" key, in any case,
        /// also registers the member's full name as an inline type.
        /// </summary>
        private void ProcessMemberDocAttr(HierarchicalMember member, string key, string value) {
            member.DocExt().SetRawAttr(key, value);
            if(key.EqualsIgnoreCase("inlineType")) {
                _inlineTypeRegistrar.Add(member);
            }
        }

        private void CheckModules(IEnumerable<HierarchicalMember> members, ModuleChecker moduleChecker) {
            Log.Info("Checking modules");

            Log.Debug(string.Format(Log.OPEN_TAG, "Found modules"));
            foreach(HierarchicalMember member in members) {
                // Hidden members contribute no modules.
                if(member.IsHidden) {
                    continue;
                }
                if(member.ModuleName != null) {
                    string module = member.ModuleName;
                    string memberPath = member.DefaultExport;
                    // The debug line looks like require("ui/button").default when DefaultExport is
                    // "default", and has no dot or suffix when the export is empty.
                    string memberLink = string.IsNullOrEmpty(memberPath) ? "" : ".";
                    Log.Debug($"require(\"{module}\"){memberLink}{memberPath}");
                    moduleChecker.AddModule(module);
                }
            }
            Log.Debug(Log.CLOSE_TAG);
        }

        /// <summary>
        /// Treats a null ID as equal to any other ID; otherwise it uses string.CompareTo.
        /// </summary>
        private class DocIDComparer : IComparer<string> {
            public int Compare(string xId, string yId) {
                if(xId is null || yId is null) {
                    return 0;
                }
                return xId.CompareTo(yId);
            }
        }
    }
}
