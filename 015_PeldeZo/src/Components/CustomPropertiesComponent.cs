/*
 * Tells the host how to show the token properties it asks about. The Line, Column and Length
 * position values are hidden, and every other named property is shown as a pre-localized string.
 */
using Pass.AddIn.Core;
using Pass.AddIn.Framework;

namespace PeldeZo.Components
{
    public class CustomPropertiesComponent : CustomProperties
    {
        public override int GetPropertyDefinitions(object[] names, CPAIPropertyDefinitions propdefs)
        {
            for (var inx = 0; inx < names.Length; inx++)
            {
                var name = names[inx].ToString();

                // Empty names are skipped and get no definition at all.
                if (string.IsNullOrEmpty(name))
                    continue;

                switch (name)
                {
                    case PropertyNames.Line:
                    case PropertyNames.Column:
                    case PropertyNames.Length:
                        // These hold the position data that TextDisplayInfo reads back, so they
                        // stay out of the visible property list.
                        HideCustomProperty(propdefs, inx, name);
                        break;
                    default:
                        ReadOnlyCustomProperty(propdefs, inx, name);
                        break;
                }
            }

            return PAIExitCode.PAI_OK;
        }

        private static void HideCustomProperty(CPAIPropertyDefinitions propdefs, int inx, string propertyName)
        {
            propdefs.SetPrompt(inx, propertyName);
            propdefs.SetType(inx, PropertyTypeDefinitions.pptString);
            propdefs.SetFlags(inx,
                (uint)PropertyDisplayFlags.pdfHide);
        }

        /// <summary>
        /// Sets the string type and the pre-localize flag only.
        /// </summary>
        private static void ReadOnlyCustomProperty(CPAIPropertyDefinitions propdefs, int inx, string propertyName)
        {
            propdefs.SetPrompt(inx, propertyName);
            propdefs.SetType(inx, PropertyTypeDefinitions.pptString);
            propdefs.SetFlags(inx,
                (uint)PropertyDisplayFlags.pdfPreLocalize);
        }
    }
}
