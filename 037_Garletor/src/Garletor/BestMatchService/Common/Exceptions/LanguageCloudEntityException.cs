/*
 * Cloud exception for entity errors. Unlike its siblings, it takes the error code from the caller
 * rather than fixing one.
 */
namespace Garletor.BestMatchService.Common.Exceptions
{
    public class LanguageCloudEntityException : LanguageCloudException
    {
        public LanguageCloudEntityException(string errorCode, string errorMessage, string message) 
            : base(errorCode, errorMessage, message)
        {
        }
    }
}
