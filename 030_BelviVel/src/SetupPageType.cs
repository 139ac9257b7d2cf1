/*
 * Enumerates setup page kinds; Signing is the only one defined.
 */
using System.Windows.Forms;
using static BelviVel.Components.AddInComponent;
using Pass.AddIn.Core;

namespace BelviVel
{
    enum SetupPageType
    {
        Signing
    }
}
