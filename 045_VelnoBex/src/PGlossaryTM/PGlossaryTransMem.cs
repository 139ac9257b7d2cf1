using System;

using TMFramework.Tools;

namespace PGlossaryTM
{
	/// <summary>
	/// Fuzzy matcher of one search string against glossary entries: the match rate of an entry after the
	/// glossary normalisation (punctuation at the ends, hot keys, case).
	/// </summary>
	public class PGlossaryTransMem
	{
		string m_Search;
		int m_MinMatch;

		static string Normalize(string str)
		{
			return str.Trim().Trim('.', ',', ':', '!', '?').Replace("&", "").ToLower();
		}

		/// <summary>
		/// False for an empty search string.
		/// </summary>
		public bool SetSearchString(string search, int minmatch)
		{
			if (String.IsNullOrEmpty(search))
				return false;
			m_Search = Normalize(search);
			m_MinMatch = minmatch;
			return m_Search.Length > 0;
		}

		/// <summary>
		/// The match rate in percent; 0 when the lengths alone rule out the minimum match.
		/// </summary>
		public int FuzzyMatch(string entry)
		{
			string str = Normalize(entry);
			int longer = Math.Max(str.Length, m_Search.Length);
			if (longer > 0 && 100 * (longer - Math.Abs(str.Length - m_Search.Length)) / longer < m_MinMatch)
				return 0;
			return Levenshtein.CalculateMatchRate(m_Search, str);
		}
	}
}
