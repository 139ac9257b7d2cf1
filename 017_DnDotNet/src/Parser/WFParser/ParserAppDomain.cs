/*
 * Parses a .NET file inside a separate application domain and copies the outcome back into the
 * calling domain's GlobalParseData. The runner object's Invoke calls Parse, which fills that
 * domain's GlobalParseData singleton, and SetResults then stores the key values as named AppDomain
 * data. GetResults reads those values back into the caller's singleton. ParseDotNetFile then uses
 * those copied values for Win32 resource handling and assembly signing. With assembly caching on,
 * a single sandbox domain is kept in SingletonData between parses and is only unloaded by
 * ClearAssemblyCache. Otherwise a new domain is created per parse and unloaded right after its
 * results are read.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Collections.Generic;
using Pass.AddIn.Core;
using DnDotNet.ReflectionHelper;
using DotNetCoreSupport.Common;
using ReflectionHelper;   
using DnDotNet.Tools;
using DnDotNet.Parser.Resources;
using DnDotNet.ProblemReport;
using ReflectionHelper.Assembly;
using ResourceReaderWriter;
using DraviRia;
using WinResParser;

namespace DnDotNet.Parser.WFParser
{
    /// <summary>
    /// This class ensures an isolated create and run of a new application domain
    /// </summary>
    internal class ParserAppDomain
    {
               
        #region Singleton
        /// <summary>
        /// Created lazily by Singleton(). Its PersistantAppDomain holds the cached sandbox domain
        /// between parses when assembly caching is enabled.
        /// </summary>
        private static SingletonData _SingletonData;
        /// <summary>
        /// Builds the holder on the first call and returns the same instance afterwards.
        /// </summary>
        private static SingletonData Singleton()
        {
            if (_SingletonData == null)
            {
                _SingletonData = new SingletonData();
            }
            return _SingletonData;
        }
        #endregion Singleton

        #region Application Domain
        /// <summary>
        /// Parse .net filename
        /// </summary>
        /// <returns></returns>
        public static long ParseDotNetFile(string filename, enmParsingTypes action, CPAICustomFile customFile)
        {
            GlobalParseData gp = GlobalParseData.Singleton();
            // Settings are initialized in this calling domain because the extraction flags and
            // signing paths read below come from this instance's ProjectSettings, not from the
            // sandbox.
            gp.InitializeParserSettings(gp.AddIn, customFile.GetProject());

            // When this returns, gp.ParseInfos, gp.IsSilverLightAssembly and gp.DotNetFramework
            // hold the values GetResults copied back from the parsing domain, and the checks below
            // depend on them.
            long result = ParseUsingAppDomain(filename, action, customFile, gp.AddIn, gp.AppTools, gp.ProjectSettings.IsCacheAssemblies);
            
            // Post-processing runs only after a zero result and only for files the resource
            // factory classifies as assembly resources.
            if (result == 0 && DnDotNet.Parser.Resources.ResourceFactory.IsAssemblyResource(filename))
            {
                if (!gp.IsSilverLightAssembly)
                {
                    // The custom file's code page is passed on so the Win32 resource handler can
                    // decode its text.
                    int codepage = (int)customFile.GetProperty(CustFileProperty.CodePage, PropSelectionType.One);
                    // Whether the target is a satellite assembly is derived from the target file
                    // path together with the parsing action.
                    bool issatelliteassembly = ResourceFactory.IsTargetSatelliteAssembly(customFile.GetProperty(CustFileProperty.TargetFilePath, PropSelectionType.One) as string, action);
                    WindowsResourceParser.HandleWindowsResources(filename, action, codepage, customFile, 
                        gp.ProjectSettings.IsExtractBitmaps,
                        gp.ProjectSettings.IsExtractIconsCursors,
                        gp.ProjectSettings.IsExtractBinaries,
                        issatelliteassembly);
                }
                
                // Signing applies only to text generation, which produces a new target assembly.
                if (action == enmParsingTypes.Pts_Textgeneration)
                {
                    EnmAssemblySignature es = gp.ParseInfos.GetAssemblySignature();
                    // NoAssembly and UndefinedAssembly skip signing, and only signed or
                    // delay-signed assemblies reach the signing call below.
                    if (result == 0 && es != EnmAssemblySignature.NoAssembly && es != EnmAssemblySignature.UndefinedAssembly)
                    {
                        if (es == EnmAssemblySignature.SignedAssembly || es == EnmAssemblySignature.DelaySignedAssembly)
                        {
                            string outlog = customFile.GetProject().GetProperty(ProjectProperties.LogFilePath) as string;

                            string srcfile = customFile.GetProperty(CustFileProperty.TargetFilePath, PropSelectionType.One) as string;

                            // The default key file is the one the parse recorded for the source
                            // assembly.
                            string keyfile = gp.ParseInfos.KeyFileName;

                            // A non-empty project signing file overrides the recorded key. For
                            // example, Isusefilepath true with Signingfilepath "keys\a.snk" signs
                            // with "keys\a.snk"; an empty path keeps the recorded key file.
                            if (gp.ProjectSettings.Isusefilepath && !string.IsNullOrEmpty(gp.ProjectSettings.Signingfilepath))
                            {
                                keyfile = gp.ProjectSettings.Signingfilepath; ;
                            }

                            // A delay-signed source produces a delay-signed target.
                            bool delaysign = (es == EnmAssemblySignature.DelaySignedAssembly);

                            // Picks the framework type from the framework text returned by the
                            // sandbox parse.
                            DotNetVersion fwType = global::ReflectionHelper.DotNetVersionInfo.GetFrameworkType(gp.DotNetFramework);

                            // The signing directory is only passed when the project does not use
                            // an explicit key file path; otherwise it stays null.
                            string signingDir = null;
                            if (!gp.ProjectSettings.Isusefilepath)
                            {
                                signingDir = gp.ProjectSettings.Signingdirpath;
                            }

                            TargetBuildLib.BuildResult res = TargetBuildLib.TargetBuilder.SignTargetAssembly(outlog, filename, srcfile, signingDir, delaysign, keyfile, fwType);
                            // A non-null build result carries failure messages. Both the main
                            // message and any inner message are written to the error log, but the
                            // parse result is left unchanged.
                            if (res != null)
                            {
                                gp.AppTools.WriteLog(res.ExceptionMessage, ATLogType.Error);
                                if (res.InnerExceptionMessage != null)
                                {
                                    gp.AppTools.WriteLog(res.InnerExceptionMessage, ATLogType.Error);
                                }
                            }
                        }
                    }

                }
            }
            // Signing and Win32 resource handling do not change the returned value, which is the
            // sandbox parse result.
            return result;
        }


        /// <summary>
        /// Runs on a helper thread. Any exception from unloading is swallowed so that the thread
        /// ends quietly.
        /// </summary>
        private static void ClearAssemblyCacheThread(object appDomain)
        {
            try
            {
                AppDomain domain = (AppDomain)appDomain;
                AppDomain.Unload(domain);
            }
            catch (Exception)
            {
                // Ignore errors on unload
            }
        }

        /// <summary>
        /// Unloads the domain on a separate thread and waits at most 10000 ms for it. The caller
        /// returns after that limit whether or not the unload finished.
        /// </summary>
        private static void ClearAssemblyCacheThreadTimeLimited(object appDomain)
        {
            // We need Time Limit here since the Unload sometimes Hangs
            try
            {
                var unloadThread = new Thread(ClearAssemblyCacheThread);
                unloadThread.Start(appDomain);

                // Wait 10 seconds for the thread to complete
                var ts = TimeSpan.FromMilliseconds(10000);

                // If Join times out, the helper thread is aborted and the method returns without a
                // finished unload. Any exception on this path is ignored.
                if (!unloadThread.Join(ts))
                {
                    unloadThread.Abort();
                }
            }
            catch (Exception)
            {
                // Ignore
            }
        }

        /// <summary>
        /// Unloads the cached sandbox, if any. The next cached parse then has to build a new
        /// domain, with assemblies loaded afresh.
        /// </summary>
        public static void ClearAssemblyCache()
        {
            if (Singleton().PersistantAppDomain == null)
            {
                return;
            }
            ClearAssemblyCacheThreadTimeLimited(Singleton().PersistantAppDomain);
            // Cleared even when the unload timed out, so the old domain is never handed out again.
            Singleton().PersistantAppDomain = null;
        }



        /// <summary>
        /// Parse using new Application Domain
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="action"></param>
        /// <param name="customFile"></param>
        /// <param name="addin"></param>
        /// <param name="apptools"></param>
        /// <returns></returns>
        private static long ParseUsingAppDomain(string filename, enmParsingTypes action, 
            CPAICustomFile customFile, CPAIAddIn addin, CPAIApplicationTools apptools, bool cacheassemblies)
        {
            GlobalParseData gp = GlobalParseData.Singleton();
            // The new domain starts from this domain's setup and then has its base, private bin
            // path and config file adjusted.
            AppDomainSetup adSetup = AppDomain.CurrentDomain.SetupInformation;
            // Appends a dummy file name and takes its directory, which yields the base directory.
            // For example, "C:\App" becomes "C:\App\xx" and then "C:\App".
            adSetup.ApplicationBase = Path.GetDirectoryName(adSetup.ApplicationBase + @"\xx");
            // Points probing at the add-in folder so the add-in's own assemblies resolve inside
            // the new domain.
            adSetup.PrivateBinPath = DotNetHelper.GetAddInPath();

            // Need to hard set the config path
            adSetup.ConfigurationFile = DotNetHelper.GetAddInPath() + "\\DnDotNet.dll.config";

            // Need to allow enum retrieving from
            // .NET framework enumerators
            // (Mono's AppDomainSetup has no SandboxInterop: set where the runtime has it.)
            typeof(AppDomainSetup).GetProperty("SandboxInterop")?.SetValue(adSetup, true);

            AppDomain domainRunner;
            AppDomain domain;

            IAppDomainRunner runner;

            // Caching reuses one sandbox, so assemblies it already loaded stay loaded for later
            // parses.
            if (cacheassemblies)
            {
                // Large files will use the cached AppDomain
                // Slower at startup, but a lot faster than large files

                if (Singleton().PersistantAppDomain == null)
                {
                    // Created only on the first cached parse, or after ClearAssemblyCache reset
                    // it.
                    Singleton().PersistantAppDomain = AppDomain.CreateDomain("Sandbox", null, adSetup); ;
                }
                domainRunner = Singleton().PersistantAppDomain;
                // The marshal-by-reference wrapper reaches the sandbox as a proxy, so its Invoke
                // and SetResults run back in this domain. That is why results are read from the
                // current domain below.
                runner = new AppDomainRunnerMarshal(filename, action, customFile, addin, apptools);
                domain = AppDomain.CurrentDomain;
            }
            else
            {
                // A fresh domain is created for each uncached parse and unloaded at the end of
                // this method.
                domainRunner = AppDomain.CreateDomain("Sandbox", null, adSetup);
                 // The serializable runner is copied into the sandbox with the callback, so
                 // SetResults stores its data in that domain, and results are read from there.
                 runner =  new AppDomainRunner(filename, action, customFile, addin, apptools);
                 domain = domainRunner;
            }

            // Do not allow exception to halt the parse
            try
            {
                // Exceptions from the callback are swallowed so that a failing parse does not stop
                // the caller.
                domainRunner.DoCallBack(runner.Invoke);
            }
            catch
            {
            }


            // Must run before the uncached domain is unloaded, since the results live in that
            // domain's data slots.
            long result =  runner.GetResults(gp, domain);

            if (!cacheassemblies)
            {
                // Only the per-call domain is unloaded here; the cached one stays until
                // ClearAssemblyCache.
                ClearAssemblyCacheThreadTimeLimited(domainRunner);
            }
            return result;
        }
        #endregion Application Domain

    }

    /// <summary>
    /// Ensures we have a marshaled object
    /// which will succeed in reading results
    /// from the AppDomain
    /// 
    /// The normal !MarshalByRefObject will hang
    /// - since the Domain won't release 
    /// the object
    /// 
    /// WorkOnContextBound object do not
    /// work over AppDOmain boundaries
    /// </summary>
    [Serializable]
    internal class AppDomainRunnerMarshal
        : MarshalByRefObject, IAppDomainRunner
    {

        /// <summary>
        /// The wrapped runner does the actual parse and result handling. This class only forwards
        /// to it.
        /// </summary>
        private AppDomainRunner Runner;

        internal AppDomainRunnerMarshal(string filename, enmParsingTypes action,
            CPAICustomFile customFile, CPAIAddIn addin, CPAIApplicationTools apptools)
        {
            Runner = new AppDomainRunner(filename, action, customFile, addin, apptools);
        }

        /// <summary>
        /// Returning null gives the remoting lease no expiry, so the proxy held across the domain
        /// boundary does not time out during a long parse.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// Called through the proxy from the sandbox callback. It forwards to the wrapped runner's
        /// parse-and-store step.
        /// </summary>
        public void Invoke()
        {
            Runner.Invoke();
        }

        /// <summary>
        /// Forwards to the wrapped runner, which reads back the values its SetResults stored in the
        /// given domain.
        /// </summary>
        public long  GetResults(GlobalParseData gp, AppDomain domain)
        {
            return Runner.GetResults(gp, domain);
        }

    }

    /// <summary>
    /// Carries the parse arguments into the target domain and runs the parse there. It stores
    /// outcomes as AppDomain data, and GetResults later restores them into a caller's
    /// GlobalParseData.
    /// </summary>
    [Serializable]
    internal class AppDomainRunner
        : IAppDomainRunner
    {
        /// <summary>
        /// Returned by the validate action for a valid resource. SetResults treats it like success
        /// and stores no error text for it.
        /// </summary>
        private const long ELNEMEX_ERROR_PARSE_SILENTLY_CANCELED = 0x800400AA;

        private String _FileName;
        private enmParsingTypes _Action;
        private CPAICustomFile _CustomFile;
        private CPAIApplicationTools _AppTools;
        private CPAIAddIn _Addin;

        internal AppDomainRunner(string filename, 
            enmParsingTypes action, CPAICustomFile customFile, CPAIAddIn addin, CPAIApplicationTools apptools)
        {
            _FileName = filename;
            _Action = action;
            _CustomFile = customFile;
            _Addin = addin;
            _AppTools = apptools;
        }


        /// <summary>
        /// Parse .net file
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        internal static long Parse(String fileName, enmParsingTypes action, CPAICustomFile customFile, CPAIAddIn addin, CPAIApplicationTools apptools)
        {
            // This is the singleton of the domain Parse runs in. In a separate domain it is a
            // different instance from the caller's, which is why results are copied back through
            // AppDomain data.
            GlobalParseData gp = GlobalParseData.Singleton();
            gp.Action = action;
            gp.CustomFile = customFile;
            gp.AppTools = apptools;

            gp.InitializeParserSettings(addin, customFile.GetProject());

            // Clears the collected problem-report information so that nothing carries over from a
            // previous parse in the same domain.
            gp.ParseInfos.Reset();  // ProblemReport

            DotNetLog.Enable(gp.CommonSettings?.LogFile);

            // The "{" here and the "}" at the end bracket this parse's log entries.
            DotNetLog.Info("PARSE " + action.ToString() + " " + fileName, "");
            DotNetLog.Info("{", "");

            // Stays -1 when no resource can be created or the action matches no case below.
            long res = -1;

            try
            {
                // A missing file returns the logged error at once. This return also skips
                // DoneFramework and the closing log line at the end of the method.
                if (!System.IO.File.Exists(fileName))
                {
                    return gp.LogError(Messages.SourceFileNotFound);
                }

                // Reset Framework before parsing a .NET file, since extended assembly reference 
                // paths may have been set when parsing a previous assembly
                DotNetParser.ResetAssemblyPaths(fileName, null);

                var resource = DnDotNet.Parser.Resources.ResourceFactory.CreateMainResource(fileName);
                // A null resource leaves the result at -1 without logging an error.
                if (resource != null)
                {
                    switch (action)
                    {
                        case enmParsingTypes.Pts_Validate:
                            // A valid resource yields the silently-canceled code rather than
                            // success, and an invalid one yields -1.
                            res = resource.IsValidResource() ? ELNEMEX_ERROR_PARSE_SILENTLY_CANCELED : -1;
                            break;
                        case enmParsingTypes.Pts_ListResources:
                            res = resource.ListContent();
                            break;
                        case enmParsingTypes.Pts_Parse:
                        case enmParsingTypes.Pts_Textgeneration:
                        case enmParsingTypes.Pts_SilentParse:

					        // All three parse actions share this path; the action checks below
					        // decide which later steps run.
					        res = resource.Parse();

                            string error = null;
                            if (action == enmParsingTypes.Pts_Textgeneration)
                            {
                                // For text generation, the old target file is removed and a report
                                // is written before the parse result is checked.
                                deleteTargetFile(customFile);
                                error = ReportGenerator.GenerateReport(fileName, resource, res != Defines.ELNEMEX_ERROR_NONE);
                            }

                            // Any non-success code leaves the later steps undone. Only -1 is
                            // turned into a logged message, and other codes are returned
                            // unchanged.
                            if (res != Defines.ELNEMEX_ERROR_NONE)
                            {
                            	if (res == -1)
                            	{
                                    error = ReportGenerator.GenerateReport(fileName, resource, res != Defines.ELNEMEX_ERROR_NONE);

                            	    string msg;

                                    // When the report generator returned an error string, the
                                    // message links to it; otherwise a plain message is logged.
                                    if (error != null)
                                    {
                                        msg = Messages.ErrorLogMessage2 + " " + gp.FormatLinkedMessage(Messages.ErrorLogMessage3, error);
                                    }
                                    else
                                    {
                                        msg = Messages.ErrorLogMessage4;
                                    }

                                    // The code returned by LogError replaces -1 as the result.
                                    res = gp.LogError(msg);
                            	}
                            }
                            else
							{
                                // Runs only after a successful parse, and its code becomes the
                                // result used by the steps below.
                                res = resource.ToFromPassolo();

                                if (action == enmParsingTypes.Pts_Parse)
                                {
                                    // Referenced assemblies are stored or removed in the project
                                    // only when the previous step succeeded. The report is
                                    // generated either way.
                                    if (res == Defines.ELNEMEX_ERROR_NONE)
                                    {
                                        StoreEmbeddedAssembliesInResFile(addin, customFile, fileName, resource);
                                    }

                                    error = ReportGenerator.GenerateReport(fileName, resource, res != Defines.ELNEMEX_ERROR_NONE);
                                }

                                // Text generation reduces the resource and then writes the target
                                // file. The result of GenerateTarget is the one returned.
                                if ((res == Defines.ELNEMEX_ERROR_NONE) && (action == enmParsingTypes.Pts_Textgeneration))
                                {
                                    res = resource.Reduce();
                                    res = resource.GenerateTarget(fileName, customFile.GetProperty(CustFileProperty.TargetFilePath, PropSelectionType.One) as string);
                                }
                            }

                            
                            break;
                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions anywhere in the parse are logged with the file name and turned into a
                // logged error result.
                DotNetLog.Fail(ex, "Parse " + fileName);
                string msg = string.Format(Messages.ParseErrorPrefix, DotNetLog.GetExceptionMessage(ex));
                res = gp.LogError(msg);
            }

            // Runs after both success and exceptions. Only the missing-file return skips it.
            DotNetHelper.DoneFramework();
            
            DotNetLog.Info("}","");
            return res;
        }

        /// <summary>
        /// Store all referenced assembly in the .res file
        /// </summary>
        /// <param name="customFile"></param>
        /// <param name="fileName"></param>
        /// <param name="resource"></param>
        private static void StoreEmbeddedAssembliesInResFile(CPAIAddIn addin, CPAICustomFile customFile, string fileName, IResource resource)
        {
            CPAIProject project = customFile.GetProject();

            // Without a project there is nowhere to store or delete resource files.
            if (project == null)
            {
                return;
            }

            // Walks every assembly the definitions manager recorded for this parse.
            List<DotNetAssembly> references = DotNetAssemblyManager.Definitions.GetAssemblyFileList();

            GlobalParseData gp = GlobalParseData.Singleton();

            // Both the parsed file and each reference path are lowercased, so matching the parsed
            // file against its own entry ignores case.
            fileName = fileName.ToLower();

            foreach (DotNetAssembly asm in references)
            {
                string refAsmFilePath = asm.AssemblyPath;

                // References without a path or with an error are skipped. A warning is shown only
                // when embedding is enabled.
                if ((refAsmFilePath == null) || asm.IsError())  // Ignore
                {
                    if (gp.ProjectSettings.IsEmbedRefAssemblies)
                    {
                        gp.ShowWarning("Embed referenced assemblies error - " + asm.Error);
                    }
                    continue;
                }

                // Resource files are keyed by the bare file name, so two references with the same
                // name in different folders share one entry.
                string filename = Path.GetFileName(refAsmFilePath);

                if (gp.ProjectSettings.IsEmbedRefAssemblies)
                {
                    // The parsed assembly itself is not stored as one of its own references.
                    if (!fileName.Equals(refAsmFilePath.ToLower()))
                    {
                        // Stores the reference in the project under its file name.
                        project.StoreResFile(addin, filename, refAsmFilePath);
                    }
                }
                else
                {
                    // Make sure to remove, since we might be running Apply Changes on an existing project
                    project.DeleteResFile(addin, filename);
                }
            }
        }


        /// <summary>
        /// Delete the generated file manual since c++ often doesn't handle exceptions well
        /// </summary>
        /// <param name="customFile"></param>
        private static void deleteTargetFile(CPAICustomFile customFile)
        {
            // A missing target path or file means there is nothing to delete, and a failed delete
            // is ignored.
            var property = customFile.GetProperty(CustFileProperty.TargetFilePath, PropSelectionType.One) as string;
            if (property != null && File.Exists(property))
            {
                try
                {
                    File.Delete(property);
                }
                catch 
                {
                }
            }
        }

        /// <summary>
        /// Entry point of the domain callback. It turns any escaping exception into a logged error,
        /// then stores the result for the caller.
        /// </summary>
        public void Invoke()
        {
            GlobalParseData gp = GlobalParseData.Singleton();

            long res;
            try
            {
                res = Parse(_FileName, _Action, _CustomFile, _Addin, _AppTools);
            }
            catch (Exception ex)
            {
                // Parse catches its own exceptions. This catch covers anything that still escapes
                // from it.
                res = gp.LogError(string.Format(Messages.ParseErrorPrefix, DotNetLog.GetExceptionMessage(ex)));
            }
 
            SetResults(gp, res);
        }



        /// <summary>
        /// Set results for CrossDomain
        /// </summary>
        /// <returns></returns>
        private void SetResults(GlobalParseData gp, long result)
        {
            // Error text is stored only for real failures. For success or the silently-canceled
            // code the slot holds null, and GetResults then leaves the caller's error unchanged.
            string error =  (result == Defines.ELNEMEX_ERROR_NONE || result == ELNEMEX_ERROR_PARSE_SILENTLY_CANCELED) ? null : gp.Error;

            ParseInfoCollector pic = gp.ParseInfos;

            AppDomain curDom = AppDomain.CurrentDomain;
            curDom.SetData("Error", error);
            curDom.SetData("Result", result);
            // Stored as an int and cast back to the enum in GetResults. The slot names here must
            // match the ones read there.
            curDom.SetData("AssemblySignature", (int)pic.GetAssemblySignature());
            curDom.SetData("KeyFileName", pic.KeyFileName);
            curDom.SetData("DotNetFramework", pic.DotNetFrameworkText);
            curDom.SetData("IsSilverlightAssembly", gp.IsSilverLightAssembly);
            curDom.SetData("SatelliteContractVersion", pic.SatelliteContractVersion);
        }

        /// <summary>
        /// Reads the named slots from whichever domain SetResults ran in: the sandbox for a plain
        /// runner, or the current domain for the marshaled wrapper.
        /// </summary>
        public long GetResults(GlobalParseData gp, AppDomain domain)
        {
            object err = domain.GetData("Error");
            // A null error slot leaves gp.Error as it was.
            if (err != null)
            {
                gp.Error = (string)err;
            }

            // The Result slot is unboxed as a long, matching the long stored by SetResults.
            long result = (long)domain.GetData("Result");

            // The stored int is unboxed straight to the enum, and the signature is then used by
            // the signing step in ParseDotNetFile.
            gp.ParseInfos.SetAssemblySignature((EnmAssemblySignature)domain.GetData("AssemblySignature"));

            gp.ParseInfos.KeyFileName = (string)domain.GetData("KeyFileName");

            gp.DotNetFramework = (string)domain.GetData("DotNetFramework");

            gp.IsSilverLightAssembly = (bool)domain.GetData("IsSilverlightAssembly");

            gp.ParseInfos.SatelliteContractVersion = (string)domain.GetData("SatelliteContractVersion");

            return result;
        }

    }
}
