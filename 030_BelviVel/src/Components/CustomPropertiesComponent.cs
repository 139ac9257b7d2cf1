using Pass.AddIn.Core;
using Pass.AddIn.Framework;

namespace BelviVel.Components
{
    /// <summary>
    /// Defines how the custom properties of the resources are displayed.
    /// </summary>
    public class CustomPropertiesComponent : CustomProperties
    {
        private const int ReadOnlyFlag = 1;
        private const int HiddenFlag = 2;

        /// <summary>
        /// Hides position properties and shows all other properties as read-only.
        /// </summary>
        /// <param name="names">Names of the properties.</param>
        /// <param name="propdefs">Property definitions to fill.</param>
        /// <returns>HRESULT indicating success or failure.</returns>
        public override int GetPropertyDefinitions(object[] names, CPAIPropertyDefinitions propdefs)
        {
            // Indexes line up with propdefs, so inx must be passed unchanged even when an entry is
            // skipped.
            for (int inx = 0; inx < names.Length; inx++)
            {
                string propertyName = names[inx].ToString();
                if (string.IsNullOrEmpty(propertyName))
                    continue;

                // These position values are for internal use only, so they are hidden; everything
                // else is shown but cannot be edited.
                if (propertyName == "Line" || propertyName == "Column" || propertyName == "Length")
                    HideCustomProperty(propdefs, inx, propertyName);
                else
                    ReadOnlyCustomProperty(propdefs, inx, propertyName);
            }
            return 0;
        }

        private static void HideCustomProperty(CPAIPropertyDefinitions propdefs, int inx, string propertyName)
        {
            propdefs.SetPrompt(inx, propertyName);
            propdefs.SetType(inx, PropertyTypeDefinitions.ptdString);
            // Flag values are host-defined bits, with 1 for read-only and 2 for hidden.
            propdefs.SetFlags(inx, HiddenFlag);
        }

        private static void ReadOnlyCustomProperty(CPAIPropertyDefinitions propdefs, int inx, string propertyName)
        {
            propdefs.SetPrompt(inx, propertyName);
            propdefs.SetType(inx, PropertyTypeDefinitions.ptdString);
            propdefs.SetFlags(inx, ReadOnlyFlag);
        }
    }
}
