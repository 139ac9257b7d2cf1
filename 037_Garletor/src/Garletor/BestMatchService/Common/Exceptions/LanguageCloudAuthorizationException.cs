/*
 * Cloud authorization failure. It derives from AuthenticationException, so handlers for that type
 * catch it as well.
 */
using System.Security.Authentication;

namespace Garletor.BestMatchService.Common.Exceptions
{
    public class LanguageCloudAuthorizationException : AuthenticationException
    {
        public LanguageCloudAuthorizationException(string message) : base(message)
        {
        }

        public LanguageCloudAuthorizationException() : base()
        {
        }
    }
}
