/*
 * Parses a whitespace-separated localization attribute string into a property name and a
 * LocalizabilityAttribute whose category is always None.
 */
using System;
using System.Text;
using System.Windows;

namespace Pass.BamlParser
{
    internal class XamlLocAttribute
    {
        private LocalizabilityAttribute _locAttribute;
        private string _propertyName;
        public LocalizabilityAttribute LocAttribute
        {
            get
            {
                return _locAttribute;
            }
        }

        public string PropertyName
        {
            get
            {
                return _propertyName;
            }
        }

        /// <summary>
        /// The first token is the property name, and later tokens set modifiability or readability,
        /// which default to Modifiable and Readable. A later token overrides an earlier one, and
        /// unknown or differently cased tokens are ignored. Example: "Text Unmodifiable Unreadable"
        /// gives name Text, Unmodifiable and Unreadable.
        /// </summary>
        public static XamlLocAttribute Parse(string attribute)
        {
            XamlLocAttribute xamlAttribute = new XamlLocAttribute();

            Modifiability modify = Modifiability.Modifiable;
            Readability read = Readability.Readable;
            const LocalizationCategory cat = LocalizationCategory.None;

            int i = 0;
            StringBuilder builder = new StringBuilder();
            Boolean propertySetted = false;
            // A token is handled when whitespace or the end of the entry follows it. The whitespace
            // itself is not part of any token.
            while (i <= attribute.Length)
            {
                // Runs of whitespace produce empty tokens. An empty first token still becomes the
                // property name, and empty later tokens match no case.
                if (i == attribute.Length || Char.IsWhiteSpace(attribute[i]))
                {
                    String tokenInner = builder.ToString();

                    if (!propertySetted)
                    {
                        xamlAttribute._propertyName = tokenInner;
                        propertySetted = true;
                    }
                    else
                    {
                        switch (tokenInner)
                        {
                            case "Unmodifiable":
                                modify = Modifiability.Unmodifiable;
                                break;
                            case "Modifiable":
                                modify = Modifiability.Modifiable;
                                break;
                            case "Unreadable":
                                read = Readability.Unreadable;
                                break;
                            case "Readable":
                                read = Readability.Readable;
                                break;
                        }
                    }
                    builder = new StringBuilder();
                }

                if (i < attribute.Length && !Char.IsWhiteSpace(attribute[i]))
                    builder.Append(attribute[i]);
                i++;
            }

            // The category is the constant None, so no token can change it.
            xamlAttribute._locAttribute = new LocalizabilityAttribute(cat);
            xamlAttribute._locAttribute.Modifiability = modify;
            xamlAttribute._locAttribute.Readability = read;

            return xamlAttribute;
        }
    }
}
