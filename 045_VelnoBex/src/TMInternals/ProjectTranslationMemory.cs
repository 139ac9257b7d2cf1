using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TMFramework;
using TMFramework.Contracts;
using TMFramework.Data;
using TMFramework.Tools;

namespace VelnoBex.TMInternals
{
	public class ProjectTranslationMemory : TMFramework.TranslationMemory
	{
		/// <summary>
		/// Create the TranslationMemory
		/// </summary>
		protected override void CreateComponents()
		{
			PropertyInfos = new TMPropertyInfos();
			Indexer = new DefaultIndexer();
			PassIdMapping = new PassoloIdMapping();
			SourceStorage = new TMSourceStorage();
		}
		
		/// <summary>
		/// Strips leading and trailing runs of . , : ! ? and every ampersand, then lowercases, so
		/// "&amp;Open...:" becomes "open"; an all-punctuation string becomes empty.
		/// </summary>
		private string NormalizeString(string str)
		{
			string tmpResultStr = str;
			// Remove leading periods, commas, full-colons or exclamation and question mark
			while ( tmpResultStr.StartsWith(".") ||
					tmpResultStr.StartsWith(",") ||
					tmpResultStr.StartsWith(":")  ||
					tmpResultStr.StartsWith("!")  ||
					tmpResultStr.StartsWith("?"))
			{

				tmpResultStr = tmpResultStr.Substring(1, tmpResultStr.Length - 1);                
			}
			
			// Remove trailing periods, commas, full-colons or exclamation and question mark
			while ( tmpResultStr.EndsWith(".") ||
					tmpResultStr.EndsWith(",") ||
					tmpResultStr.EndsWith(":")  ||
					tmpResultStr.EndsWith("!")  ||
					tmpResultStr.EndsWith("?"))
			{
				tmpResultStr = tmpResultStr.Substring(0, tmpResultStr.Length - 1); 
			}

			// Remove ampersands
			tmpResultStr = tmpResultStr.Replace("&", "");

			return tmpResultStr.ToLower();
		}

		private int CalculateMatchPercentage(string searchStr, string tmStr, bool autoTranslateFlag) 
		{
			if (autoTranslateFlag == true)
			{
				// Auto-translation compares normalized forms, so "&Save." and "save" score as
				// identical while interactive fuzzy search compares the raw strings.
				string searchStrLw = NormalizeString(searchStr).ToLower();
				string tmStrLw = NormalizeString(tmStr).ToLower();

				return Levenshtein.CalculateMatchRate(searchStrLw, tmStrLw);
			}
			else
			{
				return Levenshtein.CalculateMatchRate(searchStr, tmStr);;
			}

		}

		/// <summary>
		/// Gets the passolo id for a string index
		/// </summary>
		public override string GetQuarovioIDByStringIndex(int index) 
		{
			return PassIdMapping.GetQuarovioIDByStringIndex(index);
		}

		/// <summary>
		/// The Synchronized attribute locks on this instance, so fuzzy searches on the same memory
		/// run one at a time; the concordance and terminology searches are not locked this way.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public override List<ITMCandidate> GetMatchingCandidates(string searchString, int minmatch, int maxCount, int targetLang, bool autoTranslateFlag)
		{
			// Get all matching indixes with Edit distance = 1
			List<ICandidate> foundCandidates = Indexer.GetMatchingIndexes(searchString);
			// No index hits and no hit reaching minmatch both return null rather than an empty
			// list, so callers must handle null.
			if (foundCandidates == null || foundCandidates.Count == 0)
				return null;

			// Calculate the match percentage
			List<ITMCandidate> tmCandidates = new List<ITMCandidate>();
			for (int i = 0; i < foundCandidates.Count; i++)
			{
				ITMCandidate candidate = new TMCandidate();
				candidate.StringIndex = foundCandidates[i].StringIndex;
				candidate.SrcString = SourceStorage.GetSourceString(foundCandidates[i].StringIndex);

				// Calculate the matchpercantage
				candidate.MatchRate = CalculateMatchPercentage(searchString, candidate.SrcString, autoTranslateFlag);

				if ( candidate.MatchRate >= minmatch)
				{
					tmCandidates.Add(candidate);
				}

			}

			if (tmCandidates.Count == 0)
				return null;

			// Sort by match
			tmCandidates.Sort((a, b) => b.MatchRate.CompareTo(a.MatchRate));

            // return only the maxium count items
            if (tmCandidates.Count > maxCount)
				tmCandidates.RemoveRange(maxCount, tmCandidates.Count - maxCount);

			return tmCandidates;
		}

		public override List<ITMCandidate> GetConcordanceCandidates(string searchString, int minmatch, int maxCount, int targetLang)
		{
			// Get all matching indixes with Edit distance = 1
			List<ICandidate> foundCandidates = Indexer.GetConcordanceIndexes(searchString);
			if (foundCandidates == null || foundCandidates.Count == 0)
				return null;

			// Calculate the match percentage
			List<ITMCandidate> tmCandidates = new List<ITMCandidate>();
			for (int i = 0; i < foundCandidates.Count; i++)
			{
				ITMCandidate candidate = new TMCandidate();
				candidate.StringIndex = foundCandidates[i].StringIndex;
				candidate.SrcString = SourceStorage.GetSourceString(foundCandidates[i].StringIndex);

				// Calculate the matchpercantage
				candidate.MatchRate = CalculateMatchPercentage(searchString, candidate.SrcString, false);

				tmCandidates.Add(candidate);

			}

			if (tmCandidates.Count == 0)
				return null;

			// Sort by match
			tmCandidates.Sort((a, b) => b.MatchRate.CompareTo(a.MatchRate));

			// return only the maxium count items
			if (tmCandidates.Count > maxCount)
				tmCandidates.RemoveRange(maxCount, tmCandidates.Count - maxCount);

			return tmCandidates;
		}

		public override List<ITMCandidate> GetTerminologyCandidates(string segment, int targetLang)
		{
			// Get all matching indixes with Edit distance = 1
			List<ICandidate> foundCandidates = Indexer.GetTerminologyIndexes(segment);
			if (foundCandidates == null || foundCandidates.Count == 0)
				return null;

			List<ITMCandidate> tmCandidates = new List<ITMCandidate>();
			for (int i = 0; i < foundCandidates.Count; i++)
			{
				ITMCandidate candidate = new TMCandidate();
				candidate.StringIndex = foundCandidates[i].StringIndex;
				candidate.SrcString = SourceStorage.GetSourceString(foundCandidates[i].StringIndex);

				// must not happen in a properly maintained glossaryTM...
				// Checking for string index added for safety reasons since IsTokenInString must not apply the token 
				// check for an empty/invalid string... (causing issue, otherwise, when modifying terminology concerning missing tokens)
				if (!String.IsNullOrEmpty(candidate.SrcString) && candidate.StringIndex >= 0)
					tmCandidates.Add(candidate);
			}

			return tmCandidates;
		}
	}
}
