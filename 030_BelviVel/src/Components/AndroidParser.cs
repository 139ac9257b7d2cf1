/*
 * Declares a delegate type, taking a CPAIProject, for target-generation handlers.
 */
using Pass.AddIn.Core;
using static BelviVel.Components.AddInComponent;
using System.Windows.Forms;
using BelviVel.Components;

namespace BelviVel.Components
{
    public delegate void TargetsGeneratedHandler(CPAIProject project);
}
