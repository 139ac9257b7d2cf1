using System;
using System.Collections.Generic;
using System.Globalization;
using DrameLio.Data;
using Garletor.LanguagePlatform.TranslationMemory;

namespace DrameLio.Contracts
{
    /// <summary>Hands results of the queued jobs back to the host.</summary>
    public interface ITranslationsCallback
    {
        void WriteLog(string message, PEMsgLogType type);
        void SendTranslation(int cookie, string trnstr, string srcstr, int match, string origin, Dictionary<string, string> sentFieldsValues);
    }

    public interface ITMSearchReqData
    {
        int SourceLanguage { get; set; }
        int TargetLanguage { get; set; }
    }

    public interface ITranslationReqData : ITMSearchReqData
    {
        int MinimumMatch { get; set; }
        int MaximumCount { get; set; }
        int Cookie { get; set; }
        string SourceString { get; set; }
    }

    public interface ITranslationStoreData : ITMSearchReqData
    {
        string TargetString { get; set; }
        string SourceString { get; set; }
        string UserName { get; set; }
        List<KeyValuePair<string, string>> CustomProperties { get; set; }
    }

    /// <summary>One queued job of the worker thread.</summary>
    public interface ITMSearchJob
    {
        PESearchType Type { get; }
        ITMSearchReqData RequiredData { get; }
        void Failed(string message);
    }

    public interface ITMCandidate
    {
        string SourceString { get; set; }
        string TargetString { get; set; }
        int MatchRate { get; set; }
        FieldValues FieldValues { get; set; }
    }

    public interface ITMConnection
    {
        bool Active { get; set; }
        string Name { get; set; }
        string ConnString { get; set; }
        PETMState State { get; set; }
        string LastError { get; set; }
        CultureInfo SourceLanguage { get; set; }
        CultureInfo TargetLanguage { get; set; }
    }

    public interface ISetupTranslationMemory : IBaseSetupVersion, ICloneable
    {
        string Id { get; set; }
        string Name { get; set; }
        string Uri { get; set; }
        TranslationMemoryType Type { get; set; }
        bool Enable { get; set; }
        bool Update { get; set; }
        int Penalty { get; set; }
        PFieldDefinitions Fields { get; }
        ISentFields SentFields { get; set; }
        FileTMUser TMUser { get; set; }

        bool IsForUpdate();
        bool IsForPreTranslation();
        bool IsForFuzzyTranslation();
        bool IsForConcordance();
        void SetPreTranslationFlag(bool on);
        void SetFuzzyTranslationFlag(bool on);
        void SetConcordanceFlag(bool on);
    }

    public interface ISetupOptions : IBaseSetup, ICloneable
    {
    }

    public interface ISetupUpdateFieldValue : IBaseSetup, ICloneable
    {
        PField Field { get; set; }
        string ID { get; set; }
        PEFieldValueType Type { get; set; }
        string Value { get; set; }
    }

    public interface ISetupUpdate : IEnumerable<ISetupUpdateFieldValue>, IBaseSetup, ICloneable
    {
        PEUserType UpdateUserType { get; set; }
        string UpdateTMUri { get; set; }
        int GetFieldCount();
        ISetupUpdateFieldValue GetFieldValue(int index);
        void AddFieldValue(ISetupUpdateFieldValue fieldValue);
        void ClearFieldValues();
    }
}
