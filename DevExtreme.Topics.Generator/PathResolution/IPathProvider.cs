/*
 * Declares how a member's path is checked and looked up, and exposes a read-only list of special
 * directory paths.
 */
using System.Collections.Generic;
using DevExtreme.Declarations;

namespace DevExtreme.Topics.Generator.PathResolution {
    public interface IPathProvider {
        bool PathExists(HierarchicalMember member);

        string GetPath(HierarchicalMember member);

        IReadOnlyList<string> DirSpecialPaths { get; }
    }

}
