/*
 * Checks each Passolo token against terminology and blocked-word rules. It fills a
 * TerminologyCheckData, hands it to GlossaryTranslator.CheckToken, and reports each collected
 * error message back through the checker. The handler delegate is bound only when the framework
 * raises ComponentCreated, so CheckToken depends on that event having fired first. The project id
 * is read through the resource's project and falls back to 0 on failure.
 */
using System;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using VelnoBex.Data;
using VelnoBex.Interfaces;
using VelnoBex.Properties;

namespace VelnoBex
{
    /// <summary>
    /// Token checking component.
    /// </summary>
    class TokenCheckComponent : Pass.AddIn.Framework.TokenCheck
    {
        #region Members
        /// <summary>
        /// Stays null until EventsComponent_ComponentCreated binds it to the static
        /// GlossaryTranslator.CheckToken.
        /// </summary>
        private CheckTokenHandler CheckTokenJob;

        // Passolo check option IDs.
        private const int TCO_TERMINOLOGY = 16779264;
        private const int TCO_BLOCKEDWORD = 16781312;
        #endregion

        #region Constructor
        public TokenCheckComponent()
        {
            this.ComponentCreated += new EventHandler<EventArgs>(EventsComponent_ComponentCreated);
        }

        void EventsComponent_ComponentCreated(object sender, EventArgs e)
        {
            CheckTokenJob = new CheckTokenHandler(GlossaryTranslator.CheckToken);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Access the unique GUID of the current runtime project.
        /// </summary>
        /// <param name="resource"></param>
        /// <returns></returns>
        private int GetRuntimeProjectId(CPAIResource resource)
        {
            // Read only: Pe_UniqueGuid (Project ID, GUID, UTF8, read only)
            const ProjectProperties Pe_UniqueGuid = unchecked((ProjectProperties)(-10));
            // A missing project throws NullReferenceException and a non-int property value throws
            // InvalidCastException. Both are logged at error level and produce 0, which
            // GlossaryTranslator.CheckToken treats as no open project, so only the common glossary
            // check runs.
            try
            {
                return (int)resource.GetProject().GetProperty(Pe_UniqueGuid);
            }
            catch (NullReferenceException e)
            {
                AddinLogger.Singleton().LogMessage("TokenCheckComponent.GetRuntimeProjectId", e, PExceptionLogger.eLogLevel.eError);
            }
            catch (InvalidCastException e)
            {
                AddinLogger.Singleton().LogMessage("TokenCheckComponent.GetRuntimeProjectId", e, PExceptionLogger.eLogLevel.eError);
            }
            return 0;
        }
        #endregion

        #region Passolo events
        /// <summary>
        /// Check the token.
        /// </summary>
        /// <param name="token">Analyzed token.</param>
        /// <param name="resource">Current resource object.</param>
        /// <param name="checker">Check object.</param>
        /// <returns></returns>
        public override uint CheckToken(CPAIToken token, CPAIResource resource, CPAITokenCheck checker)
        {
            const uint TCO_NO_ERROR = 0;

            bool termOption = false;
            checker.GetOption(TCO_TERMINOLOGY, ref termOption);

            bool blockOption = false;
            checker.GetOption(TCO_BLOCKEDWORD, ref blockOption);

            // With both options off, no data is built and the glossary managers are never called.
            if (termOption == false && blockOption == false)
            { // nothing to be checked
                return TCO_NO_ERROR;
            }

            // no empty strings allowed
            if (((int)token.GetProperty(enmTokenProperties.Pe_intNumCharacters, PropSelectionType.Pe_selNone)) == 0)
            {
                return TCO_NO_ERROR;
            }

            // check options for terminology and blocked word matches
            bool checkTarget = false;
            CPAIListInfo infoList = null;
            // Both values are filled by reference, and infoList then supplies the source and
            // target language ids used below.
            resource.GetListInfo(ref checkTarget, ref infoList);

            ITerminologyCheckData checkData = new TerminologyCheckData();

            checkData.ProjectId = GetRuntimeProjectId(resource);

            checkData.SrcStr = token.GetProperty(enmTokenProperties.Pe_tknCompleteString, PropSelectionType.Pe_selSource) as string;
            checkData.TrgStr = token.GetProperty(enmTokenProperties.Pe_tknCompleteString, PropSelectionType.Pe_selTargetLanguage) as string;

            checkData.SrcLang = infoList.Lang1;
            checkData.TrgLang = infoList.Lang2;

            checkData.TermCheck = termOption;
            checkData.BlockCheck = blockOption;
            checkData.CheckTarget = checkTarget;

            // Runs synchronously under GlossaryTranslator's lock and fills checkData.ErrMsgList,
            // which the loop below reads.
            CheckTokenJob(checkData);

            // Each message becomes a separate error output on this token. The method still returns
            // TCO_NO_ERROR, so problems reach Passolo only through ErrorOutput.
            foreach (string errmsg in checkData.ErrMsgList)
            {
                checker.ErrorOutput(token, errmsg);
            }

            return TCO_NO_ERROR;
        }
        #endregion
    }

}
