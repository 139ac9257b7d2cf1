using Pass.AddIn.Core;

namespace BelviVel.Components
{
    /// <summary>
    ///   This example framework implementation of the net Events component demonstrates how to handle PO10
    ///   project event notifications based on pass.addin.framework
    /// </summary>
    public class EventsComponent : Pass.AddIn.Framework.Events
    {
        /// <summary>
        /// Single static handler: assigning replaces any earlier subscriber instead of adding one,
        /// and it stays set until reassigned.
        /// </summary>
        public static TargetsGeneratedHandler OnTargetsGenerated;
        private static CPAIProject m_project;


        /// <summary>
        ///   Registers the project whose target generation events are handled.
        /// </summary>
        /// <param name="project" type="PAIClasses.PAIProject">
        ///   <para>
        ///     Current project.
        ///   </para>
        /// </param>
        public static void Register(CPAIProject project)
        {
            m_project = project;
        }

        /// <summary>
        ///   Is called when PO10 sends a project event notification.
        /// </summary>
        /// <returns cref="PAIDefines.Constants PAIEventOK"/>
        /// <param name="ev" type="PAIDefines.enmPAIEvents">
        ///   <para>
        ///     Event type.
        ///   </para>
        /// </param>
        /// <param name="project" type="PAIClasses.PAIProject">
        ///   <para>
        ///     Current project.
        ///   </para>
        /// </param>
        public override uint OnProjectEvent(PassoloEvent ev, CPAIProject project) {
            // Only target-generated events for the registered project fire the handler. The
            // InternalID comparison ignores other open projects, and nothing fires before Register
            // has been called.
            if (ev == PassoloEvent.media_targetGenerated &&
                m_project != null &&
                m_project.GetProperty(ProjectProperties.InternalID).Equals(project.GetProperty(ProjectProperties.InternalID))) {
                // call registered methods
                if (OnTargetsGenerated != null) {
                    OnTargetsGenerated(project);
                }
            }

            // Always reports 0, whether or not the handler ran.
            return 0;
        }
    }
}
