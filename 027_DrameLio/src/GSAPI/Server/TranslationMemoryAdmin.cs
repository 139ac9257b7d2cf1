/*
 * Creates administration clients for translation memory servers and manages their credentials.
 * Server info is cached per server URI under a lock, so repeated calls share one
 * TranslationMemoryServerInfo. Its REST validity and TmService version are probed only on first
 * lookup. Credentials are built from the server's authentication mode, and expired SAML2 tokens
 * can be renewed through a login dialog, gated by a static choice kept after the first prompt.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DrameLio.Data;
using DrameLio.Forms;
using DrameLio.Resources;
using Garletor.LanguagePlatform.TranslationMemoryApi;
using Garletor.TmService.Sdk;

namespace DrameLio.GSAPI.Server;

internal static class TranslationMemoryAdmin
{
	#region Fields

	/// <summary>
	/// Keyed by the server URI string; every access goes through lock (ServerCache).
	/// </summary>
	private static readonly Dictionary<string, TranslationMemoryServerInfo> ServerCache = [];
	/// <summary>
	/// Starts at Maybe, and the first prompt answer fixes it to Yes or No. After a decline, renewal
	/// is not asked again.
	/// </summary>
	private static AllowCredentialRenewal AllowCredentialRenewal = AllowCredentialRenewal.Maybe;

	#endregion

	#region Private and Internal Methods

	internal static ITranslationMemoryAdministrationClient Create(TranslationMemoryServerInfo serverInfo)
	{
		var info = GetServerInfo(serverInfo.ServerInfo);
		// Only servers found to be REST on first lookup get a client; any other throws.
		if (info.IsValid)
		{
			var client = TmServiceRestClientCreator.CreateRestClient(info);
			return new InternalRestClient(info.Version, client, new BcmTuConverters());
		}
		throw new NotSupportedException(TSStringTable.DrarovexServerVersionNoLongerSupported);
	}

	internal static UserCredentials GetCredentials(GARLETORServerInfo serverInfo)
	{
		var userName = serverInfo.User;
		var password = serverInfo.Password;
		if (serverInfo.Authentication == PEServerAuthentication.Auth0)
			return GetAuth0Credentials(serverInfo, userName);
		if (serverInfo.Authentication == PEServerAuthentication.Windows)
		{
			// Windows mode without a password means integrated login with empty name and password.
			// With a password, a user name is required.
			if (string.IsNullOrEmpty(password))
				return new UserCredentials(string.Empty, string.Empty, UserManagerTokenType.WindowsUser);

			if (string.IsNullOrEmpty(userName))
				throw new ArgumentException("You must specify a user name when not using basic Windows authentication.",
					nameof(userName));
			return new UserCredentials(userName, password, UserManagerTokenType.CustomWindowsUser);
		}

		// Every other non-Auth0 mode needs both user name and password.
		if (string.IsNullOrEmpty(userName))
			throw new ArgumentException("You must specify a user name when not using integrated Windows authentication.",
				nameof(userName));
		if (string.IsNullOrEmpty(password))
			throw new ArgumentException("You must specify a password when not using integrated Windows authentication.",
				nameof(password));
		return new UserCredentials(userName, password, UserManagerTokenType.CustomUser);
	}

	private static UserCredentials GetAuth0Credentials(GARLETORServerInfo serverInfo, string userName)
	{
		return new UserCredentials(userName, serverInfo.AuthToken, serverInfo.TokenExpire, UserManagerTokenType.Saml2User);
	}

	internal static bool CredentialsExpired(UserCredentials credentials)
	{
		return credentials.UserType == UserManagerTokenType.Saml2User && credentials.HasExpired;
	}

	private static TranslationMemoryServerInfo GetServerInfo(GARLETORServerInfo serverInfo)
	{
		TranslationMemoryServerInfo info;
		var uriString = serverInfo.GetUri().ToString();
		lock (ServerCache)
		{
			if (ServerCache.TryGetValue(uriString, out info))
			{
				// Cached credentials are rebuilt from the passed server info unless they are
				// unexpired SAML2 credentials. That way a valid token is kept, while other types
				// take the latest settings.
				if (info.Credentials is null || CredentialsExpired(info.Credentials) || info.Credentials.UserType != UserManagerTokenType.Saml2User)
					info.SetCredentials(serverInfo);
			}
			else
			{
				info = new TranslationMemoryServerInfo(serverInfo)
				{
					IsValid = ServerApi.IsRest(new Uri(uriString))
				};
				info.SetCredentials(serverInfo);
				if (info.IsValid)
				{
					// A missing version response or an empty TmService string falls back to
					// version 1.0.0.0.
					var versions = ServerApi.GetApplicationServerVersions(new Uri(uriString))?.VersionInfo;
					var content = versions?.TmService;
					if (string.IsNullOrEmpty(content))
						info.Version = new Version("1.0.0.0");
					else
						info.Version = new Version(content);
				}
				ServerCache.Add(uriString, info);
			}
		}

		return info;
	}

	internal static TranslationMemoryServerInfo PromptRenewCredentials(GARLETORServerInfo serverInfo)
	{
		var info = GetServerInfo(serverInfo);
		var credentials = info.Credentials;
		// Only expired SAML2 credentials lead to renewal.
		if (!CredentialsExpired(credentials))
			return info;
		if (AllowCredentialRenewal == AllowCredentialRenewal.No)
			return info;
		if (AllowCredentialRenewal == AllowCredentialRenewal.Maybe)
		{
			if (MessageBox.Show(TSStringTable.RenewCredentialsRequiredMessage, 
				    TSStringTable.RenewCredentialsRequiredTitle, MessageBoxButtons.YesNo) ==
			    DialogResult.No)
			{
				AllowCredentialRenewal = AllowCredentialRenewal.No;
				return info;
			}
			AllowCredentialRenewal = AllowCredentialRenewal.Yes;
		}
		credentials = Auth0LoginForm.ShowLoginDialog(serverInfo.SigninUrl);
		// New credentials go to both the cached info and its GARLETORServerInfo before the server
		// list is saved.
		info.UpdateCredentials(credentials);
		GlobalTMServerList.Singleton.SaveServers();
		return info;
	}

	internal static UserCredentials ShowLoginDialog(string signinUrl)
	{
		return Auth0LoginForm.ShowLoginDialog(signinUrl);
	}
	#endregion
}
