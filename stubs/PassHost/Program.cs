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
  license
  setup <add-in>
  parse <add-in> <source file>
  scan <add-in> <source file of a type the parser lists>
  options <add-in> <source file> <1 (source) | 2 (target)>
  tag <add-in> <reason> <mode> <string>          (enmTagReasons, enmTagMode names; control characters shown as \xNN)
  untag <add-in> <reason> <mode> <tagged string>
  generate <add-in> <source file> <target file> <language> <translations.tsv>
  export <add-in> <out file> <parser add-in> <source file> <language> <translations.tsv>
  options <add-in> <source file> source|target|all
  convert <add-in> <source file>
  rules <add-in>
  translate <add-in> pretranslate|fuzzy|concordance|terms|terms-async|search|lookup <language> <text>
  translate <add-in> store|store-term <language> <source text> <translation>
  translate <add-in> connections";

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
            using (Services.StartTelemetry())
            {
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
                finally
                {
                    host.Exit();
                }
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
                case "license/1":
                    Services.PrintLicense(o);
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
                case "options/4":
                    {
                        int rc = host.EditFileOptions(host.Find(args[1]), args[2], args[3] == "target" ? 2 : args[3] == "source" ? 1 : 0);
                        o.WriteLine("options: 0x{0:X8} {1}.options", rc, args[2]);
                        return rc == 0 ? 0 : 1;
                    }
                case "convert/3":
                    {
                        CPAICustomFile file = host.Convert(host.Find(args[1]), args[2]);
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
                case "rules/2":
                    {
                        CPAICustomParserData data;
                        foreach (string[] rule in host.TargetPathRules(host.Find(args[1]), out data))
                            o.WriteLine("rule\t{0}\t{1}\t{2}", rule[0], rule[2], rule[1]);
                        o.WriteLine("files\t{0}\t{1}\t0x{2:X}", data.FileExt, data.FileDesc, data.Flags);
                        return 0;
                    }
                case "translate/5":
                    foreach (CPAITranslation t in host.Translate(host.Find(args[1]), args[2], Host.Language(args[3]), args[4]))
                        o.WriteLine("{0}\t{1}\t{2}\t{3}\t{4}\t{5}", t.Match, t.From, t.Length, t.Source, t.Translation, t.Origin);
                    return 0;
                case "translate/6":
                    {
                        uint rc = host.Store(host.Find(args[1]), args[2] == "store-term", Host.Language(args[3]), args[4], args[5]);
                        o.WriteLine("{0}: 0x{1:X8}", args[2], rc);
                        return rc == 0 ? 0 : 1;
                    }
                case "translate/3":
                    foreach (CPAITransConnection c in host.TransConnections(host.Find(args[1])))
                        o.WriteLine("{0}\t{1}\t{2}\t{3}", c.ID, c.Name, c.Type, c.ActiveTypes);
                    return 0;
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
