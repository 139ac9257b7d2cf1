using Pass.AddIn.Framework;
using Pass.AddIn.Core;

namespace DnMetroXliffParser
{
    public class CustomPropertiesComponent : CustomProperties
    {
        #region Custom Properties interface implementation

        /// <summary>
        /// Defines how Passolo offers the user this additional properties.
        /// You can name the custom properties by changing values in the names array.
        /// </summary>
        /// <param name="names"></param>
        /// <param name="propdefs"></param>
        /// <returns></returns>
        public override int GetPropertyDefinitions( object[] names, CPAIPropertyDefinitions propdefs )
        {
            // Position i in names maps to definition slot i, so skipped slots keep their index.
            for( int i = 0; i < names.Length; i++ )
            {
                string name = names[i].ToString();

                // If name is empty, ignore
                if (string.IsNullOrEmpty(name)) continue;

                // This sets the type of prop (string in this case)
                propdefs.SetType( i, PropertyTypeDefinitions.typeString );

                //Set the prompt which will appear in the file properties dialog
                propdefs.SetPrompt( i, name );
                
                // All of our properties are translatable
                propdefs.SetFlags( i, (int)(CustomFileProperties.pmtTranslatable) );
            }

            return 0;
        }

        #endregion
    }
}
