/*
 * Keeps a list of live connections to the WorldServer terminology databases enabled in the
 * settings, tied to one source language, one target language and one settings hash, and serves
 * terminology queries and updates from it. Every lookup or store method takes the lock and then
 * calls BuildList. BuildList reuses the list when the language pair and settings hash are
 * unchanged, and otherwise rebuilds it from scratch. Queries walk the active connections and hand
 * each result either to the task's SyncTranslation or to SendTerminology with the task's cookie. A
 * failing connection is switched off until the next rebuild, while an error outside the
 * per-connection handler empties the whole list.
 */
using System;
using Com.Idiominc.Webservices.Client.Td;
using System.Collections.Generic;
using TelmeTo.Data;
using TelmeTo.Properties;
using Com.Idiominc.Webservices.Client;
using Pass.AddIn.Core;
using Com.Idiominc.Webservices.Client.Linguistic;

namespace TelmeTo.Translation
{
    public class TDConnections : List<TDConnection>
    {
        /// <summary>
        /// These three fields are the key of the cached list: the language ids and settings hash
        /// from the last rebuild. BuildList compares all three to decide whether to rebuild.
        /// </summary>
        int _CurrentSrcLang;
        int _CurrentTrnLang;
        int _CurrentSettingsHash;

        /// <summary>
        /// Host tools used to write log entries and to send terminology back; _AddIn is passed
        /// along as the sender.
        /// </summary>
        CPAIApplicationTools _ApplicationTools;
        CPAIAddIn _AddIn;

        /// <summary>
        /// Taken by the four query and store methods, so one call cannot rebuild or reset the list
        /// while another call is enumerating it.
        /// </summary>
        object _LockObject = new object();

        public TDConnections(CPAIApplicationTools apptools, CPAIAddIn addin)
        {
            _ApplicationTools = apptools;
            _AddIn = addin;
            // Starts with an empty list and zero languages, so the first BuildList call with real
            // language ids builds the list.
            Reset();
        }

        public void Reset()
        {
            // Zeroing the languages makes the next BuildList call with any nonzero language
            // rebuild; the settings hash keeps its old value.
            this.Clear();
            _CurrentSrcLang = 0;
            _CurrentTrnLang = 0;
        }

        public void BuildList(int srcLang, int trnLang, WorldServerSettings settings)
        {
            // A different settings object, or changed settings as reflected by GetHashCode, forces
            // a rebuild even when the languages match.
            int hashcode = settings.GetHashCode();

            if (_CurrentSrcLang != srcLang || _CurrentTrnLang != trnLang || _CurrentSettingsHash != hashcode)
            {
                this.Reset();

                // Holds one context per account for this rebuild, so several databases on the same
                // account share a single GetContext call. A failure stores null for that account,
                // and later databases on it then hit the ctx == null check and are skipped. For
                // example, if databases A and B sit on account X and A throws in getTd, B is never
                // tried.
                Dictionary<AccountSettings, WSContext> contexts = new Dictionary<AccountSettings, WSContext>();

                // The key is recorded before the loop, so even when every database fails, the
                // empty list counts as built for this pair and these settings, and is not retried
                // until the key changes.
                _CurrentSrcLang = srcLang;
                _CurrentTrnLang = trnLang;
                _CurrentSettingsHash = hashcode;

                foreach (TDSettings tddef in settings.TDs)
                {
                    // Only enabled databases used for terminology lookup or for updates get a
                    // connection; each operation checks its own use flag again later.
                    if (tddef.Enable &&
                        (tddef.UseForTerminology || tddef.UseForUpdate))
                    {
                        AccountSettings account = tddef.Account;

                        try
                        {
                            // A database with no account gets no connection.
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

                            Com.Idiominc.Webservices.Client.Linguistic.WSLinguisticManager lgmgr = ctx.getLinguisticManager();
                            // Both languages are resolved by numeric id through this account's
                            // linguistic manager, and are stored on the connection for all later
                            // queries.
                            Com.Idiominc.Webservices.Client.Linguistic.WSLanguage tdSrcLang = lgmgr.getLanguage(srcLang);
                            Com.Idiominc.Webservices.Client.Linguistic.WSLanguage tdTrnLang = lgmgr.getLanguage(trnLang);

                            WSTdManager tdmgr = ctx.getTdManager();

                            if (tdmgr == null)
                                continue;

                            // The database is found by its configured name; a missing one is
                            // skipped without a log entry.
                            WSTd wstd = tdmgr.getTd(tddef.Name);

                            if (wstd == null)
                                continue;

                            TDConnection conn = new TDConnection();
                            conn.TD = wstd;
                            conn.SrcLang = tdSrcLang;
                            conn.TrgLang = tdTrnLang;
                            conn.Settings = tddef;
                            // New connections always start active; only a later failed query turns
                            // one off.
                            conn.Active = true;

                            this.Add(conn);
                        }
                        catch (Exception ex)
                        {
                            _ApplicationTools.WriteLog(TelmeTo.Properties.Resources.strTDException, ATLogType.Error);
                            _ApplicationTools.WriteLog(string.Format(Resources.strServerInfo, account), ATLogType.Information);
                            _ApplicationTools.WriteLog(string.Format(Resources.strMessageInfo, ex.Message), ATLogType.Information);
                            // Marks the account as failed for the rest of this rebuild, so its
                            // remaining databases are skipped.
                            contexts[account] = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports terms whose source text literally occurs in the segment, each at its exact
        /// position. It returns 0 in every case; the results go out through SyncTranslation or
        /// SendTerminology instead.
        /// </summary>
        public uint GetTerminology(TerminologyTask task, WorldServerSettings settings)
        {
            lock (_LockObject)
            {
                this.BuildList(task.SrcLang, task.TrnLang, settings);

                try
                {
                    foreach (TDConnection conn in this)
                    {
                        // Connections kept only for updates are skipped here.
                        if (conn.Active && conn.Settings.UseForTerminology)
                        {
                            TDSettings tdSettings = conn.Settings;
                            WSTd wstm = conn.TD;

                            if (wstm != null)
                            {

                                try
                                {
                                    // Each hit is an array of terms. Only two-element hits are
                                    // used, read as source term then target term; hits of any
                                    // other shape are ignored.
                                    WSTdTerm[][] hits = wstm.findTerms(task.SourceString, conn.SrcLang, conn.TrgLang);

                                    foreach (WSTdTerm[] terms in hits)
                                    {
                                        if (terms.Length == 2)
                                        {
                                            string srcTrm = terms[0].getText;
                                            string trnTrm = terms[1].getText;

                                            //for precise matches only
                                            int position = task.SourceString.IndexOf(srcTrm, StringComparison.InvariantCultureIgnoreCase);

                                            // The case-insensitive IndexOf finds only the first
                                            // occurrence, so a term the server returns that does
                                            // not literally appear in the segment is dropped.
                                            // Example: the segment "Open the File menu" with the
                                            // term "file" gives position 9 and length 4.
                                            if (position >= 0)
                                            {
                                                int length = srcTrm.Length;
                                                // The provider label is "WorldServer: " followed by
                                                // the database settings' string form.
                                                string provider = "WorldServer: " + conn.Settings;
                                                string prevtrans = "";

                                                // A synchronous task collects results on its
                                                // SyncTranslation object; otherwise each term is
                                                // sent to the host tagged with the task's cookie.
                                                if (task.SyncTranslation != null)
                                                {
                                                    task.SyncTranslation.AddTerminology(position, length, srcTrm, trnTrm, provider, prevtrans);
                                                }
                                                else
                                                {
                                                    _ApplicationTools.SendTerminology(_AddIn, task.Cookie, position, length, srcTrm, trnTrm, provider, prevtrans);
                                                }

                                            }//if
                                        }//if
                                    }//foreach
                                }
                                catch (Exception ex)
                                {
                                    _ApplicationTools.WriteLog(Resources.strTDException2, ATLogType.Error);
                                    _ApplicationTools.WriteLog(string.Format(Resources.strServerInfo, tdSettings.Account), ATLogType.Information);
                                    _ApplicationTools.WriteLog(string.Format(Resources.strTMInfo, tdSettings), ATLogType.Information);
                                    _ApplicationTools.WriteLog(string.Format(Resources.strMessageInfo, ex.Message), ATLogType.Information);
                                    // A failure switches off only this connection. Later
                                    // connections are still queried, and this one stays off until
                                    // the list is rebuilt.
                                    conn.Active = false;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An error outside the per-connection handler empties the list and zeroes the
                    // languages, so the next call rebuilds everything.
                    this.Reset();
                }
            }
            return 0;
        }

        /// <summary>
        /// Looks up terms for the whole segment and reports every target-language equivalent of
        /// each hit; each report covers the entire segment rather than a located term.
        /// </summary>
        public uint SearchTerminology(TerminologyTask task, WorldServerSettings settings)
        {
            lock (_LockObject)
            {
                this.BuildList(task.SrcLang, task.TrnLang, settings);

                try
                {
                    foreach (TDConnection conn in this)
                    {
                        if (conn.Active && conn.Settings.UseForTerminology)
                        {
                            TDSettings tdSettings = conn.Settings;
                            WSTd wstm = conn.TD;

                            if (wstm != null)
                            {
                                try
                                {
                                    WSTdTerm[] hits = wstm.lookup(task.SourceString, conn.SrcLang, conn.TrgLang);

                                    foreach (WSTdTerm term in hits)
                                    {
                                        // One report per pair of source term and corresponding
                                        // target term, so a term with two translations yields two
                                        // entries.
                                        foreach (WSTdTerm value in term.getCorrespondingTermsIn(conn.TrgLang))
                                        {
                                            string srcTrm = term.getText;
                                            string trnTrm = value.getText;

                                            // Position 0 and the full segment length mark the
                                            // whole segment; for example, a 12-character segment
                                            // gives position 0 and length 12.
                                            int position = 0;
                                            int length = task.SourceString.Length;
                                            string provider = "WorldServer: " + conn.Settings;
                                            string prevtrans = "";

                                            if (task.SyncTranslation != null)
                                            {
                                                task.SyncTranslation.AddTerminology(position, length, srcTrm, trnTrm, provider, prevtrans);
                                            }
                                            else
                                            {
                                                _ApplicationTools.SendTerminology(_AddIn, task.Cookie, position, length, srcTrm, trnTrm, provider, prevtrans);
                                            }
                                        }//foreach
                                    }//foreach
                                }
                                catch (Exception ex)
                                {
                                    _ApplicationTools.WriteLog(Resources.strTDException2, ATLogType.Error);
                                    _ApplicationTools.WriteLog(string.Format(Resources.strServerInfo, tdSettings.Account), ATLogType.Information);
                                    _ApplicationTools.WriteLog(string.Format(Resources.strTMInfo, tdSettings), ATLogType.Information);
                                    _ApplicationTools.WriteLog(string.Format(Resources.strMessageInfo, ex.Message), ATLogType.Information);
                                    // As in GetTerminology, only this connection is switched off
                                    // and the loop continues.
                                    conn.Active = false;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.Reset();
                }
            }
            return 0;
        }

        /// <summary>
        /// Proposes a source term and its translation to the first active, update-enabled database
        /// that accepts them, then stops. Rebuilding with lang1 and lang2 can replace the list that
        /// an earlier query built for another pair.
        /// </summary>
        internal void StoreTerminology(string srcstr, string trnstr, int lang1, int lang2, WorldServerSettings settings)
        {
            lock (_LockObject)
            {
                this.BuildList(lang1, lang2, settings);

                try
                {
                    foreach (TDConnection conn in this)
                    {
                        if (conn.Active && conn.Settings.UseForUpdate)
                        {
                            TDSettings tdSettings = conn.Settings;
                            WSTd wstd = conn.TD;

                            if (wstd != null)
                            {

                                try
                                {
                                    WSTdEntry tdEntry = wstd.createTdEntry();

                                    // A null entry ends the whole method, so later databases are
                                    // not tried.
                                    if (tdEntry == null)
                                        return;

                                    // Term 
                                    tdEntry.proposeTerm(srcstr, conn.SrcLang, "");

                                    // Translation
                                    tdEntry.proposeTerm(trnstr, conn.TrgLang, "");

                                    _ApplicationTools.WriteLog(
                                        string.Format(Resources.strTermProvided, srcstr, conn.Settings),
                                        ATLogType.Information);

                                    // Returning here means only one database receives the term,
                                    // even when several are enabled for updates.
                                    return;
                                }
                                catch (Exception ex)
                                {
                                    _ApplicationTools.WriteLog(Resources.strTDException2, ATLogType.Error);
                                    _ApplicationTools.WriteLog(string.Format(Resources.strServerInfo, tdSettings.Account), ATLogType.Information);
                                    _ApplicationTools.WriteLog(string.Format(Resources.strTMInfo, tdSettings), ATLogType.Information);
                                    _ApplicationTools.WriteLog(string.Format(Resources.strMessageInfo, ex.Message), ATLogType.Information);
                                    // After a failure, the next update-enabled connection gets the
                                    // chance to store the term.
                                    conn.Active = false;
                                }
                            }
                        }

                    }
                }
                catch (Exception ex)
                {
                    // Any error outside the per-connection handler clears the list, forcing a
                    // rebuild on the next call.
                    this.Reset();
                }
            }
        }

        /// <summary>
        /// Collects the terms that hold the source string from every active terminology-enabled
        /// database, for the lookup dialog. Null when the worker was cancelled.
        /// </summary>
        internal List<TermLookup> LookupTerminology(TerminologyTask task, WorldServerSettings settings, System.ComponentModel.BackgroundWorker worker)
        {
            var lookups = new List<TermLookup>();
            lock (_LockObject)
            {
                this.BuildList(task.SrcLang, task.TrnLang, settings);

                foreach (TDConnection conn in this)
                {
                    // Cancellation is checked once per connection, before its query. Returning
                    // null discards the partial results, and leaving the lock block releases the
                    // lock.
                    if (worker.CancellationPending)
                        return null;
                    // Same filter as the terminology queries: inactive connections, update-only
                    // ones and those without a database are skipped.
                    if (!conn.Active || !conn.Settings.UseForTerminology || conn.TD == null)
                        continue;

                    try
                    {
                        // Each term is paired with the settings of the database it came from.
                        foreach (WSTdTerm term in conn.TD.lookup(task.SourceString, conn.SrcLang, conn.TrgLang))
                            lookups.Add(new TermLookup(term, conn.Settings));
                    }
                    catch (Exception ex)
                    {
                        _ApplicationTools.WriteLog(Resources.strTDException2, ATLogType.Error);
                        _ApplicationTools.WriteLog(string.Format(Resources.strServerInfo, conn.Settings.Account), ATLogType.Information);
                        _ApplicationTools.WriteLog(string.Format(Resources.strMessageInfo, ex.Message), ATLogType.Information);
                        // A failure switches off just this connection, and the loop goes on with
                        // the next one.
                        conn.Active = false;
                    }
                }
            }
            return lookups;
        }

        /// <summary>
        /// Immutable pair of a found term and the settings of its database; the private setters are
        /// assigned only in the constructor.
        /// </summary>
        public class TermLookup
        {
            public WSTdTerm Term { get; private set; }
            public TDSettings Settings { get; private set; }

            public TermLookup(WSTdTerm term, TDSettings settings)
            {
                this.Term = term;
                this.Settings = settings;
            }
        }
    }
}
