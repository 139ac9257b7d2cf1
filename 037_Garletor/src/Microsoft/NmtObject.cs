namespace Microsoft
{
    /// <summary>
    /// Represents a translation.
    /// </summary>
    public class Translation
    {
        /// <summary>
        /// Backing field; the setter stores null or empty text as given.
        /// </summary>
        private string _Text;

        /// <summary>
        /// The translated text.
        /// </summary>
        public string Text
        {
            get { return _Text; }
            set { _Text = value; }
        }
    }

    /// <summary>
    /// Represents a language.
    /// </summary>
    public class Language
    {
        private string _Code;

        /// <summary>
        /// The language code.
        /// </summary>
        public string Code
        {
            get { return _Code; }
            set { _Code = value; }
        }
    }
    /// <summary>
    /// Same shape as Language but a distinct type, so its Code must be copied across to use it as a
    /// Language.
    /// </summary>
    public class DetectedLanguage
    {
        private string _Code;

        /// <summary>
        /// The language code.
        /// </summary>
        public string Code
        {
            get { return _Code; }
            set { _Code = value; }
        }
    }
}
