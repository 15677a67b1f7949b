using System.Collections.Generic;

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
