using System;
using System.Runtime.InteropServices;

using Garletor.Passolo.Licensing;

/// <summary>
/// Global functions of the bridge: the host's module and edition numbers mapped to the licensing
/// layer, the C runtime's bounded wide-string copy and the HTML Help import.
/// </summary>
internal static unsafe class Module1
{
	// PSLLICENSE_MODULE_XXX: the host's module bits (see PSLLICENSE_INFO.modules), in the order of
	// the module features of LicenseFeature.
	public const int PSLLICENSE_MODULE_DELPHI = 0x01;
	public const int PSLLICENSE_MODULE_DOTNET = 0x02;
	public const int PSLLICENSE_MODULE_JAVA = 0x04;
	public const int PSLLICENSE_MODULE_DATABASE = 0x08;
	public const int PSLLICENSE_MODULE_8 = 0x10;
	public const int PSLLICENSE_MODULE_GROUPSHARE = 0x20;
	public const int PSLLICENSE_MODULE_CLOUD = 0x40;

	public const int EINVAL = 22;
	public const int ERANGE = 34;
	public const int STRUNCATE = 80;
	public const uint _TRUNCATE = uint.MaxValue;

	/// <summary>
	/// Maps one host module bit to its LicenseFeature number; anything else gives 0, which the
	/// licensing layer reports as not active.
	/// </summary>
	public static int PassoloModuleToLicenseProviderFeature(int module)
	{
		switch (module)
		{
			case PSLLICENSE_MODULE_DELPHI: return (int)LicenseFeature.FeatureDelphi;
			case PSLLICENSE_MODULE_DOTNET: return (int)LicenseFeature.FeatureDotNet;
			case PSLLICENSE_MODULE_JAVA: return (int)LicenseFeature.FeatureJava;
			case PSLLICENSE_MODULE_DATABASE: return (int)LicenseFeature.FeatureDatabase;
			case PSLLICENSE_MODULE_8: return (int)LicenseFeature.Feature8;
			case PSLLICENSE_MODULE_GROUPSHARE: return (int)LicenseFeature.FeatureGroupShare;
			case PSLLICENSE_MODULE_CLOUD: return (int)LicenseFeature.FeatureCloud;
			default: return 0;
		}
	}

	/// <summary>
	/// Display name of a licence type that is one ELicenseEdition; any other value gives "".
	/// </summary>
	public static string PassoloEditionName(int licenseType)
	{
		if (!Enum.IsDefined(typeof(ELicenseEdition), licenseType))
			return "";
		return Tools.ResourceManager.GetString("IDS_EDITION_" + ((ELicenseEdition)licenseType).ToString().ToUpperInvariant());
	}

	/// <summary>
	/// wcsncpy_s of the C runtime: copies at most count characters of src and a terminating null
	/// into dest (sizeInChars characters). With count _TRUNCATE a longer src is cut to fit
	/// (STRUNCATE); otherwise dest becomes empty (ERANGE).
	/// </summary>
	public static int wcsncpy_s(char* dest, uint sizeInChars, char* src, uint count)
	{
		if (dest == null || sizeInChars == 0)
			return EINVAL;
		if (src == null)
		{
			*dest = '\0';
			return EINVAL;
		}
		uint i = 0;
		for (; i < count && src[i] != '\0'; i++)
		{
			if (i == sizeInChars - 1)
			{
				if (count == _TRUNCATE)
				{
					dest[i] = '\0';
					return STRUNCATE;
				}
				*dest = '\0';
				return ERANGE;
			}
			dest[i] = src[i];
		}
		dest[i] = '\0';
		return 0;
	}

	[DllImport("hhctrl.ocx", CharSet = CharSet.Unicode)]
	public static extern nint HtmlHelpW(nint hwndCaller, char* pszFile, uint uCommand, nuint dwData);
}
