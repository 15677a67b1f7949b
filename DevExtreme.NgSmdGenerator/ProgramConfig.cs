/*
 * Holds the declarations path and the output path, both read from command-line arguments through
 * Workspace.CreateConfig.
 */
using DevExtreme.Infrastructure.Cli;
using System;

namespace DevExtreme.NgSmdGenerator {
     internal struct ProgramConfig {
          internal readonly String DeclarationsPath;
          internal readonly String OutputFilePath;

          private ProgramConfig(Args args) {
               DeclarationsPath = args.DeclarationsFilePath();
               OutputFilePath = args.OutputFile("NGMetaData.json");
          }

          /// <summary>
          /// The constructor is private, so configs are built only through this factory.
          /// </summary>
          public static ProgramConfig Create(Workspace workspace) => workspace.CreateConfig(args => new ProgramConfig(args));
     }
}
