/*
 * Serves glossary lookups (matches, concordances, terminology, missing-term and blocked-word
 * checks) from a file-based translation memory, plus a secondary glossary store that receives
 * entries saved at run time. GlossaryTM opens GlossaryTranslationMemory lazily through OpenTM
 * before each query. That memory takes index hits, keeps those that are translated and not
 * duplicates, scores them by Levenshtein rate and returns them sorted. TMSourceStorage holds the
 * compressed source strings, which the memory reads by index. State is shared through the
 * connection: raising SetTMState writes the new state into m_Connection.State, which OpenTM reads,
 * so an Error blocks later queries. The secondary store is queried only while _connectionState is
 * Invalid, and StoreTranslation sets it to Invalid.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using Pass.AddIn.Core;
using VelnoBex.Data;
using VelnoBex.Interfaces;
using VelnoBex.TMEvents;
using PGlossaryTM;
using TMFramework;
using TMFramework.Contracts;

namespace VelnoBex.TMInternals
{
	/// <summary>
	/// Works on the inherited m_Connection and m_TransMem; m_TransMem is only set by a successful
	/// OpenTM.
	/// </summary>
	public class GlossaryTM : BaseTM
	{
		#region Delegates and Events

		/// <summary>
		/// Each raise copies the state into the connection through SetConnectionState. Callers here
		/// invoke it without a null check and rely on the constructor's subscription.
		/// </summary>
		public event SetTMStateHandler SetTMState;

		#endregion

		#region Private Fields

		/// <summary>
		/// Static, so a single lock is shared by every GlossaryTM instance. It serialises opening
		/// memories and initialising or opening glossary storage across all glossaries.
		/// </summary>
		private static readonly object m_Lock = new object();

		/// <summary>
		/// Taken from the connection at construction; only StoreTranslation changes it, setting
		/// Invalid, which enables the storage phase of Translate and AutoTranslate.
		/// </summary>
		private TMState _connectionState = TMState.NoIndex;
		/// <summary>
		/// Closed until storage opens. After an exception it is Error, and OpenGlossaryStorage and
		/// InitGlossaryStorage return false until CloseTM resets it.
		/// </summary>
		private TMState _storageState = TMState.Closed;
		private ITranslationsCallback _transCallback;
		private GlossaryStorage _glossaryStorage;
		/// <summary>
		/// Built once after the first successful open and attached to every result as its origin
		/// label; stays null for any GlossaryContext the switch does not list.
		/// </summary>
		private string _tmOriginText;

		#endregion

		#region Constructors

		public GlossaryTM(
			ITMConnection connection,
			ITranslationsCallback callback)
		{
			m_Connection = connection;
			_transCallback = callback;
			_glossaryStorage = new GlossaryStorage();
			_connectionState = m_Connection.State;
			SetTMState += SetConnectionState;
		}

		#endregion

		#region Private Auxiliary Functions

		/// <summary>
		/// Args that are not TMStateEventArgs, or a null connection, leave the connection state
		/// unchanged.
		/// </summary>
		private void SetConnectionState(object sender, EventArgs args)
		{
			if (m_Connection != null)
			{
				if (args is TMStateEventArgs arg)
				{
					m_Connection.State = arg.State;
				}
			}
		}

		#endregion

		#region Abstract Functions impl.

		/// <summary>
		/// Only CommonGlossary and ProjectGlossary providers count. FilePath is compared with
		/// string ==, which is ordinal and case-sensitive, so paths differing only in case do not
		/// match.
		/// </summary>
		public override bool IsProviderExist(ITranslationProviders providers)
		{
			for (int i = 0; i < providers.GetCount(); i++)
			{
				ITranslationProvider currProvider = providers.GetTranslationProvider(i);
				if ((currProvider.Type == ProviderType.CommonGlossary) || (currProvider.Type == ProviderType.ProjectGlossary))
				{
					if (currProvider.FilePath == m_Connection.FilePath)
					{
						return true;
					}
				}
			}
			return false;
		}

		#endregion

		#region Private Functions

		/// <summary>
		/// Example: Name "dir/terms.gls" gives "Glossary: terms.gls (dir)" for common or bilingual
		/// glossaries and "Glossary: terms.gls" for a project glossary.
		/// </summary>
		private void CreateTMOriginText()
		{
			if (_tmOriginText == null)
			{
				string tmName = Path.GetFileName(m_Connection.Name);
				string tmOrigin = Path.GetDirectoryName(m_Connection.Name);

				switch (m_Connection.GlossaryContext)
				{
					case GlossaryContext.CommonGlossary:
					case GlossaryContext.BilingualGlossary:
						{
							_tmOriginText = "Glossary: " + tmName + " (" + tmOrigin + ")";
							break;
						}
					case GlossaryContext.ProjectGlossary:
						{
							_tmOriginText = "Glossary: " + tmName;
							break;
						}
				}
			}
		}

		private void LogErrorMessage(string fileSource, string searchString, Exception ex)
		{
			// Log the error to the Log and TMbase error log
			string errMsg = fileSource + " => Text : " + searchString + " => File : " +
							Path.GetFileName(m_Connection.Name);
			_transCallback.WriteLog(errMsg, ATLogType.Error);
			WriteErrorLog(errMsg, ex);
		}

		#endregion

		#region Base Functions impl.

		/// <summary>
		/// Resetting to Closed also clears an earlier Error, so the next store or lookup tries the
		/// storage again.
		/// </summary>
		public override void CloseTM()
		{
			_glossaryStorage.CloseGlossaryStorage();
			_storageState = TMState.Closed;
			base.CloseTM();
		}

		/// <summary>
		/// Opened returns true without reopening and Error returns false. Otherwise the memory is
		/// opened under the shared lock. A failure logs a warning, raises Error so later calls
		/// short-circuit, and clears m_TransMem.
		/// </summary>
		private bool OpenTM()
		{
			bool success = true;
			if (m_Connection.State == TMState.Opened)
			{
				return success;
			}

			if (m_Connection.State == TMState.Error)
			{
				return false;
			}

			lock (m_Lock)
			{
				try
				{
					m_TransMem = TranslationMemory.OpenTM<GlossaryTranslationMemory>(m_Connection.TMPath);
					SetTMState(this, new TMStateEventArgs(TMState.Opened));
					// Runs only after a successful open, because it reads the connection name and
					// context.
					CreateTMOriginText();
				}
				catch (Exception ex)
				{
					_transCallback.WriteLog(ex.Message, ATLogType.Warning);
					SetTMState(this, new TMStateEventArgs(TMState.Error));
					m_TransMem = null;
					success = false;
				}
			}
			return success;
		}

		/// <summary>
		/// When the open call returns false, the state is left unchanged so the next call retries;
		/// only an exception marks storage as Error.
		/// </summary>
		private bool OpenGlossaryStorage()
		{
			bool success = true;
			if (_storageState == TMState.Opened)
			{
				return success;
			}

			if (_storageState == TMState.Error)
			{
				return false;
			}

			lock (m_Lock)
			{
				try
				{
					if (_glossaryStorage.OpenGlossaryStorage(m_Connection.TMPath))
					{
						_storageState = TMState.Opened;
						return success;
					}
					success = false;
				}
				catch (Exception)
				{
					success = false;
					_storageState = TMState.Error;
				}
			}

			return success;
		}

		/// <summary>
		/// Two phases: memory candidates first, then, only when _connectionState is Invalid,
		/// candidates from the glossary storage. Both go into the shared trans collection.
		/// </summary>
		public override void AutoTranslate(ITranslationReqData reqData, CPAITranslations trans)
		{
			if (!OpenTM())
			{
				return;
			}

			// Converted once and used for both phases.
			int targetLang = GetGlossaryTargetLanguage(reqData.TrgLang);
			try
			{
				// The flag set to true makes scoring ignore case, edge punctuation and single & or
				// _ markers (see NormalizeString).
				List<ITMCandidate> candidatesList =
					m_TransMem.GetMatchingCandidates(reqData.SrcStr, reqData.MinMatch, reqData.MaxCount, targetLang, true);
				if (candidatesList != null)
				{
					foreach (ITMCandidate candidate in candidatesList)
					{
						if (!String.IsNullOrEmpty(candidate.TrgString))
						{
							// A non-zero result or a false Continue() returns from the whole
							// method, so the storage phase is skipped as well.
							if (trans.AddTranslation(candidate.TrgString, candidate.SrcString,
									candidate.MatchRate, _tmOriginText) != 0)
							{
								return;
							}
							if (!trans.Continue())
							{
								return;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Marks the connection Error, so later OpenTM calls fail, but this call still
				// continues into the storage phase.
				SetTMState(this, new TMStateEventArgs(TMState.Error));
				LogErrorMessage("GlossaryTM.AutoTranslate", reqData.SrcStr, ex);
			}

			if (_connectionState != TMState.Invalid)
			{
				return;
			}
			try
			{
				if (OpenGlossaryStorage())
				{
					List<ITMCandidate> candidatesList =
						_glossaryStorage.GetAutoTransCandidates(reqData.SrcStr, reqData.MaxCount, m_Connection.SourceLanguage.LCID, targetLang);
					// An empty storage result ends the call. In this loop a break is enough,
					// because nothing follows it.
					if (candidatesList.Count == 0)
					{
						return;
					}
					foreach (ITMCandidate candidate in candidatesList)
					{
						if (trans.AddTranslation(candidate.TrgString, candidate.SrcString, candidate.MatchRate, _tmOriginText) != 0)
						{
							break;
						}
						if (!trans.Continue())
						{
							break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				_storageState = TMState.Error;
				LogErrorMessage("GlossaryTM.AutoTranslate", reqData.SrcStr, ex);
			}
		}

		/// <summary>
		/// Reports every occurrence. If the term "key" appears twice in the source, FindAll yields
		/// two positions and AddTerminology runs twice with length 3.
		/// </summary>
		public override void GetSyncTerminology(ITerminologyReqData reqData, CPAITranslations trans)
		{
			if (!OpenTM())
			{
				return;
			}

			try
			{
				int targetLang = GetGlossaryTargetLanguage(reqData.TrgLang);
				List<ITMCandidate> candidatesList = m_TransMem.GetTerminologyCandidates(reqData.SrcStr, targetLang);
				if (candidatesList == null)
				{
					return;
				}
				foreach (ITMCandidate candidate in candidatesList)
				{
					// Only the source side is cleaned before matching; the target is passed to
					// AddTerminology as stored.
					var cleanStr = CleanTermString(candidate.SrcString);
					int[] pos = FindAll(cleanStr, reqData.SrcStr, 0);
					for (int i = 0; i < pos.GetLength(0); i++)
					{
						trans.AddTerminology(pos[i], cleanStr.Length, cleanStr, candidate.TrgString, _tmOriginText, "");
					}
				}
			}
			catch (Exception ex)
			{ 
				// Log the error but dont throw
				WriteErrorLog("GlossaryTM.GetTerminology", ex);
			}
		}

		/// <summary>
		/// Like AutoTranslate, but it scores raw strings (flag false) and sends every candidate
		/// through the callback with the request cookie. There is no stop signal.
		/// </summary>
		public override void Translate(ITranslationReqData reqData)
		{
			if (!OpenTM())
			{
				return;
			}

			int targetLang = GetGlossaryTargetLanguage(reqData.TrgLang);
			try
			{
				List<ITMCandidate> candidatesList =
					m_TransMem.GetMatchingCandidates(reqData.SrcStr, reqData.MinMatch, reqData.MaxCount, targetLang, false);
				if (candidatesList != null)
				{
					foreach (ITMCandidate candidate in candidatesList)
					{
						if (!String.IsNullOrEmpty(candidate.TrgString))
						{
							_transCallback.SendTranslation(reqData.Cookie, candidate.TrgString,
									candidate.SrcString, candidate.MatchRate, _tmOriginText);
						}
					}
				}
			}
			catch (Exception ex)
			{
				SetTMState(this, new TMStateEventArgs(TMState.Error));
				LogErrorMessage("GlossaryTM.Translate", reqData.SrcStr, ex);
			}

			if (_connectionState != TMState.Invalid)
			{
				return;
			}
			try
			{
				if (OpenGlossaryStorage())
				{
					List<ITMCandidate> candidatesList =
						_glossaryStorage.GetMatchingCandidates(reqData.SrcStr, reqData.MinMatch, 
							reqData.MaxCount, m_Connection.SourceLanguage.LCID, targetLang);
					// Unlike the memory phase, this loop forwards storage candidates without
					// filtering empty targets.
					if (candidatesList.Count == 0)
					{
						return;
					}
					foreach (ITMCandidate candidate in candidatesList)
					{
						_transCallback.SendTranslation(reqData.Cookie, candidate.TrgString,
								candidate.SrcString, candidate.MatchRate, _tmOriginText);
					}
				}
			}
			catch (Exception ex)
			{
				_storageState = TMState.Error;
				LogErrorMessage("GlossaryTM.Translate", reqData.SrcStr, ex);
			}
		}

		/// <summary>
		/// Has no storage fallback. Rates are computed on raw strings, and MinMatch is passed on to
		/// GetConcordanceCandidates.
		/// </summary>
		public override void GetConcordances(ITranslationReqData reqData)
		{
			if (!OpenTM())
			{
				return;
			}

			try
			{
				int targetLang = GetGlossaryTargetLanguage(reqData.TrgLang);
				List<ITMCandidate> candidatesList =
					m_TransMem.GetConcordanceCandidates(reqData.SrcStr, reqData.MinMatch, reqData.MaxCount, targetLang);
				if (candidatesList == null)
				{
					return;
				}
				foreach (ITMCandidate candidate in candidatesList)
				{
					if (!String.IsNullOrEmpty(candidate.TrgString))
					{
						_transCallback.SendTranslation(reqData.Cookie, candidate.TrgString,
								candidate.SrcString, candidate.MatchRate, _tmOriginText);
					}
				}
			}
			catch (Exception ex)
			{
				SetTMState(this, new TMStateEventArgs(TMState.Error));
				LogErrorMessage("GlossaryTM.GetConcordances", reqData.SrcStr, ex);
			}
		}

		/// <summary>
		/// Unlike GetSyncTerminology, both sides are cleaned and matched through CTerminologyLookup
		/// against MinMatch. Results go out with the cookie cast to int.
		/// </summary>
		public override void GetTerminology(ITerminologyReqData reqData)
		{
			if (!OpenTM())
			{
				return;
			}
			try
			{
				int targetLang = GetGlossaryTargetLanguage(reqData.TrgLang);
				List<ITMCandidate> candidatesList = m_TransMem.GetTerminologyCandidates(reqData.SrcStr, targetLang);
				if (candidatesList == null)
				{
					return;
				}
				CTerminologyLookup terminologyLookup =
					new CTerminologyLookup(reqData.SrcStr);
				foreach (ITMCandidate candidate in candidatesList)
				{
					terminologyLookup.CollectMatches(CleanTermString(candidate.SrcString), 
						CleanTermString(candidate.TrgString), reqData.MinMatch);
				}
				for (int i = 0; i < terminologyLookup.GetMatchCount(); i++)
				{
					CTermMatch match = terminologyLookup.GetMatch(i);
					_transCallback.SendTerminology((int)reqData.Cookie, match._TermStart, match._TermLength,
						match._Source, match._Translation, _tmOriginText);
				}
			}
			catch (Exception ex)
			{
				// Log the error but dont throw
				WriteErrorLog("GlossaryTM.GetTerminology", ex);
			}
		}

		/// <summary>
		/// Prepares storage with the connection path and languages under the shared lock. An
		/// exception marks storage Error, which makes this method and OpenGlossaryStorage return
		/// false until CloseTM.
		/// </summary>
		private bool InitGlossaryStorage()
		{
			bool success = true;
			if (_storageState == TMState.Opened)
			{
				return success;
			}

			if (_storageState == TMState.Error)
			{
				return false;
			}

			lock (m_Lock)
			{
				try
				{
					if (_glossaryStorage.InitGlossaryStorage(m_Connection.TMPath, m_Connection.SourceLanguage, m_Connection.TargetLanguages))
					{
						return success;
					}
				}
				catch (Exception)
				{
					success = false;
					_storageState = TMState.Error;
				}
			}
			return success;
		}

		/// <summary>
		/// Storage must be initialised before it is opened.
		/// </summary>
		public override void StoreTranslation(ITranslationStoreData storeData)
		{
			if (!InitGlossaryStorage())
			{
				return;
			}
			if (!OpenGlossaryStorage())
			{
				return;
			}

			try
			{
				int targetLang = GetGlossaryTargetLanguage(storeData.TrgLang);
				// Set before the store call, so later Translate and AutoTranslate calls also query
				// storage even if the store then throws.
				_connectionState = TMState.Invalid;
				_glossaryStorage.StoreTranslation(storeData.SrcStr, storeData.TrgStr, m_Connection.SourceLanguage.LCID, targetLang);
			}
			catch (Exception ex)
			{
				// A store failure marks the connection Error, which also blocks later OpenTM
				// lookups.
				SetTMState(this, new TMStateEventArgs(TMState.Error));
				LogErrorMessage("GlossaryTM.StoreTranslation", storeData.SrcStr, ex);
			}
		}

		/// <summary>
		/// Runs only when the request asks for a term check and GlossaryType has the Terminology
		/// bit. A message is added when the source contains the cleaned source term but the target
		/// lacks the cleaned target term. Example: source "open file", term "file"→"Datei", target
		/// "öffne" gives "Missing term Datei in translation".
		/// </summary>
		public void CheckTerminology(ITerminologyCheckData checkData)
		{
			if (!checkData.TermCheck || (m_Connection.GlossaryType & TMGlossaryType.Terminology) == 0)
			{
				return;
			}
			if (!OpenTM())
			{
				return;
			}
			try
			{
				int targetLang = GetGlossaryTargetLanguage(checkData.TrgLang);
				List<ITMCandidate> candidatesList = m_TransMem.GetTerminologyCandidates(checkData.SrcStr, targetLang);
				if (candidatesList == null)
				{
					return;
				}
				foreach (ITMCandidate candidate in candidatesList)
				{
					int[] pos = FindAll(CleanTermString(candidate.SrcString), checkData.SrcStr, 0);
					if ((pos.GetLength(0) > 0) && (FindAll(CleanTermString(candidate.TrgString), checkData.TrgStr, 0).GetLength(0) == 0))
					{
						checkData.ErrMsgList.Add(String.Format("Missing term {0} in translation", candidate.TrgString));
					}
				}
			}
			catch (Exception ex)
			{
				SetTMState(this, new TMStateEventArgs(TMState.Error));
				LogErrorMessage("GlossaryTM.CheckTerminology", checkData.SrcStr, ex);
			}
		}

		/// <summary>
		/// CheckTarget selects which side is searched. Terms are matched as stored, without
		/// CleanTermString. Both messages name the candidate's target string.
		/// </summary>
		public void CheckBlockWord(ITerminologyCheckData checkData)
		{
			if (!checkData.BlockCheck || (m_Connection.GlossaryType & TMGlossaryType.BlockedWords) == 0)
			{
				return;
			}
			if (!OpenTM())
			{
				return;
			}
			try
			{
				int targetLang = GetGlossaryTargetLanguage(checkData.TrgLang);
				List<ITMCandidate> candidatesList = m_TransMem.GetTerminologyCandidates(checkData.SrcStr, targetLang);
				if (candidatesList == null)
				{
					return;
				}
				foreach (ITMCandidate candidate in candidatesList)
				{
					if (!checkData.CheckTarget)
					{
						if (FindAll(candidate.SrcString, checkData.SrcStr, 0).GetLength(0) > 0)
						{
							checkData.ErrMsgList.Add(String.Format("Blocked word {0} in Source String", candidate.TrgString));
						}
					}
					else if (FindAll(candidate.TrgString, checkData.TrgStr, 0).GetLength(0) > 0)
					{
						checkData.ErrMsgList.Add(String.Format("Blocked word {0} in target String", candidate.TrgString));
					}
				} 
			}
			catch (Exception ex)
			{
				SetTMState(this, new TMStateEventArgs(TMState.Error));
				LogErrorMessage("GlossaryTM.CheckBlockWord", checkData.SrcStr, ex);
			}
		}

		#endregion
	}

	#region Source Storage

	/// <summary>
	/// Keeps the memory's source strings as one compressed blob, with a list of compressed sets
	/// giving each string's position and count. Entries are delimited by the separator.
	/// </summary>
	public class TMSourceStorage : ISourceStorage, ILoadComponent, IDisposable
    {
        /// <summary>
        /// Created or read inside the TM directory passed to Create or Load.
        /// </summary>
        private const string m_SrcFilename = "Sources.bin";
		private string m_Version = "1.0";
		private Encoding m_StorageEncoding = Encoding.Unicode;

		private List<TMFramework.Compression.BPECompressedSet> m_Index;
		private int m_SourceLang;
		/// <summary>
		/// The UTF-16 bytes of CRLF (four bytes). The same array is used for compression and
		/// decompression so that entries split at the same places.
		/// </summary>
		private byte[] m_Seperator;

		private TMFramework.Compression.BPEIndexableDecompression m_Decompression;

		public TMSourceStorage()
		{
			m_Seperator = m_StorageEncoding.GetBytes("\r\n");
		}

		/// <summary>
		/// id is a position in m_Index; an id past its count throws ArgumentOutOfRangeException
		/// from the list. A null result is passed through; otherwise escape sequences are converted
		/// back.
		/// </summary>
		public string GetSourceString(int id)
		{
			string unescapedString = m_Decompression.Decompress(m_Index[id], m_StorageEncoding);
			return unescapedString == null ? null : TMFramework.Tools.EscapeString.ConvertFromEscSeq(unescapedString);
		}

		/// <summary>
		/// Compresses the whole source file in memory, writes the header, index and blob to
		/// Sources.bin, then keeps a decompressor over the in-memory blob so the storage is usable
		/// without Load. m_SourceLang is assigned only by Load.
		/// </summary>
		public void Create(string tmPath, CultureInfo sourceLanguage, string sourceFile)
		{
			TMFramework.Compression.BPECompression bpec = null;
			MemoryStream srcStream = new MemoryStream();
			using (FileStream srcFile = new FileStream(sourceFile, FileMode.Open, FileAccess.Read))
			{
				bpec = new TMFramework.Compression.BPECompression(m_Seperator);
				bpec.Compress(srcFile, srcStream);
				m_Index = bpec.CompressedIndex;
			}

			using (FileStream writer = new FileStream(tmPath + Path.DirectorySeparatorChar + m_SrcFilename,
				FileMode.Create, FileAccess.Write))
			{
				using (BinaryWriter binaryWriter = new BinaryWriter(writer))
				{
					// Layout: length-prefixed version string, LCID (int32), set count (int32),
					// then Position and Count per set (int32 each), then the compressed bytes.
					binaryWriter.Write(m_Version);
					binaryWriter.Write(sourceLanguage.LCID);
					binaryWriter.Write(m_Index.Count);
					foreach (var set in m_Index)
					{
						binaryWriter.Write(set.Position);
						binaryWriter.Write(set.Count);
					}
					// MemoryStream.WriteTo writes the stream's full contents regardless of its
					// Position.
					srcStream.WriteTo(writer);
				}
			}
			m_Decompression = new TMFramework.Compression.BPEIndexableDecompression(srcStream, m_Seperator);
		}

		public int SourceLanguage => m_SourceLang;

		/// <summary>
		/// Reads the fields in the order Create wrote them. Every byte after the last index pair is
		/// taken as the compressed blob.
		/// </summary>
		public void Load(string path)
		{
			using (FileStream reader = new FileStream(path + Path.DirectorySeparatorChar + m_SrcFilename, FileMode.Open, FileAccess.Read))
			{
				BinaryReader binaryReader = new BinaryReader(reader);

				m_Version = binaryReader.ReadString();
				m_SourceLang = binaryReader.ReadInt32();

				int setCount = binaryReader.ReadInt32();
				m_Index = new List<TMFramework.Compression.BPECompressedSet>();
				for (int i = 0; i < setCount; i++)
				{
					TMFramework.Compression.BPECompressedSet set = new TMFramework.Compression.BPECompressedSet(binaryReader.ReadInt32(), binaryReader.ReadInt32());
					m_Index.Add(set);
				}

				byte[] source = new byte[reader.Length - reader.Position];
				binaryReader.Read(source, 0, source.Length);
				m_Decompression = new TMFramework.Compression.BPEIndexableDecompression(new MemoryStream(source), m_Seperator);
			}
		}

		#region Implement IDisposable

		/// <summary>
		/// Empty; Create and Load close their file streams in their own using blocks.
		/// </summary>
		public void Dispose()
		{
		}

		#endregion
	}

	#endregion

	#region Translation Memory

	public class GlossaryTranslationMemory : TranslationMemory
	{
		#region Constructors

		public GlossaryTranslationMemory()
		{
		}

		/// <summary>
		/// Wires the components the base memory works with: sources come from TMSourceStorage and
		/// translations from GlossaryTranslationStorage.
		/// </summary>
		protected override void CreateComponents()
		{
			PropertyInfos = new TMPropertyInfos();
			Indexer = new DefaultIndexer();
			Replication = new DefaultReplication();
			SourceStorage = new TMSourceStorage();
			TranslationStorage = new GlossaryTranslationStorage();
		}

		#endregion

		#region Normalize utilities

		/// <summary>
		/// Strips leading and trailing '.', ',', ':', '!' and '?' repeatedly, then drops every
		/// &amp; and _ that is not followed by a space. Example: "&amp;File:" → "&amp;File" →
		/// "File"; "A &amp; B" is kept. An empty string passes through unchanged.
		/// </summary>
		public static string NormalizeString(string str)
        {
            string normalizeStr = str;
            while ((normalizeStr.StartsWith(".")) || (normalizeStr.StartsWith(",")) ||
                (normalizeStr.StartsWith(":")) || (normalizeStr.StartsWith("!")) ||
                (normalizeStr.StartsWith("?")))
            {
                normalizeStr = normalizeStr.Substring(1, normalizeStr.Length - 1);
            }

            while ((normalizeStr.EndsWith(".")) || (normalizeStr.EndsWith(",")) ||
                (normalizeStr.EndsWith(":")) || (normalizeStr.EndsWith("!")) ||
                (normalizeStr.EndsWith("?")))
            {
                normalizeStr = normalizeStr.Substring(0, normalizeStr.Length - 1);
            }

            // "& " is parked in a two-character placeholder, so the bare "&" removal skips it; it
            // is then restored. The same is done for "_".
            normalizeStr = normalizeStr.Replace("& ", "\x03\x03");
            normalizeStr = normalizeStr.Replace("&", "");
            normalizeStr = normalizeStr.Replace("\x03\x03", "& ");
            normalizeStr = normalizeStr.Replace("_ ", "\x03\x03");
            normalizeStr = normalizeStr.Replace("_", "");
            normalizeStr = normalizeStr.Replace("\x03\x03", "_ ");

            return normalizeStr;
        }

        #endregion

        #region Match utilities

        /// <summary>
        /// With the flag set, both strings are normalised and lower-cased before the Levenshtein
        /// rate is taken, so "&amp;Open." and "open" score as equal.
        /// </summary>
        private int CalculateMatchPercentage(string searchStr, string tmStr, bool autoTranslateFlag)
        {
            if (autoTranslateFlag)
            {
                var normSearchStr = NormalizeString(searchStr).ToLower();
                var normTmStr = NormalizeString(tmStr).ToLower();

                return TMFramework.Tools.Levenshtein.CalculateMatchRate(
                    normSearchStr, normTmStr);
            }

            return TMFramework.Tools.Levenshtein.CalculateMatchRate(searchStr, tmStr);
        }

        #endregion

        /// <summary>
        /// Synchronized takes a lock on this instance for the whole call.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public override List<ITMCandidate> GetMatchingCandidates(string searchString, int minmatch,
            int maxCount, int targetLang, bool autoTranslateFlag)
        {
            var matchedCandidates = Indexer.GetMatchingIndexes(searchString);
            if ((matchedCandidates == null) || (matchedCandidates.Count == 0))
            {
                return null;
            }

            List<ITMCandidate> candidatesToReturn = new List<ITMCandidate>();
            for (int i = 0; i < matchedCandidates.Count; i++)
            {
                // Only strings translated into targetLang and not flagged as duplicates are
                // scored.
                if ((TranslationStorage.GetTranslatedFlag(matchedCandidates[i].StringIndex, targetLang)) &&
                    (TranslationStorage.GetDuplicateFlag(matchedCandidates[i].StringIndex, targetLang) == false))
                {
                    var src = SourceStorage.GetSourceString(matchedCandidates[i].StringIndex);
                    int matchRate =
                        CalculateMatchPercentage(searchString, src, autoTranslateFlag);
                    // Candidates below minmatch are dropped; if none remain the method returns
                    // null rather than an empty list.
                    if (matchRate >= minmatch)
                    {
                        ITMCandidate candidate = new TMFramework.Data.TMCandidate
                        {
                            StringIndex = matchedCandidates[i].StringIndex,
                            SrcString = src,
                            MatchRate = matchRate,
                            TrgString =
                                TranslationStorage.DetermineTranslation(matchedCandidates[i].StringIndex,
                                    targetLang)
                        };
                        candidatesToReturn.Add(candidate);
                    }
                }
            }
            if (candidatesToReturn.Count == 0)
            {
                return null;
            }

            // Sorted by descending rate.
            candidatesToReturn.Sort(delegate(ITMCandidate a, ITMCandidate b) { return (b.MatchRate.CompareTo(a.MatchRate)); });
            // Example: rates 100, 90, 75 with maxCount 2 keep 100 and 90. A maxCount of 0 leaves
            // an empty, non-null list.
            if (candidatesToReturn.Count > maxCount)
            {
                candidatesToReturn.RemoveRange(maxCount, (candidatesToReturn.Count - maxCount));
            }
            return candidatesToReturn;
        }


        /// <summary>
        /// Scores every translated, non-duplicate hit on raw strings and sorts and trims like
        /// GetMatchingCandidates, but applies no rate threshold here.
        /// </summary>
        public override List<ITMCandidate> GetConcordanceCandidates(string searchString, int minmatch, int maxCount,
            int targetLang)
        {
            var matchedCandidates = Indexer.GetConcordanceIndexes(searchString);
            if ((matchedCandidates == null) || (matchedCandidates.Count == 0))
            {
                return null;
            }

            List<ITMCandidate> candidatesToReturn = new List<ITMCandidate>();
            for (int i = 0; i < matchedCandidates.Count; i++)
            {
                if ((TranslationStorage.GetTranslatedFlag(matchedCandidates[i].StringIndex, targetLang)) &&
                    (TranslationStorage.GetDuplicateFlag(matchedCandidates[i].StringIndex, targetLang) == false))
                {
                    ITMCandidate candidate = new TMFramework.Data.TMCandidate
                    {
                        StringIndex = matchedCandidates[i].StringIndex,
                        SrcString = SourceStorage.GetSourceString(matchedCandidates[i].StringIndex),
                        MatchRate = CalculateMatchPercentage(searchString, 
                            SourceStorage.GetSourceString(matchedCandidates[i].StringIndex),
                            false)
                    };
                    candidatesToReturn.Add(candidate);
                }
            }
            if (candidatesToReturn.Count == 0)
            {
                return null;
            }

            candidatesToReturn.Sort(delegate(ITMCandidate a, ITMCandidate b) { return (b.MatchRate.CompareTo(a.MatchRate)); });
            if (candidatesToReturn.Count > maxCount)
            {
                candidatesToReturn.RemoveRange(maxCount, (candidatesToReturn.Count - maxCount));
            }
            // Translations are looked up only for candidates that survive trimming.
            for (int j = 0; j < candidatesToReturn.Count; j++)
            {
                candidatesToReturn[j].TrgString =
                    TranslationStorage.DetermineTranslation(candidatesToReturn[j].StringIndex, targetLang);
            }
            return candidatesToReturn;
        }


        /// <summary>
        /// Returns null only when the indexer finds nothing. Hits whose translation is empty are
        /// dropped, which can leave an empty list. MatchRate and StringIndex are not set.
        /// </summary>
        public override List<ITMCandidate> GetTerminologyCandidates(string segment, int targetLang)
        {
            var matchedCandidates = Indexer.GetTerminologyIndexes(segment);
            if ((matchedCandidates == null) || (matchedCandidates.Count == 0))
            {
                return null;
            }

            List<ITMCandidate> candidatesToReturn = new List<ITMCandidate>();
            for (int i = 0; i < matchedCandidates.Count; i++)
            {
                if ((TranslationStorage.GetTranslatedFlag(matchedCandidates[i].StringIndex, targetLang)) &&
                    (TranslationStorage.GetDuplicateFlag(matchedCandidates[i].StringIndex, targetLang) == false))
                {
                    ITMCandidate candidate = new TMFramework.Data.TMCandidate
                    {
                        SrcString = SourceStorage.GetSourceString(matchedCandidates[i].StringIndex),
                        TrgString = TranslationStorage.DetermineTranslation(matchedCandidates[i].StringIndex,
                            targetLang)
                    };
                    if (!String.IsNullOrEmpty(candidate.TrgString))
                    {
                        candidatesToReturn.Add(candidate);
                    }
                }
            }
            return candidatesToReturn;
        }

    }

	#endregion
}
