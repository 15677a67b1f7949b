/*
 * Declares checks for members whose attributes lack descriptions, a record of processed files, and
 * a search for unprocessed files among given topic paths.
 */
using System.Collections.Generic;
using DevExtreme.Declarations;

namespace DevExtreme.Topics.Generator {
    public interface IUpdateMonitor {
        void CheckForEmptyDescriptions(HierarchicalMember member, IReadOnlyCollection<ParamInfo> attrs, string filePath);
        void AddProcessedFile(string file);
        void FindUnprocessedFiles(IEnumerable<string> pathsToTopicsWithId);
    }
}
