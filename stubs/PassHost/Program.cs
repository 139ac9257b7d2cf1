// Stand-in for the host application: the command line that starts the add-ins (see README.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Pass.AddIn.Core;

namespace PassHost
{
    public static class Program
    {
        const string Usage = @"PassHost [--addins <folder>] <command>
  list
  setup <add-in>
  parse <add-in> <source file>
  generate <add-in> <source file> <target file> <language> <translations.tsv>
  export <add-in> <out file> <parser add-in> <source file> <language> <translations.tsv>
  tool-export <add-in> <format> <project folder> <parser add-in> <source file> <language> <translations.tsv>
  tool-sync <add-in> <mode> <silent|interactive> <project folder> <parser add-in> <source file> <language> <translations.tsv>
  macro <add-in> <command> <text>";

        public static int Main(string[] args)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            if (args.Length > 1 && args[0] == "--addins")
            {
                folder = args[1];
                args = args.Skip(2).ToArray();
            }
            if (args.Length == 0)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            Host host = new Host();
            try
            {
                host.Load(folder);
                return Run(host, args);
            }
            catch (HostException e)
            {
                Console.Error.WriteLine("Error: " + e.Message);
                return 1;
            }
        }

        public static int Run(Host host, string[] args)
        {
            TextWriter o = host.Out;
            switch (args[0] + "/" + args.Length)
            {
                case "list/1":
                    foreach (LoadedAddIn addIn in host.AddIns)
                    {
                        o.WriteLine("{0}\t{1}\t{2}\t{3}", addIn.Name, addIn.Init.Type, addIn.Init.Ident, addIn.Init.Name);
                        o.WriteLine("\t" + string.Join(", ", host.ComponentNames(addIn)));
                    }
                    return 0;
                case "setup/2":
                    {
                        int rc = host.Setup(host.Find(args[1]));
                        o.WriteLine("setup: 0x{0:X8}", rc);
                        return rc == 0 ? 0 : 1;
                    }
                case "parse/3":
                    {
                        CPAICustomFile file = host.Parse(host.Find(args[1]), args[2]);
                        foreach (CPAIResource resource in file.Resources)
                        {
                            o.WriteLine("resource\t{0}\t{1}", resource.Type, resource.ID);
                            foreach (CPAIToken token in resource.Tokens)
                            {
                                o.WriteLine("\t{0}\t{1}", token.GetProperty(enmTokenProperties.tkpTokenStringRef),
                                    token.GetProperty(enmTokenProperties.tkpDefaultString));
                            }
                        }
                        return 0;
                    }
                case "generate/6":
                    {
                        CPAICustomFile file = host.Generate(host.Find(args[1]), args[2], args[3], Host.Language(args[4]), Host.ReadTranslations(args[5]));
                        o.WriteLine("generated {0} ({1} strings)", args[3], file.Resources.Sum(r => r.Tokens.Count));
                        return 0;
                    }
                case "export/7":
                    {
                        int rc = host.Export(host.Find(args[1]), args[2], host.Find(args[3]), args[4], Host.Language(args[5]), Host.ReadTranslations(args[6]));
                        o.WriteLine("export: {0} {1}", rc == 0 ? "OK" : "failed", args[2]);
                        return rc == 0 ? 0 : 1;
                    }
                case "tool-export/8":
                    {
                        CPAIProject project = host.OpenProject(args[3]);
                        List<CPAIExportTargetFile> files = new List<CPAIExportTargetFile> { host.TargetFile(project, SyncBundleMode.BUNDLE_TO_FTP_UPLOAD,
                            host.Find(args[4]), args[5], Host.Language(args[6]), Host.ReadTranslations(args[7])) };
                        uint rc = host.ToolHandleExport(host.Find(args[1]), args[2], project, files);
                        o.WriteLine("tool-export: 0x{0:X8} {1}", rc, files[0].Path);
                        return rc == 0 ? 0 : 1;
                    }
                case "tool-sync/9":
                    {
                        CPAIProject project = host.OpenProject(args[4]);
                        SyncBundleMode mode = (SyncBundleMode)Enum.Parse(typeof(SyncBundleMode), args[2]);
                        List<CPAIExportTargetFile> files = new List<CPAIExportTargetFile> { host.TargetFile(project, mode,
                            host.Find(args[5]), args[6], Host.Language(args[7]), Host.ReadTranslations(args[8])) };
                        int rc = host.ToolSynchronizeBundle(host.Find(args[1]), project, files, args[3] == "silent");
                        o.WriteLine("tool-sync: 0x{0:X8} {1}", rc, files[0].Path);
                        return rc == 0 ? 0 : 1;
                    }
                case "macro/4":
                    {
                        int rc = host.MacroMessage(host.Find(args[1]), args[2], 0, args[3]);
                        o.WriteLine("macro {0}: {1}", args[2], rc);
                        foreach (var message in host.AppTools.InternalMessages)
                            o.WriteLine("internal message {0}: {1}", message.Item1, message.Item3.Replace("\n", " | "));
                        return rc == 0 ? 0 : 1;
                    }
            }
            Console.Error.WriteLine(Usage);
            return 2;
        }
    }
}
