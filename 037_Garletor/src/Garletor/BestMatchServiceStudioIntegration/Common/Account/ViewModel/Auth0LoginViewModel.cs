/*
 * Runs an OAuth authorization-code sign-in with a PKCE code challenge.
 * GenerateAuthorizationRequest creates a random state and a code verifier, then builds the
 * authorize URL and exposes it through Uri. When the redirect comes back, ExtractAuthorizationCode
 * checks the returned state and exchanges the code for tokens through the credential helper. It
 * stores the tokens here and in ApiContext.Current, then publishes ExtractedAuthorizationCodeEvent
 * with a success flag. Calls must come in that order, because the redirect check and the exchange
 * both depend on the state and verifier kept from the request.
 */
namespace Garletor.BestMatchServiceStudioIntegration.Common.Account.ViewModel
{
  using System.Windows.Input;
  using Garletor.BestMatchService.Common;
  using Garletor.BestMatchService.Contracts.Identity;
  using Garletor.BestMatchServiceStudioIntegration.Common.Account.Helpers;
  using Garletor.BestMatchServiceStudioIntegration.Common.UI.Utils;
  using Garletor.Desktop.Platform.Services;
  using System;
  using System.Web;

  public class Auth0LoginViewModel : ViewModelValidationBase, IAuthentificationViewModel
  {
    /// <summary>
    /// Sent as redirect_uri in the authorize request and again in the token exchange. OAuth
    /// requires the two values to match, so both uses read this one constant.
    /// </summary>
    private const string CallbackUrl = "https://www.vendor.example/";

    private string _uri;

    private string _accessToken;

    /// <summary>
    /// Random value placed in the request and compared ordinally with the state on the redirect. It
    /// is null until GenerateAuthorizationRequest runs.
    /// </summary>
    private string _state;

    /// <summary>
    /// Kept here and sent only in the token exchange. The request carries only its SHA-256 hash,
    /// which is _codeChallenge.
    /// </summary>
    private string _codeVerifier;

    private string _codeChallenge;

    private AccessTokenResponse _tokenResponse;

    private AccessTokenResponse _accessTokenResponse;

    private readonly IEventAggregator _eventAggregator;

    private readonly LanguageCloudCredentialHelper _credentialHelper;

    public Auth0LoginViewModel(LanguageCloudCredentialHelper credentialHelper, IEventAggregator eventAggregator, ICommand goToApiKeyLoginCommand)
    {
      GoToApiKeyLoginCommand = goToApiKeyLoginCommand;
      _credentialHelper = credentialHelper;
      _eventAggregator = eventAggregator;
    }

    public ICommand GoToApiKeyLoginCommand { get; private set; }

    public AccessTokenResponse TokenResponse
    {
      get
      {
        return _tokenResponse;
      }

      set
      {
        SetField(ref _tokenResponse, value, nameof(TokenResponse));
      }
    }

    public string Uri
    {
      get
      {
        return _uri;
      }

      set
      {
        SetField(ref _uri, value, nameof(Uri));
      }
    }

    public string AccessToken
    {
      get
      {
        return _accessToken;
      }

      set
      {
        SetField(ref _accessToken, value, nameof(AccessToken));
      }
    }

    /// <summary>
    /// Accepts a redirect only if its state matches the one generated last, then trades the code
    /// for tokens. There is no try block, so an exception from GetAccessToken reaches the caller
    /// and no event is published.
    /// </summary>
    public void ExtractAuthorizationCode(System.Uri redirectUri)
    {
      var query = HttpUtility.ParseQueryString(redirectUri.Query);
      // An empty _state means no request was generated, so every redirect is refused. A mismatched
      // state publishes failure without ever sending the code.
      if (string.IsNullOrEmpty(_state) || !string.Equals(query.Get("state"), _state, StringComparison.Ordinal))
      {
        _eventAggregator.Publish(new ExtractedAuthorizationCodeEvent(false));
        return;
      }

      var code = query.Get("code");

      _accessTokenResponse = _credentialHelper.GetAccessToken(code, _codeVerifier, CallbackUrl);
      AccessToken = _accessTokenResponse.AccessToken;
      TokenResponse = _accessTokenResponse;
      // The tokens are also copied into the shared ApiContext.Current for the code that calls the
      // service. The success event is published only after this copy.
      ApiContext.Current.AccessToken = _accessTokenResponse.AccessToken;
      ApiContext.Current.IdToken = _accessTokenResponse.IdToken;
      ApiContext.Current.RefreshToken = _accessTokenResponse.RefreshToken;
      _eventAggregator.Publish(new ExtractedAuthorizationCodeEvent(true));
    }

    /// <summary>
    /// Each call replaces the state and verifier, so a redirect answering an earlier request then
    /// fails the state check.
    /// </summary>
    public void GenerateAuthorizationRequest()
    {
      _state = LoginGeneratorsHelper.RandomDataBase64url(32);
      _codeVerifier = LoginGeneratorsHelper.RandomDataBase64url(32);
      // The challenge is the verifier hashed with SHA-256 and base64url-encoded without padding,
      // which is what the "S256" method below declares.
      _codeChallenge = LoginGeneratorsHelper.Base64urlencodeNoPadding(LoginGeneratorsHelper.Sha256(_codeVerifier));
      // Audience and callback are escaped. State and challenge are base64url text, whose
      // characters (letters, digits, '-' and '_') need no escaping in a query.
      var uri = string.Format("{0}?" +
        "audience={1}&" +
        "response_type=code&" +
        "scope=openid%20email%20profile%20offline_access&" +
        "redirect_uri={2}&" +
        "client_id={3}&" +
        "state={4}&" +
        "code_challenge={5}&" +
        "code_challenge_method={6}", ApiContext.Current.Auth0Url + "/authorize", System.Uri.EscapeDataString(ApiContext.Current.Audience), System.Uri.EscapeDataString(CallbackUrl), ApiContext.Current.ClientId, _state, _codeChallenge, "S256");
      Uri = uri;
    }
  }
}
