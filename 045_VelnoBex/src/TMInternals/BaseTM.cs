using System;
using System.Collections.Generic;

using Pass.AddIn.Core;
using TMFramework;
using VelnoBex.Data;
using VelnoBex.Interfaces;
using VelnoBex.Tools;

namespace VelnoBex.TMInternals
{
	/// <summary>
	/// Base of the glossary and project TMs: the connection, the opened translation memory and the helpers both use.
	/// </summary>
	public abstract class BaseTM : IBaseTM
	{
		protected ITMConnection m_Connection;
		protected TranslationMemory m_TransMem;

		public abstract bool IsProviderExist(ITranslationProviders providers);
		public abstract void AutoTranslate(ITranslationReqData reqData, CPAITranslations trans);
		public abstract void GetSyncTerminology(ITerminologyReqData reqData, CPAITranslations trans);
		public abstract void Translate(ITranslationReqData reqData);
		public abstract void GetConcordances(ITranslationReqData reqData);
		public abstract void GetTerminology(ITerminologyReqData reqData);

		public virtual void StoreTranslation(ITranslationStoreData storeData)
		{
		}

		/// <summary>
		/// True when the TM has the source language and a target of the same primary language.
		/// </summary>
		public virtual bool IsLanguageMatch(int srcLang, int trgLang)
		{
			if (m_Connection.SourceLanguage == null || m_Connection.SourceLanguage.LCID != srcLang)
				return false;
			return GetGlossaryTargetLanguage(trgLang) != 0;
		}

		/// <summary>
		/// Closes the opened index; the connection goes back from Opened to Indexed.
		/// </summary>
		public virtual void CloseTM()
		{
			if (m_TransMem != null)
			{
				m_TransMem.Close();
				m_TransMem = null;
			}
			if (m_Connection != null && m_Connection.State == TMState.Opened)
				m_Connection.State = TMState.Indexed;
		}

		/// <summary>
		/// The index has been built (it may be open, or out of date).
		/// </summary>
		public bool IsIndexedTM()
		{
			return m_Connection != null && (m_Connection.State == TMState.Indexed || m_Connection.State == TMState.Opened
				|| m_Connection.State == TMState.Invalid);
		}

		public bool IsActiveTM()
		{
			return m_Connection != null && m_Connection.Active;
		}

		/// <summary>
		/// The index can be searched: built, up to date and without error.
		/// </summary>
		public bool IsValidTM()
		{
			return m_Connection != null && (m_Connection.State == TMState.Indexed || m_Connection.State == TMState.Opened);
		}

		protected void WriteErrorLog(string source, Exception ex)
		{
			AddinLogger.Singleton().LogMessage(source, ex, PExceptionLogger.eLogLevel.eError);
		}

		/// <summary>
		/// The glossary's target language for the requested one: the same language, else the first target of the
		/// same primary language, else the requested one.
		/// </summary>
		protected int GetGlossaryTargetLanguage(int trgLang)
		{
			List<PLanguage> targets = m_Connection.TargetLanguages;
			if (targets == null)
				return trgLang;
			PLanguage match = targets.Find(l => l.LCID == trgLang);
			if (match == null)
				match = targets.Find(l => l.PrimaryLangId == new PLanguage(trgLang).PrimaryLangId);
			return match == null ? trgLang : match.LCID;
		}

		/// <summary>
		/// A glossary term without hot-key ampersands and surrounding blanks.
		/// </summary>
		public static string CleanTermString(string term)
		{
			if (term == null)
				return String.Empty;
			return term.Replace("&", "").Trim();
		}

		/// <summary>
		/// Every position (from start on) where term occurs in text as a whole word, ignoring case.
		/// </summary>
		public static int[] FindAll(string term, string text, int start)
		{
			List<int> positions = new List<int>();
			if (String.IsNullOrEmpty(term) || String.IsNullOrEmpty(text))
				return positions.ToArray();
			int pos = start;
			while (pos <= text.Length - term.Length && (pos = text.IndexOf(term, pos, StringComparison.CurrentCultureIgnoreCase)) >= 0)
			{
				int end = pos + term.Length;
				if ((pos == 0 || !Char.IsLetterOrDigit(text[pos - 1])) && (end == text.Length || !Char.IsLetterOrDigit(text[end])))
					positions.Add(pos);
				pos++;
			}
			return positions.ToArray();
		}
	}
}
