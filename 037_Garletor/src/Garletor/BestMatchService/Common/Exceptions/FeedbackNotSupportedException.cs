/*
 * Exception for feedback that is not supported. Both constructors fix its error code to the
 * "disabled" detail code.
 */
namespace Garletor.BestMatchService.Common.Exceptions
{
    public class FeedbackNotSupportedException : LanguageCloudException
    {
        public FeedbackNotSupportedException() : this(string.Empty, string.Empty)
        {
        }

        public FeedbackNotSupportedException(string errorMessage, string message) : base(LanguageCloudDetailCodes.FeedbackNotSupported, errorMessage, message)
        {
        }
    }
}
