/*
 * Reads the docs path and the API reference directory from the command-line args once, through the
 * workspace.
 */
namespace DevExtreme.Topics.Validation
{
	using DevExtreme.Infrastructure.Cli;

	internal struct ProgramConfig
	{
		internal readonly string DocsPath;
		internal readonly string ApiReferenceDir;

		private ProgramConfig(Args args)
		{
			this.DocsPath = args.DocsPath(true);
			this.ApiReferenceDir = args.ApiReferenceDir(false);
		}

		public static ProgramConfig Create(Workspace workspace)
		{
			return workspace.CreateConfig(args => new ProgramConfig(args));
		}
	}
}
