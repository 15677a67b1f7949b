using System;
using System.Collections.Generic;
using System.Linq;
using DevExtreme.Infrastructure.Diagnostics;

namespace DevExtreme.Declarations.Discoverer.Normalization
{
    /// <summary>
    /// Collects events whose documented types were found to be wrong.
    /// </summary>
    public class EventNormalizer
    {
        private readonly List<WrongEventType> _wrongEventTypes;

        /// <summary>
        /// A read-only view of _wrongEventTypes, so later additions show through it, while callers
        /// cannot add entries themselves.
        /// </summary>
        public readonly IReadOnlyList<WrongEventType> WrongEventTypes;

        public EventNormalizer()
        {
            _wrongEventTypes = new List<WrongEventType>();
            WrongEventTypes = _wrongEventTypes.AsReadOnly();
        }

        /// <summary>
        /// Gives an event member (one under an "...Events" root, or typed classEventType) a single
        /// ClassEventType that keeps the parameters and return types of the function or event type
        /// it was documented with. Any other documented type is recorded as wrong and replaced by
        /// a parameterless ClassEventType.
        /// </summary>
        public void UnifyEventsType(HierarchicalMember member)
        {
            var types = member.Types;
            var isEventsRoot = member.DocID.Count > 1 && member.DocID[0].Length > "Events".Length
                && member.DocID[0].EndsWith("Events", StringComparison.OrdinalIgnoreCase);
            if (!isEventsRoot && (types == null || !types.Any(t => t is DataTypes.ClassEventType)))
            {
                return;
            }

            switch (types?.Length == 1 ? types[0] : null)
            {
                case DataTypes.ClassEventType _:
                    return;
                case DataTypes.Function function:
                    member.Types = new DataType[] { new DataTypes.ClassEventType(function.Params, function.ReturnTypes) };
                    return;
                case DataTypes.EventType eventType:
                    member.Types = new DataType[] { new DataTypes.ClassEventType(eventType.Params) };
                    return;
            }

            _wrongEventTypes.Add(new WrongEventType(member.DocID.Value, types));
            Log.Warn($"Event '{member.DocID.Value}' has a wrong type: {(types == null ? "none" : string.Join("|", types.Select(t => t.Stringify())))}");
            member.Types = new DataType[] { new DataTypes.ClassEventType() };
        }

        public struct WrongEventType
        {
            public readonly string DocID;
            public readonly DataType[] Type;

            public WrongEventType(string docID, DataType[] type)
            {
                DocID = docID;
                Type = type;
            }
        }
    }
}
