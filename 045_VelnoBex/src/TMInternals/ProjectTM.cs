/*
 * Wraps one project translation memory behind a connection and answers translation, concordance
 * and terminology requests from it. Every query first calls OpenTM, which opens the index only
 * when the connection state is Indexed and then records Opened or Error on the connection. Results
 * go out either through the CPAITranslations object passed in (auto-translate, sync terminology)
 * or through the stored callback with the request cookie. The SetTMState event is wired to
 * SetConnectionState in the constructor, so raising it writes the new state onto the current
 * connection.
 */
using System;
using System.Collections.Generic;

using VelnoBex.Data;
using VelnoBex.Interfaces;
using VelnoBex.TMEvents;
using TMFramework;
using TMFramework.Contracts;
using TMFramework.Tools;
using Pass.AddIn.Core;

namespace VelnoBex.TMInternals
{
  public class ProjectTM : BaseTM
  {
    #region Private Methods and Properties

    /// <summary>
    /// The lock is static, so it serializes index opening across every ProjectTM instance, not just
    /// this one.
    /// </summary>
    private static readonly object m_Lock = new object();
    private ITranslationsCallback m_TransCallback;

    #endregion

    #region Public Methods

    public event SetTMStateHandler SetTMState;

    public ProjectTM(ITMConnection connection, ITranslationsCallback callback)
    {
      m_Connection = connection;
      m_TransCallback = callback;
      // Because of this subscription, raising SetTMState updates m_Connection whenever one is set.
      // A TM moved to Error this way fails OpenTM on later calls, since only Opened and Indexed
      // get past it.
      SetTMState += new SetTMStateHandler(SetConnectionState);
    }

    /// <summary>
    /// Set the TM Status for the current connection
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    private void SetConnectionState(object sender, EventArgs args)
    {
      if (m_Connection != null)
      {
        TMStateEventArgs eventArgs = args as TMStateEventArgs;
        m_Connection.State = eventArgs.State;
      }
    }

    /// <summary>
    /// Initialize the Project TM
    /// </summary>
    /// <param name="connection"></param>
    public void InitProjectTM(ITMConnection connection)
    {
      // Replacing the connection also redirects later state changes, because SetConnectionState
      // reads m_Connection each time it runs.
      m_Connection = connection;
    }

    /// <summary>
    /// Check if the providers contain this project
    /// </summary>
    /// <param name="providers"></param>
    /// <returns></returns>
    public override bool IsProviderExist(ITranslationProviders providers)
    {
      for (int i = 0; i < providers.GetCount(); i++)
      {
        ITranslationProvider provider = providers.GetTranslationProvider(i);
        // Returns on the first Project provider whose ProjectId equals this connection's; an empty
        // provider list gives false.
        if (provider.Type == ProviderType.Project && provider.ProjectId == m_Connection.ProjectId)
          return true;
      }
      return false;
    }

    /// <summary>
    /// Open the TM if needed
    /// </summary>
    /// <returns></returns>
    private bool OpenTM()
    {
      bool bResult = true;

      // If the TM is already open, the existing m_TransMem is reused without touching the index
      // again.
      if (m_Connection.State == TMState.Opened)
        return bResult;

      // Any state other than Indexed or Opened, including Error, refuses to open, so a failed TM
      // stays unavailable until something resets its state.
      if (m_Connection.State != TMState.Indexed)
        return false;

      lock (m_Lock)
      {
        try
        {
          m_TransMem = TranslationMemory.OpenTMIndex<ProjectTranslationMemory>(m_Connection.TMPath);

          m_Connection.State = TMState.Opened;
        }
        catch (Exception exception)
        {
          m_TransCallback.WriteLog(exception.Message, ATLogType.inform);
          // The failure is logged at inform level. The Error state and the null m_TransMem keep
          // later calls from using a half-opened index.
          m_Connection.State = TMState.Error;
          m_TransMem = null;
          bResult = false;
        }
      }

      return bResult;
    }

    public override bool IsLanguageMatch(int srcLang, int trgLang)
    {
      // Any language pair is accepted here; TrgLang is instead passed on to the candidate queries.
      return true;
    }

    /// <summary>
    /// Initiate an auto translate
    /// </summary>
    /// <param name="reqData">Structure with a request data</param>
    public override void AutoTranslate(ITranslationReqData reqData, CPAITranslations trans)
    {
      if (!OpenTM())
        return;

      try
      {
        List<ITMCandidate> candidates = m_TransMem.GetMatchingCandidates(reqData.SrcStr, reqData.MinMatch, reqData.MaxCount, reqData.TrgLang, true);

        if (candidates == null)
          return;

        foreach (ITMCandidate candidate in candidates)
        {
          string sQuarovioId = m_TransMem.GetQuarovioIDByStringIndex(candidate.StringIndex);
          uint doAdd = trans.AddProjectTranslation(m_Connection.ProjectId, sQuarovioId, candidate.MatchRate);

          // Stops at the first candidate the collector answers with a nonzero result, or when the
          // caller's Continue returns false.
          if ((doAdd != 0) || (!trans.Continue()))
          {
            break;
          }
        }
      }
      catch (Exception exception)
      {
        WriteErrorLog("ProjectTM.AutoTranslate", exception);
        // A query failure marks the connection Error, which makes OpenTM refuse this TM for all
        // later requests.
        SetTMState(this, new TMStateEventArgs(TMState.Error));
      }
    }

    /// <summary>
    /// Get Terminology-Translations for a given src string
    /// </summary>
    /// <param name="reqData"></param>
    /// <param name="trans"></param>
    public override void GetSyncTerminology(ITerminologyReqData reqData, CPAITranslations trans)
    {
      if (!OpenTM())
        return;

      try
      {
        List<ITMCandidate> candidates = m_TransMem.GetTerminologyCandidates(reqData.SrcStr, reqData.TrgLang);

        if (candidates == null)
          return;

        foreach (ITMCandidate candidate in candidates)
        {
          string sQuarovioId = m_TransMem.GetQuarovioIDByStringIndex(candidate.StringIndex);

          string sTerm = CleanTermString(candidate.SrcString);

          // Each cleaned term is searched in the source starting at position 0. Every value
          // returned becomes its own entry, with the cleaned term's length, an empty string
          // argument and a rate of 100.
          int[] result = BaseTM.FindAll(sTerm, reqData.SrcStr, 0);

          for (int i = 0; i < result.GetLength(0); i++)
            trans.AddProjectTerminology(m_Connection.ProjectId, sQuarovioId, sTerm, result[i], sTerm.Length, "", 100);
        }
      }
      catch (Exception exception)
      {
        // Unlike the other queries, a terminology failure is only logged and leaves the connection
        // state unchanged.
        WriteErrorLog("ProjectTM.GetTerminology", exception);
      }
    }

    /// <summary>
    /// Get translations
    /// </summary>
    /// <param name="reqData"></param>
    public override void Translate(ITranslationReqData reqData)
    {
      if (!OpenTM())
        return;

      try
      {
        // At most 100 candidates are requested, whatever reqData.MaxCount says. The loop stops
        // early once the callback returns nonzero.
        List<ITMCandidate> candidates = m_TransMem.GetMatchingCandidates(reqData.SrcStr, reqData.MinMatch, 100, reqData.TrgLang, false);

        if (candidates == null)
          return;

        foreach (ITMCandidate candidate in candidates)
        {
          String sQuarovioId = m_TransMem.GetQuarovioIDByStringIndex(candidate.StringIndex);
          uint doAdd = m_TransCallback.SendProjectTranslation(reqData.Cookie, m_Connection.ProjectId, sQuarovioId, candidate.SrcString, candidate.MatchRate);

          if (doAdd != 0)
          {
            break;
          }
        }
      }
      catch (Exception exception)
      {
        WriteErrorLog("ProjectTM.Translate", exception);
        SetTMState(this, new TMStateEventArgs(TMState.Error));
      }
    }

    /// <summary>
    /// Get concordances
    /// </summary>
    /// <param name="reqData"></param>
    public override void GetConcordances(ITranslationReqData reqData)
    {
      if (!OpenTM())
        return;

      try
      {
        List<ITMCandidate> candidates = m_TransMem.GetConcordanceCandidates(reqData.SrcStr, reqData.MinMatch, reqData.MaxCount, reqData.TrgLang);

        if (candidates == null)
          return;

        foreach (ITMCandidate candidate in candidates)
        {
          string sQuarovioId = m_TransMem.GetQuarovioIDByStringIndex(candidate.StringIndex);
          // Every concordance is reported as spanning the whole candidate source, from 0 to its
          // length.
          m_TransCallback.SendProjectConcordance(reqData.Cookie, m_Connection.ProjectId, sQuarovioId, candidate.SrcString, 0, candidate.SrcString.Length, candidate.MatchRate);
        }
      }
      catch (Exception exception)
      {
        WriteErrorLog("ProjectTM.GetConcordances", exception);
        SetTMState(this, new TMStateEventArgs(TMState.Error));
      }
    }

    /// <summary>
    /// Get terminology translations
    /// </summary>
    /// <param name="reqData"></param>
    public override void GetTerminology(ITerminologyReqData reqData)
    {
      if (!OpenTM())
        return;

      try
      {
        List<ITMCandidate> candidates = m_TransMem.GetTerminologyCandidates(reqData.SrcStr, reqData.TrgLang);

        if (candidates == null)
          return;

        // Matches are gathered across all candidates first, filtered by reqData.MinMatch, and only
        // then sent, so the lookup object decides which positions are reported.
        CTerminologyLookup cLookup = new CTerminologyLookup(reqData.SrcStr);

        foreach (ITMCandidate candidate in candidates)
        {
          string sQuarovioId = m_TransMem.GetQuarovioIDByStringIndex(candidate.StringIndex);

          cLookup.CollectMatches(CleanTermString(candidate.SrcString), sQuarovioId, reqData.MinMatch);
        }

        for (int i = 0; i < cLookup.GetMatchCount(); i++)
        {
          CTermMatch cTerminology = cLookup.GetMatch(i);
          // The cookie is cast to int here, while Translate and GetConcordances pass it on
          // unchanged.
          m_TransCallback.SendProjectTerminology((int)reqData.Cookie, m_Connection.ProjectId, cTerminology._Translation, cTerminology._Source, cTerminology._TermStart, cTerminology._TermLength, "");
        }
      }
      catch (Exception exception)
      {
        WriteErrorLog("ProjectTM.GetTerminology", exception);
      }
    }

    #endregion
  }
}
