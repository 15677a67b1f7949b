/*
 * Immutable run settings read from the command-line arguments through Workspace: the docs path,
 * the content map path, the validation flag and the two log file paths.
 */
using DevExtreme.Infrastructure.Cli;
using System.IO;

namespace DevExtreme.WebSite.LinksConverter
{
    struct ProgramConfig
    {
        internal readonly string DocsPath;
        internal readonly string ContentMapPath;
        internal readonly bool Validation;

        internal readonly string BrokenLinksFile;
        internal readonly string ResolvedLinksFile;

        ProgramConfig(in Args args)
        {
            DocsPath = args.DocsPath();
            // Without a separate content map path, the docs path is used.
            ContentMapPath = args.ContentMapPath(false) ?? DocsPath;
            Validation = args.Validation(false);

            var artifactsPath = args.ArtifactsPath(false);
            // Both logs go to the artifacts directory under fixed names.
            BrokenLinksFile = Path.Combine(artifactsPath, "link-transformer-broken-links.md");
            ResolvedLinksFile = Path.Combine(artifactsPath, "link-transformer-resolved-links.md");
        }

        public static ProgramConfig Create(Workspace workspace)
        {
            return workspace.CreateConfig(args => new ProgramConfig(args));
        }
    }
}
