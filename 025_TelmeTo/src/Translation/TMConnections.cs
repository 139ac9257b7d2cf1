/*
 * Maintains live connections to the enabled WorldServer translation memories for one language pair
 * and one settings hash, and uses them to look up and store translations. A TMConnection holds a
 * memory, the WorldServer source and target languages matched for it, its settings and an Active
 * flag. BuildList rebuilds the list only when the language ids or the settings hash change, and
 * keeps only memories that offer a language pair matching the requested one. Translate queries
 * each active connection according to the task type and reports hits through SyncTranslation or
 * SendTranslation. StoreTranslation inserts a segment pair into the first compatible,
 * update-enabled memory. Neither method takes a lock.
 */
using System;
using System.Collections.Generic;
using TelmeTo.Properties;
using Pass.AddIn.Core;
using Com.Idiominc.Webservices.Client;
using TelmeTo.Data;
using Com.Idiominc.Webservices.Client.Linguistic;
using Com.Idiominc.Webservices.Client.Tm;

namespace TelmeTo.Translation
{
    public class TMConnection
    {
        public WSTm TM
        {
            get;
            set;
        }

        public WSLanguage SrcLang
        {
            get;
            set;
        }

        public WSLanguage TrgLang
        {
            get;
            set;
        }

        /// <summary>
        /// Numeric form of the source language id. It is 0 when no language is set or when the id
        /// is not an integer, because TryParse leaves lcid at 0 on failure.
        /// </summary>
        public int SrcLCID
        {
            get
            {
                int lcid = 0;
                if (this.SrcLang != null)
                {
                    int.TryParse(SrcLang.getId, out lcid);
                }
                return lcid;
            }
        }

        /// <summary>
        /// The same conversion for the target language; StoreTranslation compares both values
        /// against the requested languages.
        /// </summary>
        public int TrgLCID
        {
            get
            {
                int lcid = 0;
                if (this.TrgLang != null)
                {
                    int.TryParse(TrgLang.getId, out lcid);
                }
                return lcid;
            }
        }


        public TMSettings Settings
        {
            get;
            set;
        }

        /// <summary>
        /// Set to true when the connection is built; Translate turns it off after a failed query
        /// until the list is rebuilt.
        /// </summary>
        public bool Active
        {
            get;
            set;
        }

        public LanguagePairs LanguagePairs
        {
            get;
            private set;
        }
    }

    public class TMConnections : List<TMConnection>
    {
        /// <summary>
        /// Key of the cached list, compared in BuildList; Reset zeroes the two language ids so the
        /// next call rebuilds.
        /// </summary>
        int _CurrentSrcLCID;
        int _CurrentTrnLCID;
        int _CurrentSettingsHash;

        Pass.AddIn.Core.CPAIApplicationTools _ApplicationTools;
        Pass.AddIn.Core.CPAIAddIn _AddIn;

        public TMConnections(Pass.AddIn.Core.CPAIApplicationTools apptools, Pass.AddIn.Core.CPAIAddIn addin)
        {
            _ApplicationTools = apptools;
            _AddIn = addin;
            Reset();
        }

        public void Reset()
        {
            this.Clear();
            _CurrentSrcLCID = 0;
            _CurrentTrnLCID = 0;
        }

        public void BuildList(int srcLang, int trnLang, WorldServerSettings settings)
        {
            int hashcode = settings.GetHashCode();

            if (_CurrentSrcLCID != srcLang || _CurrentTrnLCID != trnLang || _CurrentSettingsHash != hashcode)
            {
                this.Reset();

                // Caches one context per account for this rebuild. An account that throws is
                // stored as null, so its remaining memories are skipped.
                Dictionary<AccountSettings, WSContext> contexts = new Dictionary<AccountSettings, WSContext>();

                // The key is set before the loop, so a rebuild in which every memory fails still
                // counts as done for this key.
                _CurrentSrcLCID = srcLang;
                _CurrentTrnLCID = trnLang;
                _CurrentSettingsHash = hashcode;

                // The requested pair, matched below against each memory's own language pairs.
                LanguagePair lp = new LanguagePair(srcLang, trnLang);

                foreach (TMSettings tmdef in settings.TMs)
                {
                    // Every enabled memory is considered regardless of its use flags; each
                    // operation applies those flags itself.
                    if (tmdef.Enable)
                    {
                        AccountSettings account = tmdef.Account;

                        try
                        {
                            if (account == null)
                                continue;

                            WSContext ctx;
                            if (!contexts.TryGetValue(account, out ctx))
                            {
                                ctx = account.GetContext();
                                contexts[account] = ctx;
                            }


                            if (ctx == null)
                                continue;

                            WSTmManager tmmgr = ctx.getTmManager();

                            if (tmmgr == null)
                                continue;

                            WSTm wstm = tmmgr.getTm(tmdef.Name);

                            if (wstm == null)
                                continue;


                            // The memory's language pairs are read from the server. The connection
                            // takes its WorldServer languages from the matching pair, and a memory
                            // with no matching pair gets no connection.
                            LanguagePairs tmLps = new LanguagePairs();
                            tmLps.UpdateFromTM(wstm);

                            LanguagePair match = tmLps.FindMatchingLanguagePair(lp);

                            if (match == null)
                                continue;

                            TMConnection conn = new TMConnection();
                            conn.SrcLang = match.WSSourceLanguage;
                            conn.TrgLang = match.WSTargetLanguage;
                            conn.TM = wstm;
                            conn.Settings = tmdef;
                            conn.Active = true;

                            this.Add(conn);
                        }
                        catch (Exception ex)
                        {
                            _ApplicationTools.WriteLog(Resources.strTMException, ATLogType.Error);
                            _ApplicationTools.WriteLog(string.Format(Resources.strServerInfo, account), ATLogType.Information);
                            _ApplicationTools.WriteLog(string.Format(Resources.strMessageInfo, ex.Message), ATLogType.Information);
                            // Marks the account as failed, so its other memories are skipped in
                            // this rebuild.
                            contexts[account] = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Queries every active memory for the task's segment and reports the hits; the return
        /// value is always 0.
        /// </summary>
        public uint Translate(TranslationTask task, WorldServerSettings settings)
        {
            this.BuildList(task.SrcLang, task.TrnLang, settings);

            // The segment is converted once, and its WSString form is sent to every memory; the
            // hit strings are converted back with this same object.
            TagString tagString = new TagString(task.SourceString);

            try
            {
                foreach (TMConnection conn in this)
                {
                    if (conn.Active)
                    {
                        TMSettings tmSettings = conn.Settings;
                        WSTm wstm = conn.TM;

                        if (wstm != null)
                        {
                            WSTmHit[] hits = null;

                            try
                            {
                                // The task type picks the use flag and the search. Preview asks
                                // for a 100 percent match, WordCount uses the task's minimum
                                // match, and Concordance runs a concordance search at 99. A
                                // continue inside the switch skips this memory, and any other type
                                // queries nothing.
                                switch (task.Type)
                                {
                                    case TranslationType.Preview:
                                        if (!tmSettings.UseForPreTranslation)
                                            continue;

                                        hits = wstm.lookup(tagString.WSString, conn.SrcLang, conn.TrgLang, 100.0, false);
                                        break;
                                    case TranslationType.WordCount:
                                        if (!tmSettings.UseForFuzzy)
                                            continue;

                                        hits = wstm.lookup(tagString.WSString, conn.SrcLang, conn.TrgLang, (double)task.MinMatch, false);
                                        break;
                                    case TranslationType.Concordance:
                                        if (!tmSettings.UseForConcordance)
                                            continue;

                                        hits = wstm.lookupConcordance(tagString.WSString, conn.SrcLang, conn.TrgLang, 99.0);
                                        break;
                                    default:
                                        continue;
                                }

                                if (hits == null)
                                    continue;

                                foreach (WSTmHit hit in hits)
                                {
                                    string sstr = hit.getSource;
                                    string tstr = hit.getTarget;
                                    // The score is truncated to an integer; for example, 99.6
                                    // becomes 99.
                                    int score = (int)hit.getScore;

                                    // Only WordCount reaches the first branch: the memory's
                                    // penalty is subtracted, and the hit must still reach
                                    // MinMatch. For example, score 95 with penalty 10 and MinMatch
                                    // 80 reports 85, while MinMatch 90 drops it. Preview hits
                                    // below 100 are dropped, and Concordance scores pass through
                                    // unchanged.
                                    if (task.Type != TranslationType.Preview && task.Type != TranslationType.Concordance)
                                    {
                                        score -= tmSettings.Penalty;
                                        if (score < 0)
                                            continue;

                                        if (score < task.MinMatch)
                                            continue;
                                    }
                                    else if (task.Type == TranslationType.Preview && (score < 100))
                                    {
                                        continue;
                                    }

                                    // convert str
                                    string provider = "WorldServer: " + conn.Settings.ToString();
                                    string sourceString = tagString.MakePTXString(sstr);
                                    string targetString = tagString.MakePTXString(tstr);

                                    // The target string comes first in both calls. A synchronous
                                    // task collects the hit on SyncTranslation; otherwise the hit
                                    // goes to the host with the task's cookie.
                                    if (task.SyncTranslation != null)
                                    {
                                        task.SyncTranslation.AddTranslation(targetString, sourceString, score, provider);
                                    }
                                    else
                                    {
                                        _ApplicationTools.SendTranslation(_AddIn, task.Cookie, targetString, sourceString, score, provider);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                _ApplicationTools.WriteLog(Resources.strTMException2, ATLogType.Error);
                                _ApplicationTools.WriteLog(string.Format(Resources.strServerInfo, tmSettings.Account), ATLogType.Information);
                                _ApplicationTools.WriteLog(string.Format(Resources.strTMInfo, tmSettings), ATLogType.Information);
                                _ApplicationTools.WriteLog(string.Format(Resources.strMessageInfo, ex.Message), ATLogType.Information);
                                // A failure switches off only this memory; the other memories are
                                // still queried.
                                conn.Active = false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An error outside the per-memory handler empties the list, forcing a rebuild on
                // the next call.
                this.Reset();
            }

            return 0;
        }


        /// <summary>
        /// Inserts the segment pair into the first active, update-enabled memory whose languages
        /// are compatible with lang1 and lang2, then stops.
        /// </summary>
        internal void StoreTranslation(string srcstr, string trnstr, int lang1, int lang2, WorldServerSettings settings)
        {
            this.BuildList(lang1, lang2, settings);

            try
            {

                foreach (TMConnection conn in this)
                {
                    if (conn.Active)
                    {
                        TMSettings tmSettings = conn.Settings;

                        if (tmSettings.UseForUpdate)
                        {
                            WSTm wstm = conn.TM;

                            if (wstm != null)
                            {

                                // Compares the requested ids with the connection's numeric
                                // language ids, which are 0 when an id did not parse.
                                if (LanguagePair.IsCompatibleLanguage(lang1, conn.SrcLCID) &&
                                    LanguagePair.IsCompatibleLanguage(lang2, conn.TrgLCID))
                                {
                                    TagString tagSrcstr = new TagString(srcstr);
                                    TagString tagTrnstr = new TagString(trnstr);

                                    // Both strings are converted through TagString before
                                    // insertion, and returning right after means at most one
                                    // memory receives the pair.
                                    wstm.insert(tagSrcstr.WSString, tagTrnstr.WSString, conn.SrcLang, conn.TrgLang);
                                    return;
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Unlike Translate, there is no per-memory handler here, so any failure, including
                // an insert error, clears the whole list and stops storing.
                this.Reset();
            }

        }

    }


}
