using System;
using VelnoBex.Data;
using VelnoBex.Interfaces;

namespace VelnoBex
{
    /// <summary>
    /// Translation memory concordance search.
    /// </summary>
    public class TMConcordanceJob : ITMSearchJob
    {
        private ITMReqData m_ReqData;
        private ITranslationProviders m_Providers;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reqData">Request data for searching.</param>
        public TMConcordanceJob(ITMReqData reqData)
        {
            m_ReqData = reqData;
        }

        /// <summary>
        /// Returns the job type enumerator value.
        /// </summary>
        public TMJobType Type
        {
            get { return TMJobType.Concordance; }
        }

        /// <summary>
        /// Invoked when the search job fails.
        /// </summary>
        /// <param name="message">Exception message.</param>
        public void Failed(string message)
        {
            // The failure message is wrapped in an Exception only so it can go through the
            // exception logger; it is logged at info level, not as an error.
            System.Exception e = new System.Exception(message);
            AddinLogger.Singleton().LogMessage("Concordance Search", e, PExceptionLogger.eLogLevel.eInfo);
        }

        /// <summary>
        /// Returns TM request data.
        /// </summary>
        public ITMReqData ReqData
        {
            get { return m_ReqData; }
        }

        /// <summary>
        /// Returns TM translation providers.
        /// </summary>
        public ITranslationProviders Providers
        {
            get { return m_Providers; }
            // Set by GlossaryTranslator.SetTMSearchJob before the job is dispatched; it stays null
            // until then.
            set { m_Providers = value; }
        }
    }

    /// <summary>
    /// Translation memory store translation search.
    /// </summary>
    public class TMStoreJob : ITMSearchJob
    {
        private ITMReqData m_StoreData;
        private ITranslationProviders m_Providers;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reqData">Store request data for searching.</param>
        public TMStoreJob(ITMReqData reqData)
        {
            m_StoreData = reqData;
        }

        /// <summary>
        /// Returns the job type enumerator value.
        /// </summary>
        public TMJobType Type
        {
            get { return TMJobType.StoreTrans; }
        }

        /// <summary>
        /// Invoked when the search job fails.
        /// </summary>
        /// <param name="message">Exception message.</param>
        public void Failed(string message)
        {
            // Store failures are logged at info level under their own user id, so they can be told
            // apart from search failures in the log.
            System.Exception e = new System.Exception(message);
            AddinLogger.Singleton().LogMessage("Store Translation", e, PExceptionLogger.eLogLevel.eInfo);
        }

        /// <summary>
        /// Returns TM request data.
        /// </summary>
        public ITMReqData ReqData
        {
            get { return m_StoreData; }
        }

        /// <summary>
        /// Returns TM translation providers.
        /// </summary>
        public ITranslationProviders Providers
        {
            get { return m_Providers; }
            set { m_Providers = value; }
        }
    }

    /// <summary>
    /// Terminology search.
    /// </summary>
    public class TMTerminologyJob : ITMSearchJob
    {
        private ITMReqData m_ReqData;
        private ITranslationProviders m_Providers;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reqData">Request data for searching.</param>
        public TMTerminologyJob(ITMReqData reqData)
        {
            m_ReqData = reqData;
        }

        /// <summary>
        /// Returns the job type enumerator value.
        /// </summary>
        public TMJobType Type
        {
            get { return TMJobType.Terminology; }
        }

        /// <summary>
        /// Invoked when the search job fails.
        /// </summary>
        /// <param name="message">Exception message.</param>
        public void Failed(string message)
        {
            System.Exception e = new System.Exception(message);
            // Same failure handling as the other job types, logged under the user id "Terminology
            // Search".
            AddinLogger.Singleton().LogMessage("Terminology Search", e, PExceptionLogger.eLogLevel.eInfo);
        }

        /// <summary>
        /// Returns TM request data.
        /// </summary>
        public ITMReqData ReqData
        {
            get { return m_ReqData; }
        }

        /// <summary>
        /// Returns TM translation providers.
        /// </summary>
        public ITranslationProviders Providers
        {
            get { return m_Providers; }
            set { m_Providers = value; }
        }
    }

}

namespace VelnoBex
{
    public class TMTranslationJob : ITMSearchJob
    {
        private ITMReqData m_ReqData;
        private ITranslationProviders m_Providers;

        public TMTranslationJob(ITMReqData reqData)
        {
            m_ReqData = reqData;
        }

        public TMJobType Type
        {
            get { return TMJobType.FuzzyMatch; }
        }

        public void Failed(string message)
        {
            System.Exception e = new System.Exception(message);
            AddinLogger.Singleton().LogMessage("Fuzzy Search", e, PExceptionLogger.eLogLevel.eInfo);
        }

        public ITMReqData ReqData
        {
            get { return m_ReqData; }
        }

        public ITranslationProviders Providers
        {
            get { return m_Providers; }
            set { m_Providers = value; }
        }
    }
}
