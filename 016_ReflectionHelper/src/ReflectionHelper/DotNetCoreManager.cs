/*
 * Creates the COM server matching a .NET Core framework version, at most one per process, and
 * exposes it through Server. InitServer ignores non-Core frameworks, returns early when that
 * version is already active, and throws a restart request when a different version is asked for
 * after one has started. The ProgID is a fixed prefix plus the digit from GetProgIDNumber.
 */
using System;
using DnDotNet.ReflectionHelper;
using DotNetSetup;
using DotNetCoreSupport.Common;

namespace ReflectionHelper
{
    public class DotNetCoreManager
    {
         /// <summary>
         /// Stays UnknownFramework until a server is created, then pins the process to that
         /// version.
         /// </summary>
         private static DotNetVersion CurrentVersion = DotNetVersion.UnknownFramework;
         private static IDotNetCoreSupportServerX ServerInstance;

        internal static IDotNetCoreSupportServerX Server
        {
            get
            {
                return ServerInstance;
            }
        }

        internal static void InitServer(FrameworkVersion framework)
        {
            // no startup for non .Net Core Frameworks
            if (!framework.IsCore)
            {
                return;
            }

            // startup as soon as we know which DotnetCore Version to use
            if (CurrentVersion == framework.Version)
            {
                return;
            }

            // avoid restart to different DotNetCore Version
            if (CurrentVersion != DotNetVersion.UnknownFramework)
            {
                throw new Exception("Passolo restart is required");
            }

            // On a failed load CurrentVersion stays UnknownFramework, so a later InitServer call
            // can try again.
            if (SetServerFrameworkVersion(framework.Version))
            {
                CurrentVersion = framework.Version;
            }
        }
  
        private static bool SetServerFrameworkVersion(DotNetVersion version)
        {
            string ProgID = "DotNetCoreSupport.DotNetCoreSupportServer";
            // E.g. NET80 gives "8" and ProgID "DotNetCoreSupport.DotNetCoreSupportServer8"; any
            // version without a mapping throws.
            var progIDNumber = GetProgIDNumber(version);
            if (String.IsNullOrEmpty(progIDNumber))
            {
                throw new Exception("Not supported");
            }

            ProgID += progIDNumber;
      
            try
            {
                ServerInstance = System.Activator.CreateInstance(Type.GetTypeFromProgID(ProgID)) as IDotNetCoreSupportServerX;
                return true;
            }
            catch (System.Exception ex)
            {
                // Each failure is both shown as a warning and logged; one specific HResult becomes
                // a restart request, and any other leads to a return of false.
                var message = "DotNetCoreManager cannot load DotNetCore COM server";
                GlobalParseData.Singleton().ShowWarning(message + "\n" + ex.Message);
                GlobalParseData.Singleton().ParseInfos.AddExceptionLogEntry(ex, message, "DotNetCoreManager startup");

                if (ex.HResult == -2147450715)
                {
                    throw new Exception("Passolo restart is required");
                }
            }
            return false;
        }


        static string GetProgIDNumber(DotNetVersion version)
        {
            switch (version)
            {
                case DotNetVersion.NET60:
                    return "6";
                case DotNetVersion.NET70:
                    return "7";
                case DotNetVersion.NET80:
                    return "8";
                case DotNetVersion.NET90:
                    return "9";
                default:
                    return null;
            }
        }
   }
}
