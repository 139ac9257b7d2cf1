using DrameLio.Contracts;
using Pass.AddIn.Core;

namespace DrameLio.Data
{
    /// <summary>A queued job for the worker thread: what to do and the data of the host's request.</summary>
    public abstract class TMSearchJob : ITMSearchJob
    {
        protected TMSearchJob(PESearchType type, ITMSearchReqData requiredData)
        {
            Type = type;
            RequiredData = requiredData;
        }

        public PESearchType Type { get; private set; }
        public ITMSearchReqData RequiredData { get; private set; }

        /// <summary>A job that threw is reported in the host log and the add-in log.</summary>
        public void Failed(string message)
        {
            if (AddInComponent.StaticAppTools != null)
                AddInComponent.StaticAppTools.WriteLog("Drarovex Studio: " + Type + ": " + message, ATLogType.error);
            AddinLogger.Singleton().LogMessage(GetType().Name, new System.Exception(message), PExceptionLogger.eLogLevel.error);
        }
    }

    /// <summary>Fuzzy matches for one string, returned through the callback with the request's cookie.</summary>
    public class TMTranslationJob : TMSearchJob
    {
        public TMTranslationJob(ITranslationReqData reqData) : base(PESearchType.FuzzyMatch, reqData) { }
    }

    /// <summary>Concordance matches for one string.</summary>
    public class TMConcordanceJob : TMSearchJob
    {
        public TMConcordanceJob(ITranslationReqData reqData) : base(PESearchType.Concordance, reqData) { }
    }

    /// <summary>Stores one translation; a non-zero update mode overwrites units with the same source.</summary>
    public class TMStoreTranslationJob : TMSearchJob
    {
        public TMStoreTranslationJob(ITranslationStoreData storeData, int updateMode)
            : base(PESearchType.Update, storeData)
        {
            TUUpdateMode = updateMode != 0;
        }

        public bool TUUpdateMode { get; private set; }
    }
}
