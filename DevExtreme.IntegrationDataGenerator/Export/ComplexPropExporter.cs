/*
 * Turns a widget's hierarchical option members into serializable complex option descriptions.
 * FindComplexProps runs discovery, deduplication and name-collision resolution in that order, logs
 * renamings, then converts each descriptor to a ComplexProp and the root's nested references to
 * ComponentRef arrays. Same-named descriptors are merged into a new union descriptor that collects
 * all their owners, while members already marked IsUnion lose their owners and are dropped. One
 * LogEx instance keeps collision and renaming counts across calls.
 */
using DevExtreme.Declarations;
using DevExtreme.Infrastructure;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.Infrastructure.Helpers;
using DevExtreme.IntegrationDataGenerator.Export.ComplexProps;
using DevExtreme.IntegrationDataGenerator.Infrastructure;
using DevExtreme.IntegrationDataGenerator.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExtreme.IntegrationDataGenerator.Export {
    public class ComplexPropExporter {
        readonly ComplexProps.Discoverer _discoverer;
        readonly ComplexProps.Deduplicator _deduplicator;
        /// <summary>
        /// Lives as long as the exporter, so its totals add up over every widget passed to
        /// FindComplexProps; LogTotals reports them.
        /// </summary>
        public readonly LogEx logEx = new();

        public ComplexPropExporter(
            IReadOnlyDictionary<string, ComplexProps.Alias>? aliases = null,
            IReadOnlyCollection<ComplexProps.ForcedNameRule>? forcedNames = null
        ) {
            _discoverer = new ComplexProps.Discoverer(aliases);
            _deduplicator = new ComplexProps.Deduplicator(forcedNames);
        }

        public (IReadOnlyList<ComplexProp>, ComponentRef[]) FindComplexProps(IEnumerable<HierarchicalMember> propMembers, string widgetName) {
            // Set before discovery so every log line written during this call carries the widget
            // name.
            logEx.CurrentWidget = widgetName;

            var (discoveredDescrs, widgetRoot) = _discoverer.Discover(propMembers, widgetName);
            var descrs = _deduplicator.Deduplicate(discoveredDescrs);
            var finalDescrs = ResolveCollisions(descrs);

            // A renaming counts only when the final name differs from Name and BaseName equals
            // OptionName; each entry also carries the owner count.
            logEx.LogRenamings(
                from p in finalDescrs
                where p.GetActualName() != p.Name &&
                    p.BaseName == p.OptionName
                select (p.OptionName, p.GetActualName(), p.Owners.Count)
            );

            var props = finalDescrs.Select(BuildFromDescr).ToArray();

            // Checked after BuildFromDescr because output uses GetActualName, which can differ
            // from Name; two descriptors ending with the same actual name abort the export.
            if (props.GroupBy(p => p.Name).Where(g => g.Count() > 1).Any()) {
                throw new Exception("Complex option name collisions are not allowed");
            }

            return (props, BuildNesteds(widgetRoot.Nesteds));
        }

        public IEnumerable<ComplexPropDescr> ResolveCollisions(IReadOnlyCollection<ComplexPropDescr> allProps) {
            var collisions = FindCollisions(allProps);

            logEx.LogOptionCollisions(collisions.SelectMany(g => g).Select(p => p.Name));

            // Every member of a collision group is flagged, including those later dropped in
            // favour of the union.
            foreach (var ig in collisions.SelectMany(g => g)) {
                ig.HasNameCollision = true;
            }

            var asEmbedded = new List<ComplexPropDescr>();
            var asUnion = new List<ComplexPropDescr>();

            foreach (var g in collisions) {
                // FindCollisions only returns groups of two or more, so the union builder's size
                // guard does not throw here.
                var union = BuildComplexPropsUnion(g.ToArray());
                asUnion.Add(union);

                // Only members already marked IsUnion are dropped; for a group {A (IsUnion), B}
                // named "x", B stays, A is removed and a new union forced to "x" is added. Owners
                // is copied to an array first because RemoveOwner changes it during the loop.
                foreach (var p in g.Where(m => m.IsUnion)) {
                    asEmbedded.Add(p);
                    foreach (var o in p.Owners.ToArray()) {
                        p.RemoveOwner(o.Descr);
                    }
                }
            }

            return allProps.Except(asEmbedded).Concat(asUnion);
        }

        // === Serialization ===

        public static ComplexProp BuildFromDescr(ComplexPropDescr d) {
            return new ComplexProp {
                Name = d.GetActualName(),
                OptionName = d.OptionName,
                Props = d.Props,
                IsCollectionItem = d.IsCollectionItem,
                Templates = d.Templates,
                PredefinedProps = d.PredefinedProps,
                Owners = d.Owners.Select(o => o.Descr.GetActualName()).ToArray(),
                Nesteds = BuildNesteds(d.Nesteds),
            };
        }

        /// <summary>
        /// Maps references to ComponentRef by actual name, then collapses duplicates by name and
        /// passes the result to ToSerializableArray keyed on ComponentName.
        /// </summary>
        static ComponentRef[] BuildNesteds(IEnumerable<ComplexPropDescrRef> descriptors) {
            var nesteds = descriptors.Select(o => new ComponentRef {
                ComponentName = o.Descr.GetActualName(),
                IsCollectionItem = o.IsCollectionItem,
                OptionName = o.OptionName,
            })
                .ToArray();
            // Refs ("x", item) and ("x", not item) give two IsCollectionItem values for "x" and
            // throw; two ("x", item) refs pass and collapse to one.
            if (nesteds
                .GroupBy(n => n.ComponentName)
                .Where(g => g.Distinct(n => n.IsCollectionItem).Count() > 1)
                .Any()
            ) {
                throw new Exception("Nested complex options collisions are not allowed");
            }

            return nesteds
                .Distinct(new ByValueComparer<ComponentRef>(n => n.ComponentName))
                .ToSerializableArray(n => n.ComponentName);
        }

        // === NAME DUPLICATES RESOLVING ===

        public IReadOnlyCollection<IEnumerable<ComplexPropDescr>> FindCollisions(IEnumerable<ComplexPropDescr> props) {
            var collisions = new List<IEnumerable<ComplexPropDescr>>();
            // Groups on Name, not the actual name; each group of size above one is materialized as
            // an array, and the result is empty when no names repeat.
            foreach (var ig in props.GroupBy(p => p.Name)) {
                var g = ig.ToArray();
                if (g.Length > 1) {
                    collisions.Add(g);
                }
            }

            return collisions;
        }

        /// <summary>
        /// Clones the first descriptor without references, marks it as a union named after the
        /// first's Name, and adds the distinct owners of all inputs; inputs with null Owners, Props
        /// or Templates are skipped for that part.
        /// </summary>
        public static ComplexPropDescr BuildComplexPropsUnion(IReadOnlyCollection<ComplexPropDescr> complexProps) {
            if (complexProps.Count < 2) {
                throw new InvalidOperationException("Unable to build union of less then 2 props");
            }

            var first = complexProps.First();
            var union = first.CloneWithoutRefs();
            union.IsUnion = true;
            union.ForcedName = first.Name;

            foreach (var owner in complexProps.Where(p => p.Owners is not null).SelectMany(p => p.Owners!).Distinct()) {
                union.AddOwner(owner);
            }

            // Props are first deduplicated with PropComparer, then grouped by name; when differing
            // props share a name the first one wins, so the union has one prop per name.
            var props = complexProps.Where(p => p.Props is not null)
                .SelectMany(p => p.Props!)
                .Distinct(ComplexPropDedupComparer.PropComparer)
                .GroupBy(p => p.Name);

            var joinedProps = new List<Prop>();
            foreach (var ip in props) {
                var p = ip.ToArray();
                if (p.Length == 1) {
                    joinedProps.Add(p.Single());
                    continue;
                }
                joinedProps.Add(p.First());
            }

            union.Props = joinedProps.ToArray();

            var templates = complexProps.Where(p => p.Templates is not null).SelectMany(p => p.Templates!).Distinct();
            // Templates are replaced only when some input has any; otherwise the clone keeps its
            // own value.
            if (templates.Any()) {
                union.Templates = templates.ToArray();
            }
            if (union.Props.GroupBy(p => p.Name).Where(g => g.Count() > 1).ToArray().Length > 0) {
                throw new Exception("Union complex option prop names collisions are not allowed");
            }

            return union;
        }

        public class LogEx {
            int _totalCollisionsCount = 0;
            int _totalRenamingsCount = 0;

            public string CurrentWidget { get; set; }

            public void LogOptionCollisions(IEnumerable<string> collisions) {
                // Collisions x, x, y produce "3 name collisions: x(2), y(1)"; an empty sequence
                // logs nothing and adds nothing to the total.
                var cnt = collisions.Count();
                if (cnt == 0) {
                    return;
                }

                _totalCollisionsCount += cnt;
                Log.Debug($"{CurrentWidget} has {cnt} name collisions: {string.Join(", ", collisions.GroupBy(c => c).Select(g => $"{g.Key}({g.Count()})"))}");
            }

            public void LogRenamings(IEnumerable<(string origName, string newName, int propsCount)> renamings) {
                var cnt = renamings.Count();
                if (cnt == 0) {
                    return;
                }

                _totalRenamingsCount += cnt;
                // Entries are grouped by original name, so ("items", "a", 2) and ("items", "b", 1)
                // print as "items(a(2), b(1))".
                Log.Debug($"{CurrentWidget} has {cnt} auto-renamed props: {string.Join(", ", renamings.GroupBy((r) => r.origName).Select(g => g.Key + "(" + string.Join(", ", g.Select(r => $"{r.newName}({r.propsCount})")) + ")"))}");
            }

            /// <summary>
            /// Reports totals gathered by every earlier call on this instance.
            /// </summary>
            public void LogTotals() {
                Log.Info("================================");
                Log.Info($"Total name collisions: {_totalCollisionsCount}");
                Log.Info($"Total auto-renamed props: {_totalRenamingsCount}");
            }
        }
    }
}
