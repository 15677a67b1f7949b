/*
 * Builds a queue of top-level declaration members, each instance at most once. The caller drains
 * it with Pop until AllProcessed is true, and Register may add more while that happens. The
 * constructor first runs two PreprocessHelper normalizations and queues the series-settings
 * members they detach. It then queues root members whose dotted full name is in the given list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExtreme.Declarations;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.SmdCommon {
    public class ExtraObjectsProvider {
        public static readonly IReadOnlyCollection<string> KnownExtraObjects = new HashSet<string> {
            "animationConfig",
            "format",
            "GaugeIndicator",
            "positionConfig",
            "VizRange",
            "Font",
            "ScaleBreak"
        };

        static readonly IReadOnlyDictionary<string, string> RenamedExtraObjects = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
            {"Font", "VizFont"},
            {"ScaleBreak", "VizScaleBreak"},
        };

        /// <summary>
        /// Pending members in first-in, first-out order. Pop throws InvalidOperationException when
        /// it is empty, so check AllProcessed first.
        /// </summary>
        readonly Queue<HierarchicalMember> _unprocessed;
        /// <summary>
        /// Compared by reference, so an instance stays registered after it is popped and is never
        /// queued again.
        /// </summary>
        readonly HashSet<HierarchicalMember> _registered;

        public ExtraObjectsProvider(
           HierarchicalMemberCollection memberCollection,
           IEnumerable<string> extraObjects
        ) {
            _unprocessed = new Queue<HierarchicalMember>();
            _registered = new HashSet<HierarchicalMember>(new Infrastructure.ReferenceComparer<HierarchicalMember>());

            var extraObjectsHashSet = new HashSet<string>(extraObjects);

            var vizCommonSeriesSettingsTypes = PreprocessHelper.NormalizeVizCommonSeriesSettings(memberCollection);
            foreach(var member in vizCommonSeriesSettingsTypes) {
                Register(member);
            }

            // The normalizer is a lazy iterator, and ToArray forces it to run so its edits happen
            // here.
            PreprocessHelper.NormalizeValidationRuleTypeOptions(memberCollection.RootMembers).ToArray();

            foreach(var member in memberCollection.RootMembers)
                if(extraObjectsHashSet.Contains(member.GetFullName(".")))
                    Register(member);
        }

        public bool AllProcessed {
            get { return _unprocessed.Count == 0; }
        }

        public HierarchicalMember Pop() {
            return _unprocessed.Dequeue();
        }

        /// <summary>
        /// Members with a non-null Owner, and instances already seen, are ignored silently.
        /// </summary>
        public void Register(HierarchicalMember member) {
            if(member.Owner != null || _registered.Contains(member))
                return;

            _unprocessed.Enqueue(member);
            _registered.Add(member);
        }

        /// <summary>
        /// Renamed names win and are looked up case-insensitively, so Font gives VizFont. Other
        /// names lose a leading dx and are then upper-camel-cased.
        /// </summary>
        public static string GetComplexTypeName(HierarchicalMember member) {
            if(RenamedExtraObjects.ContainsKey(member.InternalName))
                return RenamedExtraObjects[member.InternalName];

            return member.InternalName.RemovePrefix("dx", false).ToUpperCamelCase();
        }
    }
}
