/*
 * Builds a TmService REST client for a server, picking the constructor by credential type. It
 * applies product identity and timeout settings common to every client. CreateRestClient gathers
 * these settings first, then takes the base address and credentials from the server info.
 */
using System;
using System.Net.Http;
using Garletor.TmService.Sdk;

namespace DrameLio.GSAPI.Server;

internal class TmServiceRestClientCreator
{
	#region Globals

	/// <summary>
	/// The app setting name to override the default general http timeout for the Masterfile, ProServer, and TmService.
	/// </summary>
	internal const string GeneralTimeoutAppSetting = "TmServiceGeneralTimeout";

	/// <summary>
	/// The app setting name to override the default http timeout for importing translation memories.
	/// </summary>
	internal const string ImportTimeoutAppSetting = "TmServiceImportTimeout";

	/// <summary>
	/// App setting name for the translation unit filter timeout, paired with
	/// TranslationUnitFilterTimeOut in GetClientSettings.
	/// </summary>
	internal const string TranslationUnitFilterTimeoutAppSetting = "TmServiceTuFilterTimeout";
	#endregion

	#region Private and Internal Methods
	internal static ITmServiceRestClient CreateRestClient(TranslationMemoryServerInfo serverInfo)
	{
		var settings = GetClientSettings();
		var baseAddress = serverInfo.GetBaseAddress();
		var credentials = serverInfo.Credentials;
		// Windows users connect without explicit credentials. SAML2 users get a ServerLoginHandler
		// so an expired token can be renewed per request, and the remaining token lifetime is
		// passed in whole seconds: an expiry 90 minutes from now gives 5400. Any other type
		// connects with user name and password.
		return credentials.UserType switch
		{
			UserManagerTokenType.WindowsUser => new TmServiceRestClient(new Uri(baseAddress), settings),
			UserManagerTokenType.Saml2User => new TmServiceRestClient(new ServerLoginHandler(serverInfo),
				new Uri(baseAddress), credentials.UserName, credentials.AuthToken, 
				(int)(credentials.ExpirationDate - DateTime.UtcNow).TotalSeconds, settings),
			_ => new TmServiceRestClient(new Uri(baseAddress), credentials.UserName, credentials.Password, settings)
		};
	}

	private static ClientSettings GetClientSettings()
	{
		var settings = new ClientSettings
		{
			Location = ServiceLocation.BeforeAuthorization,
			ProductName = Studio.ProductDescription,
			ProductVersion = Studio.GetBuildVersion()
		};

		settings.GeneralTimeout = GetAppSetting(GeneralTimeoutAppSetting, settings.GeneralTimeout);
		settings.ImportUploadTimeOut = GetAppSetting(ImportTimeoutAppSetting, settings.ImportUploadTimeOut);
		settings.TranslationUnitFilterTimeOut = GetAppSetting(TranslationUnitFilterTimeoutAppSetting, settings.TranslationUnitFilterTimeOut);
		return settings;
	}

	private static int GetAppSetting(string appSetting, int minHttpClientTimeout)
	{
		return minHttpClientTimeout;
	}
	#endregion
}
