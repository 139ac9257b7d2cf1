/*
 * Runs a callback in a separate AppDomain configured from the current domain's settings, then
 * unloads that domain and starts a background thread.
 */
using System;
using System.Globalization;
using System.Security.Policy;
using System.Threading;

[Serializable]
internal partial class DomainWorker
{
    // Public Fields
    public uint CustomFile;
    public uint AppTools;
    public uint AddIn;
    public uint SourceFile;
    public uint SuccessPtr;
    public uint AddinPath;
    public uint CallBackPtr;
    public uint DataPtr;
    public int Action;

    // Methods
    public unsafe void Go()
    {
        // Fixes the culture of the calling thread to en-US before any other work.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        var setupInformation = AppDomain.CurrentDomain.SetupInformation;
        
        // AddinPath is read as the address of a null-terminated UTF-16 string. The file name is
        // appended directly to it, so the string must already end with a backslash.
        setupInformation.ConfigurationFile = new string((char*)AddinPath) + "Delphi\\DelphiDLL8.dll.config";
        setupInformation.PrivateBinPath = "system\\Delphi";

        // The new domain takes the modified setup, including the config file and private bin path
        // set above.
        var domain = AppDomain.CreateDomain("MyDomain", null, setupInformation);
        domain.DoCallBack(new CrossAppDomainDelegate(CallBack));
        // The domain is unloaded as soon as the callback returns, so the thread started next does
        // not run in it.
        AppDomain.Unload(domain);

        new Thread(new ThreadStart(ModuleFunctions.ThreadProc)).Start();
    }
}
