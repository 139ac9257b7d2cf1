/*
 * Writes HTML log reports for parsed .NET files: a per-resource report from GenerateReport, and
 * one project-wide report of referenced assemblies shared by all resources. For the shared report,
 * BeginGenerateGlobalReport must be called first. The next AddGlobalReportAssembly then writes the
 * header, which also decides the file name, and each later call reopens the file through
 * GetGlobalStream to add one assembly section. The file name and first-item flag are static and
 * unsynchronized, so the shared report relies on calls arriving one at a time.
 */
using DnDotNet.ProblemReport;
using DnDotNet.ReflectionHelper;
using ReflectionHelper;
using Pass.AddIn.Core;
using System;
using System.Reflection;
using System.IO;
using DnDotNet.Parser.Resources;

namespace DnDotNet.Tools
{
    class ReportGenerator
    {
        // if a project contains many resources, generating one dump per resource
        // slows down the parsing enormously. Instead, I create on giant report file
        // for all resources - SAL 4693.
        static string GlobalReportFileName;
        /// <summary>
        /// Starts false, so without BeginGenerateGlobalReport no header is written and
        /// GlobalReportFileName keeps its previous value.
        /// </summary>
        static bool IsFirstGlobalItem;

        internal static void BeginGenerateGlobalReport()
        {
            IsFirstGlobalItem = true;
        }

        static void WriteGlobalReportHeader()
        {
            GlobalParseData ParseData = GlobalParseData.Singleton();

            // With the referenced-assembly report option off, the file name is cleared.
            // GetGlobalStream then returns null, and AddGlobalReportAssembly writes nothing until
            // BeginGenerateGlobalReport runs again.
            if (!ParseData.ProjectSettings.IsCreateRefAsmReport)
            {
                GlobalReportFileName = null;
                return;
            }

            Pass.AddIn.Core.CPAIProject prj = ParseData.CustomFile.GetProject();
            string directory = (string)prj.GetProperty(ProjectProperties.PROJECT_DIRECTORY);

            string name = (string)prj.GetProperty(ProjectProperties.PROJECT_ORIGINALFILENAME);

            // The project's original file name is appended to its directory, followed by a suffix:
            // directory C:\Work and name Demo give C:\Work\Demo referenced assemblies.log.html.
            directory = System.IO.Path.Combine(directory, name);
            directory = directory + " referenced assemblies.log.html";

            GlobalReportFileName = directory;

            ReportStreamWriter stream = new ReportStreamWriter(directory, false, false);

            WriteHeader("Referenced Assemblies Log", stream);
            stream.WriteLine("Project: " + name);
            stream.WriteLine("");

            stream.WriteLine("This file contains information about referenced assemblies for Microsoft .NET files.");
            stream.WriteLine("");

            stream.WriteSectionEnd();
            stream.Close();
        }

        public static void AddReferencedAssemblies(ParseInfoCollector.DumpAssemblyInfo info, ReportStreamWriter stream)
        {
            // An assembly with no references adds no section at all.
            if (info.Assemblies.Count == 0)
            {
                return;
            }

            stream.WriteLine("");
            stream.WriteHeader("Referenced Assemblies");
            stream.Indent();

            foreach (ParseInfoCollector.DumpAssemblyInfo.AssemblyInfo assemblyInfo in info.Assemblies)
            {
                // Unresolved references are shown underlined and linked to a help article. A main
                // assembly that will be added gets an emphasized note before its name, and
                // not-resolved references print the plain name. Any other status writes nothing.
                switch (assemblyInfo.Resolved )
                {
                    case ParseInfoCollector.DumpAssemblyInfo.ResolvedStatus.REFERENCE_NOT_RESOLVED:
                        stream.WriteLine(assemblyInfo.Name);
                        break;
                    case ParseInfoCollector.DumpAssemblyInfo.ResolvedStatus.REFERENCE_UNRESOLVED:
                        stream.WriteLine(HTMLHelper.TagPair(HTMLHelper.HTMLTag.TT,
                                                            HTMLHelper.TagPair(HTMLHelper.HTMLTag.U, HTMLHelper.MakeLinkV2("KB0038814"),
                                                             assemblyInfo.Name)));
                        break;
                    case ParseInfoCollector.DumpAssemblyInfo.ResolvedStatus.MAIN_ASSEMBLY_ADDED:
                        stream.WriteLine(HTMLHelper.TagPair(HTMLHelper.HTMLTag.EM,
                            HTMLHelper.TagPair(HTMLHelper.HTMLTag.U, HTMLHelper.MakeLink(3418),
                            "// Main assembly is referenced and will be added to Passolo project if embedding of assemblies is enabled")));
                        stream.WriteLine(HTMLHelper.TagPair(HTMLHelper.HTMLTag.TT, assemblyInfo.Name));
                        break;
                }
            }
            stream.Undent();
            stream.WriteLine("");
        }

        // Warning, calling this is not thread safe (needs lock);
        public static void AddGlobalReportAssembly(ParseInfoCollector.DumpAssemblyInfo info, string name, string fileName)
        {
            // The header is written lazily on the first assembly after BeginGenerateGlobalReport,
            // so an enabled run with no assemblies creates no file.
            if (IsFirstGlobalItem)
            {
                WriteGlobalReportHeader();
                IsFirstGlobalItem = false;
            }

            ReportStreamWriter stream = GetGlobalStream();
            if (stream == null)
            {
                return;
            }

            stream.WriteSectionStart("Assembly " + name);
            stream.WriteLine("FullName: " + info.MainAssembly);
            stream.WriteLine("Filename: " + fileName);
            stream.Indent();

            AddReferencedAssemblies(info, stream);

            stream.WriteSectionEnd(); 
            stream.Close();
        }

        public static string GenerateReport(string filename,
                                            IResource resource,
                                            bool haserrors)
        {
            GlobalParseData parseData = GlobalParseData.Singleton();

            // The per-resource report name is filename plus .log.htm, and it is returned even if
            // nothing was reported.
            string reportName = filename + ".log.htm";

            // The second writer argument is the inverse of the detailed-report setting.
            ReportStreamWriter rsw = new ReportStreamWriter(reportName, !parseData.ProjectSettings.IsenableDReport, false);
            bool has_reports = resource.GenerateReport(rsw);

            // An error log entry is written only when the caller reported no errors but the
            // resource still produced report content. With detailed reports enabled, the message
            // links to the report file.
            if (haserrors == false && has_reports == true)
            {
                string msg;
                if (parseData.ProjectSettings.IsenableDReport)
                {
                    msg = Messages.ErrorLogMessage1 + " " + parseData.FormatLinkedMessage(Messages.ErrorLogMessage3, reportName);
                }else
                {
                    msg = Messages.ErrorLogMessage5;
                }

                parseData.AppTools.WriteLog(msg, ATLogType.LogWriteError);
            }


            rsw.Close();

            return reportName;
        }
        static ReportStreamWriter GetGlobalStream()
        {
            if (GlobalReportFileName != null)
            {
                return new ReportStreamWriter(GlobalReportFileName, false, true);
            }
            else
            {
                return null;
            }
        }

        internal static void WriteHeader(String title, ReportStreamWriter stream)
        {
            stream.WriteTitleSectionStart(title);

            stream.WriteLine("Date: " + System.DateTime.Today.ToShortDateString());
            stream.WriteLine("Passolo: " + GlobalParseData.Singleton().AppTools.GetEditionString());

            // GetCallingAssembly is the assembly whose code called WriteHeader. If it carries no
            // AssemblyFileVersionAttribute, the version reads Unknown.
            object[] attributes = System.Reflection.Assembly.GetCallingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyFileVersionAttribute), true);
            string fileVersion = "Unknown";
            if (attributes != null && attributes.Length > 0)
            {
                fileVersion = ((AssemblyFileVersionAttribute)attributes[0]).Version;
            }

            stream.WriteLine("DotNet Parser Version: " + fileVersion);

        }
    }
}
