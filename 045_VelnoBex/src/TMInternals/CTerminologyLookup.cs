using System;
using System.Collections.Generic;
using System.Text;

using TMFramework.Tools;
using PGlossaryTM;

namespace VelnoBex.TMInternals
{
    internal class CTermMatch
    {
        public int _TermStart;
        public int _TermLength;
        public string _Source;
        public string _Translation;

        /// <summary>
        /// Positions and lengths refer to the normalised segment until GetMatch maps them back to
        /// the original.
        /// </summary>
        public CTermMatch(int termstart, int termlength, string source, string translation)
        {
            _TermStart = termstart;
            _TermLength = termlength;
            _Source = source;
            _Translation = translation;
        }
    }
    
    ///<summary>
    /// A low-level terminology matching algorithm with Levenshtein distance calculated
    /// word-by-word and with returned matches sorted by position.
    /// 
    /// Preconditions:
    /// LE calls CollectMatches repetedly with terms one-by-one.
    /// Terms can be of any length. Longer terms must be passed first.
    /// Term passed into the CollectMatch method must obey all of the following:
    /// * Not be longer than the segment text
    /// * Not include sequences of spaces
    /// * No space preceeding or following the term text
    /// 
    /// Lookup object normalizes segment text so that word separators are only allowed to be spaces (' '),
    /// no accidental spaces are left at the beginning or ending and no two adjacent spaces the reside between
    /// two other characters.
    /// By keeping track of normalization LE is able to get right match positions of the term within the
    /// original segment text
    /// </summary>
    internal class CTerminologyLookup
    {
        CTermMatches _Matches;
        ///<summary> Segment normalized </summary>
        string _Segment;
        ///<summary> Vector of word start positions in normalized segment </summary>
        int[] _WordStarts;
        ///<summary> Vector mapping normalized segment index to original </summary>
        int[] _IndexMap;
        int _NumWords;

        ///<summary> Takes segment and prepares it for lookup </summary>
        public CTerminologyLookup(string segment)
        {
            // The segment is lowercased, and the terms are lowercased in CollectMatches, so
            // matching ignores case.
            segment = segment.ToLower();
            _Matches = new CTermMatches();

            /* Let's normalize whitespace in given segment. Note, that we may still have \t \r \n in
             * the segment despite glossary prescreening. */
            _IndexMap = new int[segment.Length + 2];
            _IndexMap[segment.Length] = segment.Length;
            _IndexMap[segment.Length+1] = segment.Length + 1;
            int i = 0, j = 0;
            // Starts at one, and every kept space adds a word; "a b c" counts 3 words.
            _NumWords = 1; // the minimum # of words in the string
            StringBuilder buf = new StringBuilder();
            while (i < segment.Length)
            {
                char nextc = segment[i];
                switch (nextc)
                {
                    case '\t': case '\n': case '\r':
                        nextc = ' ';
                        break;
                }
                /* If current character is a space and it is redundant, then skip it, ie. either
                 * it is last character is the segment or there's another space next */
                if (nextc == ' ')
                {
                    // Drops leading, trailing and repeated whitespace so each word is separated by
                    // exactly one space. A space followed by '\r' is kept and the '\r' becomes the
                    // next space.
                    if (i == segment.Length - 1 || buf.Length == 0 || segment[i+1] == ' '
                        || segment[i+1] == '\t' || segment[i+1] == '\n') 
                    { i++; continue; }
                }
                buf.Append(nextc);
                // _IndexMap[j] holds the original index of normalised character j.
                _IndexMap[j++] = i;
                if (nextc == ' ')
                {
                    _NumWords++;
                }
                i++;
            }
            /* This additional map entry makes out of bounds position map within the expect value */
            _IndexMap[j++] = i;
            _Segment = buf.ToString();

            /* Now that we have normalized segment, it's time to prepr the terms database by
             * identifying word boundaries */
            _WordStarts = new int[_NumWords + 1];
        
            // _WordStarts[0] is 0 because the array starts zeroed; each later entry is the index
            // just after a space.
            int winx = 1;
            /* Loop through string looking for word separators */
            for (i = 1; i < _Segment.Length; i++)
                if (_Segment[i] == ' ')
                    _WordStarts[winx++] = i + 1;

            /* This additional entry at the end of array makes arithmetic calculations easier,
             * ie. we don't have to special case an expression for calculating right boundary of the correpsonding
             * word reference in the array */
            _WordStarts[winx] = _Segment.Length + 1;
        }

        /// <summary>
        /// pos is the last character of a word span; trailing punctuation is trimmed before rating.
        /// </summary>
        private bool EndsWithPunctuation(int pos)
        {
            char c = _Segment[pos];
            return (c == '.' || c == ',' || c == ';' || c == ':' || c == '!' || c == '?');
        }

        ///<summary>
        /// This function takes terms from the database, normalizes each one of them as well as the segment and
        /// tries to match them against the segment searching for consequitive fragment that gives the highest match
        /// rate above the threshold
        /// When a match is found it is stored in the array as long as there is no other containing match in the same
        /// segment location that has higher match rate
        ///</summary>
        public void CollectMatches(string cleantermstring, string translation, int minimumMatch)
        {
            int wlen; // terminology string length in words
            int i, j;
            int curr, prev;

            // Terms shorter than 3 characters after normalisation are never matched.
            string term = GlossaryTranslationMemory.NormalizeString(cleantermstring).ToLower();
            if (term.Length < 3)
            {
                return;
            }
            int termlen = term.Length;
            
            wlen = 1;
            for (j = 0; j < term.Length; j++)
            {
                if (term[j] == ' ')
                    wlen++;
            }

            if (_NumWords < wlen)
            {
                return;
            }

            // Slides a window of wlen words across the segment.
            for (i = 0; i < _NumWords - wlen + 1; i++)
            {
                int stepback = 0; // height adjustment relative to a match at position (i, wlen)
                // curr is the character length of the window, including the spaces inside it.
                curr = _WordStarts[i + wlen] - _WordStarts[i] - 1;
                if (termlen < curr)
                {
                    // When the window is over 25% longer than the term, a one-word-shorter window
                    // is tried; a term of length 8 allows a window of up to 10.
                    if ((curr - termlen)*100/termlen > 25)
                    {
                        if (wlen <= 1)
                        {
                            continue; // next word
                        }
                        prev = _WordStarts[i + wlen - 1] - _WordStarts[i] - 1;
                        if ((prev - termlen)*100/termlen <= 25)
                        {
                            stepback = -1;
                        }
                        else
                        {
                            continue; // next word
                        }
                    }
                }
                else if (termlen > curr && (termlen - curr) * 100 / termlen > 25)
                {
                    if (i >= _NumWords - wlen)
                    {
                        /* There is no point in attempting a match at the boundary anymore plus it will
                         * result in buffer overflow */
                        continue;
                    }
                    prev = _WordStarts[i + wlen + 1] - _WordStarts[i] - 1;
                    if ((termlen - prev) * 100 / termlen <= 25)
                    {
                        stepback = 1;
                    }
                    else
                    {
                        continue;
                    }
                }
                int len = 0;
                // _WordStarts[k]-2 is the last character of the word before word k.
                if (EndsWithPunctuation(_WordStarts[i+wlen+stepback] - 2))
                    len = -1;
                int rate = Levenshtein.CalculateMatchRate(
                    _Segment.Substring(_WordStarts[i], 
                        _WordStarts[i + wlen + stepback] - _WordStarts[i] - 1 + len),
                    term);
                // Only rates strictly above minimumMatch are kept.
                if (rate > minimumMatch)
                {
                    _Matches.Add(_WordStarts[i],
                        _WordStarts[i + wlen + stepback] - _WordStarts[i] - 1 + len,
                        GlossaryTranslationMemory.NormalizeString(cleantermstring),
                        GlossaryTranslationMemory.NormalizeString(translation));
                }
            }
            {
                // After the loop, extra equals the value i ended with, so this block checks one
                // more window at that position.
                int extra = _NumWords - wlen + 1;
                curr = _WordStarts[extra + wlen - 1] - _WordStarts[extra] - 1;
                if(wlen > 1 && (curr - termlen)*100/termlen <= 25)
                {   
                    int len = 0;
                    if (EndsWithPunctuation(_WordStarts[extra + wlen - 1] - 2))
                        len = -1;
                    int rate = Levenshtein.CalculateMatchRate(
                        _Segment.Substring(_WordStarts[extra], 
                            _WordStarts[extra + wlen - 1] - _WordStarts[extra] - 1 + len),
                        term);
                    if (rate > minimumMatch)
                    {
                        _Matches.Add(_WordStarts[i],
                            _WordStarts[i + wlen - 1] - _WordStarts[i] - 1 + len,
                            GlossaryTranslationMemory.NormalizeString(cleantermstring),
                            GlossaryTranslationMemory.NormalizeString(translation));
                    }
                }
            }
        }

        public int GetMatchCount()
        {
            return _Matches._Matches.Count;
        }

        /// <summary>
        /// Converts the stored normalised span to original-segment offsets in place, so repeated
        /// calls on the same index give different results.
        /// </summary>
        public CTermMatch GetMatch(int inx)
        {
            CTermMatch match = _Matches._Matches[inx];
            match._TermLength = _IndexMap[match._TermStart + match._TermLength - 1] + 1 - _IndexMap[match._TermStart];
            match._TermStart = _IndexMap[match._TermStart];
            return match;
        }

        private class CTermMatches
        {
            public List<CTermMatch> _Matches;

            public CTermMatches()
            {
                _Matches = new List<CTermMatch>();
            }

            /// <summary>
            /// A shorter match that overlaps an existing one is rejected. A longer one replaces the
            /// first match it overlaps, and equal lengths are both kept.
            /// </summary>
            public void Add(int termstart, int termlen, string source, string translation)
            {
                bool doadd = true;
                bool doupdate = true;
                bool dorem = false;
                bool overlaps = false;

                for (int i = 0; i < _Matches.Count; i++)
                {
                    CTermMatch match = _Matches[i];
                    bool thisoverlaps = false;
                    // Overlap if the new span starts at or before the existing start and reaches
                    // past it, or starts strictly inside the existing span.
                    if (termstart <= match._TermStart && termstart + termlen > match._TermStart)
                        thisoverlaps = true;
                    if (termstart < match._TermStart + match._TermLength && termstart > match._TermStart)
                        thisoverlaps = true;

                    if (thisoverlaps)
                    {
                        overlaps = true;
                        if (termlen >= match._TermLength)
                            doadd = true;
                        else
                            dorem = true;
                    }
                }

                // dorem wins over doadd, so overlapping any longer existing match rejects the new
                // one.
                if (overlaps)
                {
                    if (!doadd || dorem)
                        return;
                }

                for (int i = 0; i < _Matches.Count; i++)
                {
                    CTermMatch match = _Matches[i];
                    bool thisoverlaps = false;
                    if (termstart <= match._TermStart && termstart + termlen > match._TermStart)
                        thisoverlaps = true;
                    if (termstart < match._TermStart + match._TermLength && termstart > match._TermStart)
                        thisoverlaps = true;

                    if (thisoverlaps)
                    {
                        /* If this termstart-termlen has greater weight, then erase the matches queue */
                        if (termlen > match._TermLength)
                        {
                            // doadd is cleared after the first replacement, so later overlapping
                            // shorter matches are removed instead of being overwritten too.
                            if (doadd)
                            {
                                /* Oops, testing one criteria cost a situation in which matches queue
                                 * was erased before it was needed to be. */
                                _Matches[i]._TermStart = termstart;
                                _Matches[i]._TermLength = termlen;
                                _Matches[i]._Source = source;
                                _Matches[i]._Translation = translation;
                                doupdate = false;
                            }
                            else
                            {
                                _Matches.RemoveRange(i, 1);
                                i--;
                            }
                            doadd = false;
                        }
                        else if (termlen == match._TermLength)
                        {
                            /* If both multi-word terms start at the same position and goodness
                             * score is the same, then insert both terms because it is ambiguous
                             * which of the terms is right. */
                            doupdate = true;
                        }
                    }
                }
                /* Add match into the queue if this match has unique range in the text - no other match
                 * should be adjacent to the location */
                if (doupdate)
                {
                    _Matches.Add(new CTermMatch(termstart, termlen, 
                        source,
                        translation));
                }
            }
        }
    }
}
