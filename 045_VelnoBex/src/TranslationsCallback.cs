using System.Linq;
using VelnoBex.Interfaces;
using VelnoBex.Data;
using Pass.AddIn.Core;
using PExceptionLogger;

namespace VelnoBex
{
    /// <summary>
    /// Passes results from the translation managers to the host application, adding the add-in
    /// reference where the host call needs it.
    /// </summary>
    class TranslationsCallback : ITranslationsCallback
    {
        #region Members
        private CPAIApplicationTools m_AppTools;
        private CPAIAddIn _addin;
        #endregion
        #region Constructor & Destructor
        public TranslationsCallback(CPAIApplicationTools apptools, CPAIAddIn addin)
        {
            m_AppTools = apptools;
            _addin = addin;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Writes log message.
        /// </summary>
        /// <param name="message">Message string.</param>
        /// <param name="type">Message type.</param>
        public void WriteLog(string message, ATLogType type)
        {
            m_AppTools.WriteLog(message, type);
        }
        /// <summary>
        /// Sends a simple text with a translation result to the request UI.
        /// </summary>
        /// <param name="cookie">Request id.</param>
        /// <param name="trnstr">Translation string.</param>
        /// <param name="srcstr">Source string.</param>
        /// <param name="match">Match percentage.</param>
        /// <param name="origin">Provider name.</param>
        public void SendTranslation(int cookie, string trnstr, string srcstr, int match, string origin)
        {
            // The cookie identifies the original request so the host can match the result to it.
            m_AppTools.SendTranslation(_addin, cookie, trnstr, srcstr, match, origin);
        }
        /// <summary>
        /// Sends a project translation result to the request UI.
        /// </summary>
        /// <param name="cookie">Request id.</param>
        /// <param name="projectid">Origin project Id.</param>
        /// <param name="tmid">Origin Tm Id.</param>
        /// <param name="source">Source string.</param>
        /// <param name="match">Match value.</param>
        /// <returns></returns>
        public uint SendProjectTranslation(int cookie, int projectid, string tmid, string source, int match)
        {
            // Project results go out without the add-in reference, and the host's return code is
            // passed back to the caller.
            return m_AppTools.SendProjectTranslation(cookie, projectid, tmid, source, match);
        }
        /// <summary>
        /// Sends a simple text with a concordance result to the request UI.
        /// </summary>
        /// <param name="cookie">Request id.</param>
        /// <param name="srcstr">Source string.</param>
        /// <param name="from">Beginning position.</param>
        /// <param name="len">Length.</param>
        /// <param name="trnstr">Traslation string.</param>
        /// <param name="match">Match percentage.</param>
        /// <param name="origin">Provider name.</param>
        public void SendConcordance(int cookie, string srcstr, int from, int len, string trnstr, int match, string origin)
        {
            m_AppTools.SendConcordance(_addin, cookie, srcstr, from, len, trnstr, match, origin);
        }
        /// <summary>
        /// Sends a project concordance result to the request UI.
        /// </summary>
        /// <param name="cookie">Request id.</param>
        /// <param name="projectid">Origin project Id.</param>
        /// <param name="tmid">Origin Tm Id.</param>
        /// <param name="source">Source string.</param>
        /// <param name="from">Beginning position</param>
        /// <param name="len">Text length.</param>
        /// <param name="match">Match percentage.</param>
        public void SendProjectConcordance(int cookie, int projectid, string tmid, string source, int from, int len, int match)
        {
            m_AppTools.SendProjectConcordance(cookie, projectid, tmid, source, from, len, match);
        }
        /// <summary>
        /// Sends a terminology result to the request UI.
        /// </summary>
        /// <param name="cookie">Request id.</param>
        /// <param name="from">Beginning position.</param>
        /// <param name="len">Length.</param>
        /// <param name="source">Source string.</param>
        /// <param name="trans">Translation string.</param>
        /// <param name="origin">Provider name.</param>
        public void SendTerminology(int cookie, int from, int len, string source, string trans, string origin)
        {
            // The last argument is always an empty string; this callback gives no value for it.
            m_AppTools.SendTerminology(_addin, cookie, from, len, source, trans, origin, "");
        }
        /// <summary>
        /// Sends a projet terminology result to the request UI.
        /// </summary>
        /// <param name="cookie">Request id.</param>
        /// <param name="projectid">Origin project Id.</param>
        /// <param name="tmid">Origin Tm Id.</param>
        /// <param name="source">Source string.</param>
        /// <param name="from">Beginning position.</param>
        /// <param name="len">Length.</param>
        /// <param name="definition">Description.</param>
        public void SendProjectTerminology(int cookie, int projectid, string tmid, string source, int from, int len, string definition)
        {
            // Like the other project variants this sends no add-in reference, and definition fills
            // the descriptive text.
            m_AppTools.SendProjectTerminology(cookie, projectid, tmid, source, from, len, definition);
        }
        #endregion
    }
}
