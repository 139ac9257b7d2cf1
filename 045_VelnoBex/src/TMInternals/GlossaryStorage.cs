/*
 * Joins the in-memory hash list, the hash file and the SQLite store into one glossary, where the
 * position of a hash in m_SrcHash is the record ID of its strings. StoreTranslation appends to all
 * three in step. GetAutoTransCandidates finds exact matches by comparing hashes of normalized
 * text, and GetMatchingCandidates scores every stored source with a fuzzy matcher.
 * OpenGlossaryStorage must run before any store, because it loads the list and sets the hash file
 * path that appends use.
 */
using System;
using System.Collections.Generic;

using VelnoBex.Tools;
using TMFramework.Contracts;
using PGlossaryTM;
using TMFramework.Data;
using System.Runtime.InteropServices;

namespace VelnoBex.TMInternals
{
    public class GlossaryStorage
    {
        /// <summary>
        /// Index i here equals record ID i in both language tables, and the list is kept in step
        /// with GlossaryHash.bin.
        /// </summary>
        List<int> m_SrcHash;
        GlossaryHashStorage m_HashStorage;
        DBGlossaryStorage m_DataStorage;
        PGlossaryTransMem m_GlossaryTM;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int MulDiv(int nNumber, int nNumerator, int nDenominator);       

        public GlossaryStorage()
        {
            m_SrcHash = new List<int>();
            m_HashStorage = new GlossaryHashStorage();
            m_DataStorage = new DBGlossaryStorage();
            m_GlossaryTM = new PGlossaryTransMem();
        }

        /// <summary>
        /// Hashes load only when the list is empty and the file exists; a missing hash file still
        /// succeeds, but a missing database file fails.
        /// </summary>
        public bool OpenGlossaryStorage(string tmPath)
        {
            if (string.IsNullOrEmpty(tmPath))
            {
                return false;
            }
            if (m_HashStorage.LoadSourceHash(tmPath, m_SrcHash) == false)
            {
                return false;
            }
            if (m_DataStorage.OpenGlossaryStorage(tmPath) == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Prepares only the database and loads no hashes, so OpenGlossaryStorage is still needed
        /// afterwards.
        /// </summary>
        public bool InitGlossaryStorage(string tmPath, PLanguage srcLang, List<PLanguage> trgLangs)
        {
            if (string.IsNullOrEmpty(tmPath))
            {
                return false;
            }
            if (m_DataStorage.InitGlossaryStorage(tmPath, srcLang, trgLangs) == false)
            {
                return false;
            }
            return true;
        }

        public void CloseGlossaryStorage()
        {
            // Clearing the list lets a later OpenGlossaryStorage reload it, since loading is
            // skipped while the list holds any values.
            m_SrcHash.Clear();
            m_HashStorage.CloseSourceHash();
            m_DataStorage.CloseGlossaryStorage();
        }

        int CalcMaxLengthDiff(int minmatch)
        {
            return 1000 - MulDiv(minmatch - 30, 800, 70);
        }

        public List<ITMCandidate> GetMatchingCandidates(string searchString, int minmatch, int maxCount, 
                                                        int srcLang, int trgLang)
        {
            List<ITMCandidate> candidates = new List<ITMCandidate>();

            if (m_GlossaryTM.SetSearchString(searchString, minmatch) == false)
            {
                return candidates;                
            }
            // Each index is read from the database in turn; records missing for this source
            // language come back null or empty and are skipped.
            for (int i = 0; i < m_SrcHash.Count; i++)
            {
                string srcString = m_DataStorage.GetSourceString(i, srcLang);
                if (string.IsNullOrEmpty(srcString))
                {
                    continue;
                }
                int resVal = m_GlossaryTM.FuzzyMatch(srcString);
                if (resVal >= minmatch)
                {
                    ITMCandidate candidate = new TMCandidate();
                    candidate.SrcString = srcString;
                    candidate.TrgString = m_DataStorage.GetTranslationString(i, trgLang);
                    candidate.MatchRate = resVal;
                    candidates.Add(candidate);
                }                
            }            
            return candidates;
        }

        /// <summary>
        /// Strips . , : ! ? from both ends and removes every &amp; and _ not followed by a space;
        /// the placeholder pair keeps '&amp; ' and '_ ' intact. For example, '_Save as...' becomes
        /// 'Save as', while 'A &amp; B' stays unchanged.
        /// </summary>
        public static string NormalizeString(string str)
        {
            string normalized = str;
            // remove punctuation marks from the beginning and from the end of the string
            while (normalized.StartsWith(".") ||
                   normalized.StartsWith(",") ||
                   normalized.StartsWith(":") ||
                   normalized.StartsWith("!") ||
                   normalized.StartsWith("?"))
            {
                normalized = normalized.Substring(1, normalized.Length - 1);
            }
            while (normalized.EndsWith(".") ||
                   normalized.EndsWith(",") ||
                   normalized.EndsWith(":") ||
                   normalized.EndsWith("!") ||
                   normalized.EndsWith("?"))
            {
                normalized = normalized.Substring(0, normalized.Length - 1);
            }
            normalized = normalized.Replace("& ", "\x0003\x0003");
            normalized = normalized.Replace("&", "");
            normalized = normalized.Replace("\x0003\x0003", "& ");
            normalized = normalized.Replace("_ ", "\x0003\x0003");
            normalized = normalized.Replace("_", "");
            normalized = normalized.Replace("\x0003\x0003", "_ ");
            return normalized;
        }

        public List<ITMCandidate> GetAutoTransCandidates(string searchString, int maxCount, int srcLang, int trgLang)
        {            
            List<ITMCandidate> exactCandidates = new List<ITMCandidate>();                        
            string normalized = NormalizeString(searchString);
            int searchHash = normalized.GetHashCode();
            int startIndex = 0;
            while (true)
            {
                // FindIndex scans from startIndex for the next equal hash, and the startIndex++
                // below moves past each hit so that every equal hash is visited.
                startIndex = m_SrcHash.FindIndex(startIndex, delegate(int obj) { return (obj == searchHash); });
                if (startIndex < 0)
                {
                    break;
                }
                ITMCandidate candidate = new TMCandidate();
                candidate.SrcString = m_DataStorage.GetSourceString(startIndex, srcLang);
                candidate.TrgString = m_DataStorage.GetTranslationString(startIndex, trgLang);
                // A rate of 100 is given on equal hashes of normalized text; entries with no
                // translation in the target table are dropped.
                candidate.MatchRate = 100;
                if (string.IsNullOrEmpty(candidate.TrgString) == false)
                {
                    exactCandidates.Add(candidate);
                }                
                startIndex++;
            }            
            return exactCandidates;
        }

        public void StoreTranslation(string srcStr, string trgStr, int srcLang, int trgLang)
        {
            // The current list count becomes the new record ID, so the database write must come
            // before the hash is appended; if that write throws, the list and the file stay
            // unchanged.
            m_DataStorage.StoreTranslation(m_SrcHash.Count, srcStr, trgStr, srcLang, trgLang);
            int srcHash = NormalizeString(srcStr).GetHashCode();
            m_SrcHash.Add(srcHash);
            m_HashStorage.AddSourceHash(srcHash);
        }
    }
}
