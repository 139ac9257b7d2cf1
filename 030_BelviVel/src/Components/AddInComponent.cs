using Pass.AddIn.Framework;
using System;
using System.Drawing;
using Pass.AddIn.Core;
using BelviVel.setup;
using System.Windows.Forms;

namespace BelviVel.Components
{
    public class AddInComponent : AddIn
    {
        public static CPAIAddIn StaticAddin { get; private set; }

        public static CPAIApplicationTools StaticApplicationTools { get; private set; }

        /// <summary>
        /// Initializes the PAI Add-In.
        /// </summary>
        /// <param name="init">PAI interface of the Add-In. The property Filename must be implemented.</param>
        /// <param name="apptools">PAI interface of the application.</param>
        /// <param name="addin">PAI interface for the AddIn.</param>
        /// <returns>
        /// HRESULT indicating success or failure.
        /// </returns>
        public override int Initialize(CPAIInit init, CPAIApplicationTools apptools, CPAIAddIn addin)
        {
            // Passolo uses this value as the add-in's key, and changing it would separate it from
            // existing registrations.
            init.Ident = "Android Resource File Parser"; // internal Passolo ID - don't touch
            init.Name = Resources.strAddInName; // this is the name displayed in the Add-In dialog in Passolo, only for service providers
            init.Type = AddinType.aitService;
            init.ReferFile = "BelviVel.dll";
            init.InfoText = Resources.strAddInInfo; // this is an info text about the Add-In in PE
            // Only translated-token events are requested from the host.
            init.Events = PassoloEvent.eventTranslatedToken;
            init.Style = enmPAIStyle.StyleCanBeDisabled; // user can enable or disable the service provider

            StaticApplicationTools = apptools;
            StaticAddin = addin;
            return 0;
        }

        /// <summary>
        /// Provide error descriptions for your application.
        /// </summary>
        /// <param name="err">The error number.</param>
        /// <param name="text">The required description.</param>
        /// <returns>
        /// Return true, when the error was identified in your Add-in, false if it was another error.
        /// </returns>
        public override int GetErrorText(long err, ref string text)
        {
            // HRESULT codes come in as long; casting to uint lets this one match its unsigned
            // hexadecimal form, which is reported as a failed input file check.
            if ((uint)err == 0x80040136)
            {
                text = Resources.errFileCheckFailed;
                return 0;
            }
            return base.GetErrorText(err, ref text);
        }

        /// <summary>
        /// Returns the specified AddIn icon as a windows handle.
        /// </summary>
        /// <param name="id">Identification of the AddIn icon.</param>
        /// <param name="bLarge">If set to true the large version of the icon is required.</param>
        /// <returns>
        /// HANDLE as the icon.
        /// </returns>
        public override System.IntPtr GetIconHandle(string id, bool bLarge)
        {
            Icon icon = null;
            switch (id)
            {
                case "Android": icon = Icons.android; break;

                case "OldJava": icon = Icons.oldJava; break;

                case "NewJava": icon = Icons.newJava; break;
            }
            if (icon == null)
            {
                return System.IntPtr.Zero;
            }
            // Requests the 32 pixel version for large icons and the 16 pixel version otherwise.
            System.Drawing.Size size = (bLarge) ? new System.Drawing.Size(32, 32) : new System.Drawing.Size(16, 16);
            // Builds a new icon at the requested size so the handle matches that size.
            icon = new Icon(icon, size);
            return icon.Handle;
        }

        /// <summary>
        /// Method is called when user calls the Add-In setup dialog.
        /// </summary>
        /// <returns>
        /// HRESULT indicating success or failure.
        /// </returns>
        public override int Setup()
        {
            // my global settings
            PassLib.PlProfile.SetProfileName(StaticAddin.GetDataFolder() + "\\settings.dat", PassLib.PlProfile.ProfileType.ptGlobalWorkgroup);
            using (AndroidSetup setupDialog = new AndroidSetup(ApplicationTools, PAIAddIn))
            {
                setupDialog.ShowDialog();
            }
            return 0;
        }
    }    
}
