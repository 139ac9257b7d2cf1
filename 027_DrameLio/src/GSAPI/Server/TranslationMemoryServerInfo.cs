using System;
using DrameLio.Data;
using Garletor.LanguagePlatform.TranslationMemoryApi;
using Garletor.TmService.Sdk;

namespace DrameLio.GSAPI.Server;

/// <summary>
/// Encapsulated information about translation memory servers.
/// </summary>
public class TranslationMemoryServerInfo(GARLETORServerInfo serverInfo)
{
	/// <summary>
	/// Gets the server info.
	/// </summary>
	public GARLETORServerInfo ServerInfo { get; } = serverInfo;

	/// <summary>
	/// Gets or sets whether or not the server is valid.
	/// </summary>
	public bool IsValid { get; set; }

	/// <summary>
	/// Gets or sets the version of the TmService for the server.
	/// </summary>
	public Version Version { get; set; }

	/// <summary>
	/// Gets or sets the type of credentials this server uses.
	/// </summary>
	public UserCredentials Credentials { get; private set; }

	internal string GetBaseAddress()
	{
		return ServerInfo.GetUri().ToString();
	}

	/// <summary>
	/// Both this object and the server settings get the new credentials. GetServerInfo rebuilds
	/// non-SAML credentials from those settings.
	/// </summary>
	internal void UpdateCredentials(UserCredentials credentials)
	{
		Credentials = credentials;
		ServerInfo.UpdateCredentials(credentials);
	}

	internal void SetCredentials(GARLETORServerInfo serverInfo)
	{
		// Throws ArgumentException when the sign-in mode needs a user name or password that is
		// empty.
		Credentials = TranslationMemoryAdmin.GetCredentials(serverInfo);
	}
}
