/*
 * Four switches that choose which sources a translation consults: common glossaries, project
 * glossaries, the current project and other projects.
 */
using VelnoBex.Interfaces;

namespace VelnoBex.Data
{
    public class TransOptions : ITranslationOptions
    {
        private bool m_CommonGlossaries;
        private bool m_ProjectGlossaries;
        private bool m_CurrentProject;
        private bool m_OtherProjects;

        public TransOptions()
        {}

        /// <summary>
        /// Clears the three project-related switches but keeps CommonGlossaries, so after a reset
        /// only common glossaries can stay enabled.
        /// </summary>
        public void ResetProjectOptions()
        {
            m_ProjectGlossaries = false;
            m_CurrentProject = false;
            m_OtherProjects = false;
        }

        #region ITranslationOptions Members

        public bool CommonGlossaries
        {
            get { return m_CommonGlossaries; }
            set { m_CommonGlossaries = value; }
        }

        public bool ProjectGlossaries
        {
            get { return m_ProjectGlossaries; }
            set { m_ProjectGlossaries = value; }
        }

        public bool CurrentProject
        {
            get { return m_CurrentProject; }
            set { m_CurrentProject = value; }
        }

        public bool OtherProjects
        {
            get { return m_OtherProjects; }
            set { m_OtherProjects = value; }
        }
        #endregion
    }
}
