// Stand-in for the host application: the command line that starts the add-ins (see README.md).
using System;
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
  scan <add-in> <source file of a type the parser lists>
  options <add-in> <source file> <1 (source) | 2 (target)>
  tag <add-in> <reason> <mode> <string>          (enmTagReasons, enmTagMode names; control characters shown as \xNN)
  untag <add-in> <reason> <mode> <tagged string>
  generate <add-in> <source file> <target file> <language> <translations.tsv>
  export <add-in> <out file> <parser add-in> <source file> <language> <translations.tsv>";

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
                case "scan/3":
                    {
                        CPAICustomFile file = host.Scan(host.Find(args[1]), args[2]);
                        foreach (CPAIResource resource in file.Resources)
                        {
                            o.WriteLine("resource\t{0}\t{1}", resource.Type, resource.ID);
                            foreach (CPAIToken token in resource.Tokens)
                                o.WriteLine("\t{0}", token.GetProperty(enmTokenProperties.tkpDefaultString));
                        }
                        return 0;
                    }
                case "options/4":
                    {
                        CPAICustomFile file = host.EditFileOptions(host.Find(args[1]), args[2], int.Parse(args[3]));
                        foreach (var property in file.GetNamedProperties())
                            o.WriteLine("{0}={1}", property.Key, Host.Escape(Convert.ToString(property.Value)));
                        return 0;
                    }
                case "tag/5":
                    o.WriteLine(Host.Escape(host.Tag(host.Find(args[1]), args[4], (enmTagReasons)Enum.Parse(typeof(enmTagReasons), args[2]),
                        (enmTagMode)Enum.Parse(typeof(enmTagMode), args[3]))));
                    return 0;
                case "untag/5":
                    o.WriteLine(Host.Escape(host.Untag(host.Find(args[1]), Host.Unescape(args[4]), (enmTagReasons)Enum.Parse(typeof(enmTagReasons), args[2]),
                        (enmTagMode)Enum.Parse(typeof(enmTagMode), args[3]))));
                    return 0;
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
            }
            Console.Error.WriteLine(Usage);
            return 2;
        }
    }
}
