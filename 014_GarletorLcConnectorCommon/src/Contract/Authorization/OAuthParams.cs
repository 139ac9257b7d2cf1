namespace Garletor.Lc.Connector.Common.Contract.Authorization
{
  /// <summary>
  /// OAuth related param names
  /// </summary>
  public class OAuthParams
  {
    /// <summary>
    /// Access token parameter key
    /// </summary>
    public const string AccessToken = "access_token";
    /// <summary>
    /// AccountId parameter key
    /// </summary>
    public const string AccountId = "account_id";
    /// <summary>
    /// AuthorizationCode token parameter key
    /// </summary>
    public const string AuthorizationCode = "authorization_code";
    /// <summary>
    /// ClientId token parameter key
    /// </summary>
    public const string ClientId = "client_id";
    /// <summary>
    /// ClientSecret token parameter key
    /// </summary>
    public const string ClientSecret = "client_secret";
    /// <summary>
    /// Code token parameter key
    /// </summary>
    public const string Code = "code";
    /// <summary>
    /// Error token parameter key
    /// </summary>
    public const string Error = "error";
    /// <summary>
    /// ErrorDescription token parameter key
    /// </summary>
    public const string ErrorDescription = "error_description";
    /// <summary>
    /// ExpiresIn token parameter key
    /// </summary>
    public const string ExpiresIn = "expires_in";
    /// <summary>
    /// ExpiryDate token parameter key
    /// </summary>
    public const string ExpiryDate = "expiry_date";
    /// <summary>
    /// GrantType token parameter key
    /// </summary>
    public const string GrantType = "grant_type";
    /// <summary>
    /// RedirectUri token parameter key
    /// </summary>
    public const string RedirectUri = "redirect_uri";
    /// <summary>
    /// RefreshToken token parameter key
    /// </summary>
    public const string RefreshToken = "refresh_token";
    /// <summary>
    /// ResponseType token parameter key
    /// </summary>
    public const string ResponseType = "response_type";
    /// <summary>
    /// Scope token parameter key
    /// </summary>
    public const string Scope = "scope";
    /// <summary>
    /// State token parameter key
    /// </summary>
    public const string State = "state";
    /// <summary>
    /// TeamId token parameter key
    /// </summary>
    public const string TeamId = "team_id";
    /// <summary>
    /// TokenType token parameter key
    /// </summary>
    public const string TokenType = "token_type";
  }
}
