/*
 * Keeps one GlossaryTM per connection, keyed by the connection's file path, and passes each
 * request on to them. Auto-translate and store go to the single TM named by a path. Translate,
 * concordance, terminology and token checks go to every TM that is active and valid, and all of
 * these except the token check also require the TM to match the providers. TMs exist only after
 * InitTranslationMemoryList or AddTranslationMemory has run, so earlier requests find none.
 */
using VelnoBex.Data;
using VelnoBex.Interfaces;
using VelnoBex.Tools;
using TMFramework.Data;
using Pass.AddIn.Core;

namespace VelnoBex.TMInternals
{
  public class GlossaryTMList: BaseTMList
  {
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="callback"></param>
    public GlossaryTMList(ITranslationsCallback callback)
      : base()
    {
      // The callback is handed to every GlossaryTM this list creates.
      m_TransCallback = callback;

      m_TMList = new SyncDictionary<string, BaseTM>();
    }

    /// <summary>
    /// Create the list of registered TMs
    /// </summary>
    public override void InitTranslationMemoryList(ITMConnectionList connList)
    {
      foreach (ITMConnection conn in connList)
      {
        GlossaryTM tm = new GlossaryTM(conn, m_TransCallback);
        m_TMList.Add(conn.FilePath, tm);
      }
    }

    /// <summary>
    /// Add a new TM connection
    /// </summary>
    /// <param name="connection"></param>
    public override void AddTranslationMemory(ITMConnection connection)
    {
      GlossaryTM tm = new GlossaryTM(connection, m_TransCallback);
      // A path already present is skipped, so the TM first registered for a file stays and the
      // newly built instance is dropped.
      if (!m_TMList.ContainsKey(connection.FilePath))
        m_TMList.Add(connection.FilePath, tm);
    }

    /// <summary>
    /// Initiate an auto translate for the TM passed in 'key'
    /// </summary>
    /// <param name="key">Key is the full path of the TM file to search</param>
    /// <param name="reqData">Structure with a request data</param>
    public override int AutoTranslate(string key, ITranslationReqData reqData, CPAITranslations trans)
    {
      if (m_TMList.ContainsKey(key))
      {
        GlossaryTM tmProcess = GetTranslationMemory(key) as GlossaryTM;

        // The order of checks matters: an unindexed TM returns the fixed error code, while an
        // inactive or invalid one returns 0, the same result as a successful run or an unknown
        // key.
        if (!tmProcess.IsIndexedTM())
          return -2147221224;

        if (!tmProcess.IsActiveTM())
          return 0;

        if (!tmProcess.IsValidTM())
          return 0;

        tmProcess.AutoTranslate(reqData, trans);
      }

      return 0;
    }

    public override void GetSyncTerminology(ITMSearchJob tmJob, CPAITranslations trans)
    {
      foreach (GlossaryTM tm in m_TMList.Values)
      {
        if (tm.IsActiveTM() && tm.IsValidTM())
        {
          // The providers come from the job itself rather than from a parameter, unlike Translate
          // and GetTerminology.
          ITranslationProviders providers = tmJob.Providers as TranslationProviders;

          if (tm.IsProviderExist(providers))
          {
            ITerminologyReqData reqData = tmJob.ReqData as TerminologyReqData;
            tm.GetSyncTerminology(reqData, trans);
          }
        }
      }
    }

    public override void Translate(ITranslationReqData reqData, ITranslationProviders providers)
    {
      foreach (GlossaryTM tm in m_TMList.Values)
      {
        if (tm.IsActiveTM() && tm.IsValidTM() && tm.IsProviderExist(providers))
          tm.Translate(reqData);
      }
    }

    public override void GetConcordances(ITranslationReqData reqData, ITranslationProviders providers)
    {
      foreach (GlossaryTM tm in m_TMList.Values)
      {
        if (tm.IsActiveTM() && tm.IsValidTM() && tm.IsProviderExist(providers))
          tm.GetConcordances(reqData);
      }
    }

    public override void GetTerminology(ITerminologyReqData reqData, ITranslationProviders providers)
    {
      foreach (GlossaryTM tm in m_TMList.Values)
      {
        if (tm.IsActiveTM() && tm.IsValidTM() && tm.IsProviderExist(providers))
          tm.GetTerminology(reqData);
      }
    }

    /// <summary>
    /// Store a translation to the TM passed in 'store data'
    /// </summary>
    /// <param name="storeData"></param>
    public override void StoreTranslation(ITranslationStoreData storeData)
    {
      // The path alone picks the target. Unlike the search methods, there is no active, valid or
      // provider check, and an unknown path is silently ignored.
      if (m_TMList.ContainsKey(storeData.GloPath))
      {
        GlossaryTM tm = GetTranslationMemory(storeData.GloPath) as GlossaryTM;
        tm.StoreTranslation(storeData);
      }
    }

    public override void CheckToken(ITerminologyCheckData checkData)
    {
      foreach (GlossaryTM tm in m_TMList.Values)
      {
        // There is no provider filter here: every active, valid TM runs both the terminology check
        // and the block-word check on the same data.
        if (tm.IsActiveTM() && tm.IsValidTM())
        {
          tm.CheckTerminology(checkData);
          tm.CheckBlockWord(checkData);
        }
      }
    }
  }
}
