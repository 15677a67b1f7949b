/*
 * Declares how a member's attributes are listed as parameter info, given the member and its file
 * path; the file system argument may be omitted.
 */
using System.Collections.Generic;
using System.IO.Abstractions;
using DevExtreme.Declarations;

namespace DevExtreme.Topics.Generator.Export {
    public interface IMemberExporter {

        IEnumerable<ParamInfo> EnumerateAttrs(
            HierarchicalMember member,
            string memberFilePath,
            IFileSystem io = null
        );

    }
}
