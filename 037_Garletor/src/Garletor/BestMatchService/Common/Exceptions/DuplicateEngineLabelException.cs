namespace Garletor.BestMatchService.Common.Exceptions
{
    /// <summary>
    /// Duplicate engine label exception
    /// </summary>
    public class DuplicateEngineLabelException : LanguageCloudException
    {
        /// <summary>
        /// Duplicate translation provider label error 
        /// </summary>
        public DuplicateEngineLabelException()
            : this(string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// Excption detail constructor
        /// </summary>
        /// <param name="errorMessage">Message detailing the exception</param>
        /// <param name="message">The message that describes the error</param>
        public DuplicateEngineLabelException(string errorMessage, string message)
            : base(@"duplicate", errorMessage, message)
        {
        }
    }
}
