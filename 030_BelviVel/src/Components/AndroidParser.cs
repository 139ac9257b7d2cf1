using Pass.AddIn.Core;
using BelviVel.Components.AddInComponent;
using BelviVel.Components.XmlFormat;
using System.Windows.Forms;
using BelviVel.Components;
using BelviVel.Builders;
using AppResource = BelviVel.Components.Resource;

namespace BelviVel.Components
{
    /// <summary>
    /// Handler signature receiving the project whose targets were generated.
    /// </summary>
    public delegate void TargetsGeneratedHandler(CPAIProject project);
}
