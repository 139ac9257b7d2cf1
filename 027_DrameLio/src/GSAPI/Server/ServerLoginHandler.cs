/*
 * Delegating HTTP handler that checks the credentials before each request is forwarded. If they
 * have expired, it renews them through TranslationMemoryAdmin and puts the new token on the
 * request as a Bearer header.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using DrameLio.Data;

namespace DrameLio.GSAPI.Server;

/// <summary>
/// A handler class that provides login headers based on server credentials.
/// </summary>
public class ServerLoginHandler(TranslationMemoryServerInfo serverInfo) : DelegatingHandler
{
	private GARLETORServerInfo ServerInfo { get; } = serverInfo.ServerInfo;
	/// <summary>
	/// Starts with the server info's credentials and is replaced only after a successful renewal.
	/// </summary>
	private UserCredentials Credentials { get; set; } = serverInfo.Credentials;
	private readonly object _lock = new();

	/// <inheritdoc />
	protected override async Task<HttpResponseMessage> SendAsync(
		HttpRequestMessage request, CancellationToken cancellationToken)
	{
		// Expiry is tested before taking the lock. The lock keeps renewal prompts from running at
		// the same time for requests sharing this handler.
		if (Credentials.HasExpired)
			lock (_lock)
			{
				var info = TranslationMemoryAdmin.PromptRenewCredentials(ServerInfo);
				// Only a renewal that yields unexpired credentials replaces Credentials and sets
				// the header. If renewal is declined, the request goes on with its existing
				// headers.
				if (info.Credentials is { HasExpired: false })
				{
					Credentials = info.Credentials;
					request.Headers.Authorization = new 
					System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", info.Credentials.AuthToken);
				}
			}
		return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
	}
}
