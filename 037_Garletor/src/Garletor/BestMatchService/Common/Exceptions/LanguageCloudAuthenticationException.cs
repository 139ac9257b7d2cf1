/*
 * Cloud authentication failure, derived from AuthenticationException so handlers catching that
 * base type also catch it.
 */
using System.Security.Authentication;

namespace Garletor.BestMatchService.Common.Exceptions
{
    public class LanguageCloudAuthenticationException : AuthenticationException
    {
        public LanguageCloudAuthenticationException(string message) : base(message)
        {
        }

        public LanguageCloudAuthenticationException() : base()
        {
        }
    }
}
