/*
 * Result of TypeImporter.Build: base type data plus event flag and ordered types.
 */
using System;
using System.Collections.Generic;

namespace DevExtreme.StrongMetaDataGenerator {
    public class Typing : SmdCommon.Type {
        public bool IsEvent;
        public IReadOnlyCollection<Model.TypeInfo> Types;
    }
}
