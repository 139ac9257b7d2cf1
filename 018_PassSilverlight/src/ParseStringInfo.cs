/*
 * Carries a string value together with the name of the property it came from and a flag marking it
 * as text. The constructor sets all three, and they are read-only from outside.
 */
namespace Pass.Silverlight
{
    public class ParseStringInfo
    {
        public string Data
        {
            get;
            private set;
        }

        public string PropertyName
        {
            get;
            private set;
        }

        public bool IsText
        {
            get;
            private set;
        }

        public ParseStringInfo(string data, string propertyName, bool isText)
        {
            Data = data;

            PropertyName = propertyName;

            IsText = isText;
        }
    }
}
