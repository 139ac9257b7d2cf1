using System;
using System.Runtime.Serialization;

namespace Garletor.Lc.Connector.Common.Contract.Authorization
{
  /// <summary>
  /// Represents an OAuth authorization token.
  /// </summary>
  [DataContract]
  public class OAuthToken
  {
    /// <summary>
    /// Gets or sets the access token.
    /// </summary>
    [DataMember(Name = "access_token")]
    public string AccessToken { get; set; }
    /// <summary>
    /// Gets or sets the expiration in number of seconds.
    /// </summary>
    [DataMember(Name = "expires_in")]
    public long Expires
    {
      get
      {
        // A default ExpiryDate means no known expiry and reports zero; once past the expiry this
        // turns negative.
        return (ExpiryDate == default(DateTime))
          ? 0
          : Convert.ToInt64(ExpiryDate.Subtract(DateTime.UtcNow).TotalSeconds);
      }
      set
      {
        // Only a positive expires_in with no expiry date yet is turned into an absolute date;
        // otherwise an already set ExpiryDate wins, whichever of the two is read first.
        if (ExpiryDate == default(DateTime) && value > 0)
        {
          // Expiry in seconds, need to convert to future date
          expiryDate = DateTime.UtcNow.AddSeconds(value);
        }
      }
    }
    /// <summary>
    /// Gets or sets the expiration date.
    /// </summary>
    [DataMember(Name = "expiry_date")]
    public DateTime ExpiryDate { get { return expiryDate; } set { expiryDate = value; } }
    
    private DateTime expiryDate;
    
    /// <summary>
    /// Gets or sets the refresh token.
    /// </summary>
    [DataMember(Name = "refresh_token")]
    public string RefreshToken { get; set; }
    
    /// <summary>
    /// Gets or sets the token type.
    /// </summary>
    [DataMember(Name = "token_type")]
    public string TokenType { get; set; }
    /// <summary>
    /// Returns whether the current token is valid or not. A token with an access token
    /// is valid if it has no expiry date or has not expired yet.
    /// </summary>
    public bool IsValidToken()
    {
      if (string.IsNullOrWhiteSpace(AccessToken)) return false;
      // A token with no expiry date counts as valid for as long as it has an access token.
      return ((expiryDate == default(DateTime)) || DateTime.UtcNow < ExpiryDate);
    }
  }
}
