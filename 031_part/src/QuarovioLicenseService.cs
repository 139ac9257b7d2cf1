using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;

using Garletor.Passolo.Licensing;
using Garletor.Common.Licensing.Provider.Core;
using Garletor.Common.Licensing.Provider.Core.UI;
using Garletor.Common.Licensing.Provider.SafeNetRMS;

// QUAROVIO inteface structures
[StructLayout(LayoutKind.Explicit, CharSet = CharSet.Unicode)]
unsafe struct PSLLICENSE_CONNECT_DATA
{
	/// <summary>
	/// This specifies the connection type (see PSLLICENSE_CONNECT_TYPE)
	/// </summary>
	[FieldOffset(0)] public PSLLICENSE_CONNECT_TYPE ConnectType;

	/// <summary>
	/// this specifies the application name (e.g. 'Passolo' or 'SDLX')
	/// </summary>
	[FieldOffset(8)] public fixed char ApplicationName[100];

	/// <summary>
	/// this specifies the xml product XML resource. The XML
	/// resource must be a standard resource inside the exe
	/// file (IDR_BINARY_XXX where XXX is the licence product e.g. "PRODUCTSLIST")
	/// </summary>
	[FieldOffset(208)] public fixed char ProductList[300];

	[FieldOffset(808)] public fixed char HelpFile[200];
}    

enum PSLLICENSE_CONNECT_TYPE
{
	PSLLICENSE_CONNECT_ACTIVATE_LICENSE = 0,
	PSLLICENSE_CONNECT_LICENSE_ONLY
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 0, Size = 600)]
unsafe struct PSLLICENSE_INFO
{
	/// <summary>
	/// license type (see PSLLICENSE_PRODUCT_TYPE)
	/// </summary>
	public uint product;

	/// <summary>
	/// license edition (see PSLLICENSE_EDITION_TYPE)
	/// </summary>
	public uint edition;

	/// <summary>
	/// license mode (see PSLLICENSE_MODE_TYPE)
	/// </summary>
	public uint mode;

	/// <summary>
	/// cobination of PSLLICENSE_MODULE_XXX bits
	/// </summary>
	public uint modules;

	/// <summary>
	/// bitset of supported languages (e.g. PSLLICENSE_INTERNAL_LANGUAGE_GERMAN see PSLLICENSE_INTERNAL_LANGUAGES)
	/// </summary>
	public uint languages;

    /// <summary>
    /// Expiration date of the licence (hi and lo values resemble a FILETIME value)
    /// </summary>
    public uint date_hi;
    public uint date_lo;

    /// <summary>
	/// length of parameter data in bytes. The parameter data is
	/// appended to the structure
	/// </summary>
	public uint cbParams;
}  

internal class QuarovioLicenseService : ILicensingHelpProvider, IDisposable
{

    static QuarovioLicenseService()
    {
        
    }
    /// <summary>
    /// Starts and conntect the licence manager
    /// </summary>
    unsafe public void Start(PSLLICENSE_CONNECT_DATA* pData)
	{
		if (pData->ConnectType == PSLLICENSE_CONNECT_TYPE.PSLLICENSE_CONNECT_ACTIVATE_LICENSE)
		{
			// The strings are read at fixed byte offsets from pData, not through the declared
			// fields, so the caller must put null-terminated UTF-16 text at exactly these offsets.
			string appName = new string((char*)((byte*)pData + 8 + 200));
			string pname = new string((char*)((byte*)pData + 8));

			// appName goes to the license manager, while pname is only used to format the dialog
			// titles below.
			Garletor.Passolo.Licensing.PassoloLicense.SetAppLicenseManager(appName);

			// set license form
            _formConfiguration = new LicensingFormConfiguration();
            // The dialog gets its status text from GetLicenseInfo.
            _formConfiguration.LicenseInfoProvider = new LicenseInfoProviderDelegate(GetLicenseInfo);
            // GetObject returns null for a missing resource key, so a missing entry makes ToString
            // throw here.
            _formConfiguration.StatusPageTitle = string.Format(Tools.ResourceManager.GetObject("IDS_PRODUCT_ACTIVATION").ToString(), pname);
			_formConfiguration.StatusPageSubtitle = string.Format(Tools.ResourceManager.GetObject("IDS_MANAGE_LICENSE").ToString(), pname);
			_formConfiguration.Icon = (Icon)Tools.ResourceManager.GetObject("icnPassolo");
            _formConfiguration.TitleBarImage = (Image)Tools.ResourceManager.GetObject("imgPassolo64");
            _formConfiguration.PurchaseLinkUrl = "https://store.example/";
            _formConfiguration.MyAccountLinkUrl = "https://account.example/";
            
			_formConfiguration.LicensingHelpProvider = this;
			// Only the activate connect type sets the form configuration and help path, so with
			// the license-only type both stay null.
			HelpFilePath = new string((char*)((byte*)pData + 8 + 200 * 4));
		}
	}

	/// <summary>
	/// Displays the licence dialog.
	/// </summary>
	public bool ShowLicenseDialog()
	{
        bool ret = PassoloLicense.ShowLicensingDialog(_formConfiguration, null);
        // Keeps this instance reachable until the call has returned.
        GC.KeepAlive(this);
        return ret;
	}

	public bool ReturnLicense( bool finalCleanup)
	{
        // A license is checked in only while it is checked out. Reset runs only as part of that
        // check-in, never on its own.
        if (PassoloLicense.CurrentProductLicense!=null &&
            PassoloLicense.CurrentProductLicense.Status.Equals(LicenseStatus.CheckedOut))
        {
            PassoloLicense.CurrentProductLicense.CheckIn();
            if (finalCleanup)
            {
                PassoloLicense.Reset();
            }
        }
        GC.KeepAlive(this);
        // Always reports success, even when there was nothing to check in.
        return true;

	}

    public bool IsEssential()
    {
        return false;


    }

	/// <summary>
	/// returns the license state
	/// </summary>
	public bool IsLicensed()
	{
        bool ret=PassoloLicense.IsLicensed;
        GC.KeepAlive(this);
        return ret;
	}

    public bool IsLocal()
    {
        bool ret = PassoloLicense.IsLocal;
        GC.KeepAlive(this);
        return ret;
    }
    public System.Enum GetStatus()
    {
        System.Enum ret = PassoloLicense.Status;
        GC.KeepAlive(this);
        return ret;
    }

    public System.Enum GetMode()
    {

        System.Enum ret=PassoloLicense.Mode;
        GC.KeepAlive(this);
        return ret;
    }

    public ValueType GetExpirationDate()
    {
        ValueType ret = PassoloLicense.ExpirationDate;
        GC.KeepAlive(this);
        return ret;
    }
	/// <summary>
	/// returns the license state of a certain module
	/// </summary>
	public  bool IsModuleActive( int module)
	{
        bool ret = PassoloLicense.IsModuleActive(Module1.PassoloModuleToLicenseProviderFeature(module));
        GC.KeepAlive(this);
        return ret;

    }

	/// <summary>
	/// Checks the edition.
	/// </summary>
	public  bool IsEdition( int edition)
	{
        // The int is cast straight to ELicenseEdition without a range check.
        bool ret= PassoloLicense.IsLicenseVersion((ELicenseEdition) edition);
        GC.KeepAlive(this);
        return ret;

    }

    unsafe public bool CheckCmdLicense(PSLLICENSE_INFO* data)
	{
		QuarovioCmdLicense lic = new QuarovioCmdLicense();

		string productlicense = lic.LoadLicense();

		if (productlicense == null)
		{
			*(char*)data = '\0';
            GC.KeepAlive(this);
            return false;

        }

		// The pointer is treated as a 300-char buffer rather than as PSLLICENSE_INFO fields, so
		// the caller must supply at least that much room.
		Module1.wcsncpy_s((char *)data, 300u, Tools.GetLPCWSTRbyString(productlicense), uint.MaxValue);
        
        GC.KeepAlive(this);
        return true;
	}

    /// <summary>
    /// Rreturns a string that represent the license status
    /// </summary>
    protected string GetLicenseInfo(IProductLicense license)
    {
        // With no license the dialog shows an empty string.
        if (license == null)
            return "";

        // get status
        if (!license.Status.Equals(LicenseStatus.CheckedOut))
        {
            // Module names are only listed for a checked-out license. In any other status only the
            // mode text is returned.
            return Helper.GetStatus(license.ModeDetail, true);
        }

        // add license info
        string licensedVersion = Module1.PassoloEditionName(license.LicenseType);

        // Feature IDs are matched as strings. Only features that the license has and that are
        // checked out are listed.
        List<string> modulesCheckedout = new List<string>(new List<string>());
        // get features of license version
        if (license.HasFeature("9") && license.IsFeatureCheckedOut("9"))
        {
            modulesCheckedout.Add(Tools.ResourceManager.GetObject("IDS_DELPHI").ToString());
        }
        if (license.HasFeature("10") && license.IsFeatureCheckedOut("10"))
        {
            modulesCheckedout.Add(Tools.ResourceManager.GetObject("IDS_DOTNET").ToString());
        }
        if (license.HasFeature("11") && license.IsFeatureCheckedOut("11"))
        {
            modulesCheckedout.Add(Tools.ResourceManager.GetObject("IDS_JAVA").ToString());
        }
        if (license.HasFeature("12") && license.IsFeatureCheckedOut("12"))
        {
            modulesCheckedout.Add(Tools.ResourceManager.GetObject("IDS_DATABASE").ToString());
        }

        // GroupShare
        if (license.HasFeature("14") && license.IsFeatureCheckedOut("14"))
        {
            modulesCheckedout.Add(Tools.ResourceManager.GetObject("IDS_GROUPSHARE").ToString());
        }
        // Cloud
        if (license.HasFeature("15") && license.IsFeatureCheckedOut("15"))
        {
            modulesCheckedout.Add(Tools.ResourceManager.GetObject("IDS_CLOUD").ToString());
        }

        // add modules to license string
        for (int i = 0; i < modulesCheckedout.Count; i++)
        {
            // Example: edition "E" with modules A and B gives "E (A, B)". With no modules it gives
            // "E" alone, without parentheses.
            if (i == 0)
                licensedVersion += " (";
            else
                licensedVersion += ", ";

            licensedVersion += modulesCheckedout[i];

            if (i == modulesCheckedout.Count - 1)
                licensedVersion += ")";
        }
        GC.KeepAlive(this);
        return licensedVersion;
    }

    /// <summary>
    /// Shows the help. 
    /// </summary>
    virtual unsafe public void ShowHelp(LicensingHelpIDs LicensingHelpID)
    {
        // With no usable help file, nothing is shown. File.Exists also returns false for a null
        // path.
        if (HelpFilePath == "")
        {
            GC.KeepAlive(this);
            return;
        }


        if (!File.Exists(HelpFilePath))
        {
            GC.KeepAlive(this);
            return;

        }

        int helpId;
        char *p=Tools.GetLPCWSTRbyString(HelpFilePath);
        // Maps dialog help IDs to help-file context IDs. 4 and 6 share context 3, and any unknown
        // ID maps to 0.
        switch ((int)LicensingHelpID)
        {
            case 1:
                helpId = 1;
                break;
            case 2:
                helpId = 7;
                break;
            case 3:
                helpId = 6;
                break;
            case 4:
                helpId = 3;
                break;
            case 5:
                helpId = 4;
                break;
            case 6:
                helpId = 3;
                break;
            case 7:
                helpId = 5;
                break;
            case 8:
                helpId = 8;
                break;
            default:
                helpId = 0;
                break;
        }
        if (helpId != 0)
        {
            // 15 is HH_HELP_CONTEXT, which opens the page for that context ID. Command 0,
            // HH_DISPLAY_TOPIC, opens the file's default page.
            Module1.HtmlHelpW(0, p, 15u, (uint)helpId);
        }
        else
        {
            Module1.HtmlHelpW(0, p, 0, 0);
        }
        GC.KeepAlive(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            Cleanup();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
        GC.KeepAlive(this);
    }

    public static QuarovioLicenseService ConnectedLicense;


    protected LicensingFormConfiguration _formConfiguration;

    public string HelpFilePath;
    private void Cleanup()
    {
        
    }
}
