/*
 * Base class for a translation memory built from pluggable components. A subclass's
 * CreateComponents fills whichever component fields it uses, and every build, open and dispose
 * step skips fields left null. CreateTMIndex and CreateTM parse a source file and write its
 * non-empty source strings, one per line, to a temporary file. They then hand that file and the
 * collected data to the components, which write their own files into the TM folder. OpenTMIndex
 * and OpenTM load that folder again. A string's index is its line in the temporary file, that is,
 * its position among rows with a non-empty source.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Text;
using System.IO;

using Pass.AddIn.Core;
using Pass.AddIn.Framework;

using TMFramework.Contracts;
using TMFramework.Data;
using TMFramework.Parser;
using TMFramework.Tools;

namespace TMFramework
{
    
	public abstract class TranslationMemory : ITranslationMemory
	{
		#region Private Variables
		/// <summary>
		/// These fields are filled only by CreateComponents, and any of them may stay null.
		/// </summary>
		protected internal ITMPropertyInfos PropertyInfos = null;
		protected internal IFuzzyIndexer Indexer = null;
		protected internal IReplication Replication = null; 
		protected internal IPassoloIdMapping PassIdMapping = null;
		protected internal ISourceStorage SourceStorage = null;
		protected internal ITranslationStorage TranslationStorage = null;
        private bool _disposed = false;

        private string m_TMPath;
        private string m_SrcFile;
        #endregion

        #region	Protected Methods
        /// <summary>
        /// Called from the base constructor, so it runs before the derived constructor body and
        /// must not rely on state that body sets.
        /// </summary>
        protected abstract void CreateComponents();
		#endregion

		#region Public Methods + Properties + Interface Implementation(s)

		#region ITranslationMemory Members

		public abstract List<ITMCandidate> GetMatchingCandidates(string searchString, int minmatch, int maxCount, int targetLang, bool autoTranslateFlag);
		public abstract List<ITMCandidate> GetConcordanceCandidates(string searchString, int minmatch, int maxCount, int targetLang);
		public abstract List<ITMCandidate> GetTerminologyCandidates(string segment, int targetLang);

        public virtual void StoreTranslation(string quarovioId, string translation, int targetLang)
        {
        }

        public virtual void StoreTranslations(string csvFilePath)
        {
        }

		public virtual string GetSourceString(int index)
		{
			return SourceStorage.GetSourceString(index);
		}

		public virtual string GetTranslationString(int index, int lcid)
		{
			// A TM without translation storage returns null instead of throwing, while
			// GetSourceString needs SourceStorage to be set.
			if (null == TranslationStorage)
				return null;
			return TranslationStorage.DetermineTranslation(index, lcid);
		}

		public virtual string GetQuarovioIDByStringIndex(int index)
		{
			return String.Empty;
		}

        public string TMPath
        {
            get { return m_TMPath; }
        }

        public string SrcFile
        {
            get { return m_SrcFile; }
        }
        #endregion

        #region	Constructors + Destructors
		/// <summary>
		/// The factory methods create subclasses through Activator.CreateInstance, which needs a
		/// public parameterless constructor.
		/// </summary>
		public TranslationMemory()
		{
			CreateComponents();
		}

        #region Public Methods
        public virtual List<System.Globalization.CultureInfo> GetLanguages()
        {
			return TranslationStorage.GetLanguages();
        }
        #endregion

        #endregion

		#region Creation Methods
        public virtual int MapToStringIndex(string quarovioId)
        {
            return this.TranslationStorage.GetStringIndexByQuarovioID(quarovioId);
        }
        /// <summary>
        /// Chooses by extension alone, ignoring case: ".csv" gets the CSV parser and any other name
        /// gets the glossary parser.
        /// </summary>
        private static ISourceFileParser CreateParserFromFile(string fileName, CPAIApplicationTools appTools)
		{
			ISourceFileParser parser = null;
			if (fileName.ToLower().EndsWith(".csv"))
				parser = new CSVSourceFileParser(fileName);
			else
				parser = new GLOSourceFileParser(fileName, appTools);
			return parser;
		}

		/// <summary>
		/// Builds the lookup form: ID mapping, properties, source storage and fuzzy index, with no
		/// translations or replication data.
		/// </summary>
		public static T CreateTMIndex<T>(string path, ISourceFileParser parser) where T : TranslationMemory
		{
			List<string> quarovioIDList = new List<string>();

			string srcFile = Path.GetTempFileName();
			using (FileStream fs = new FileStream(srcFile, FileMode.Create, FileAccess.Write))
			{
				using (StreamWriter writer = new StreamWriter(fs, Encoding.Unicode))
				{
					// Source storage splits the file at "\r\n", whatever the platform's line end.
					writer.NewLine = "\r\n";
					while (parser.MoveNext())
					{
						// Strings[0] is the source. Rows with an empty source are skipped, so the
						// ID list and the file lines share the same index.
						string source = parser.Current.Strings[0];
                        if (!string.IsNullOrEmpty(source))
                        {
                            string src = EscapeString.ConvertToEscSeq(source);
                            writer.WriteLine(src);
                            quarovioIDList.Add(parser.Current.ID);
                        }
					}
					writer.Flush();
				}
			}

			TranslationMemory tm = (TranslationMemory)(Activator.CreateInstance(typeof(T)));
            try
            {
                if (null != tm.PassIdMapping)
                    tm.PassIdMapping.Create(path, quarovioIDList);

                if (null != tm.PropertyInfos)
                    tm.PropertyInfos.Create(path, parser);
            }
            finally
            {
                quarovioIDList.Clear();
                //Memory optimization
                Thread t1 = new Thread(delegate() { CallGC(); });
                t1.Start();
            }

			try
			{
				// Source storage and the indexer both read the temporary file, so it is deleted
				// only after both, even when one throws.
				System.Globalization.CultureInfo sourceCulture = parser.Languages[0];
				if (null != tm.SourceStorage)
					tm.SourceStorage.Create(path, sourceCulture, srcFile);

				if (null != tm.Indexer)
					tm.Indexer.CreateIndexes(path, srcFile);
			}
			finally
			{
				File.Delete(srcFile);
			}
			tm.m_TMPath = path;
			return (T)tm;
		}

        static void CallGC()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

		public static T CreateTMIndex<T>(string path, string fileName, CPAIApplicationTools appTools) where T : TranslationMemory
		{
			ISourceFileParser parser = TranslationMemory.CreateParserFromFile(fileName, appTools);
			if (null == parser)
				throw new NotSupportedException("File format is not supported.");
			return TranslationMemory.CreateTMIndex<T>(path, parser);
		}

		/// <summary>
		/// Builds the full form: replication keys, translation storage from the parsed rows, source
		/// storage, fuzzy index and properties.
		/// </summary>
		public static T CreateTM<T>(string path, ISourceFileParser parser) where T : TranslationMemory
		{
			List<int> hashMapping = new List<int>();
			List<System.Globalization.CultureInfo> targetLanguages = new List<System.Globalization.CultureInfo>();
			List<TranslationItem> transItems = new List<TranslationItem>();

			System.Globalization.CultureInfo sourceCulture = parser.Languages[0];
			// Every language after the first is a target.
			for (int i = 1; i < parser.Languages.Count; i++)
				targetLanguages.Add(parser.Languages[i]);

			string srcFile = Path.GetTempFileName();
			using (FileStream fs = new FileStream(srcFile, FileMode.Create, FileAccess.Write))
			{
				using (StreamWriter writer = new StreamWriter(fs, Encoding.Unicode))
				{
					// Source storage splits the file at "\r\n", whatever the platform's line end.
					writer.NewLine = "\r\n";
					while (parser.MoveNext())
					{
						string source = parser.Current.Strings[0];
                        if (!string.IsNullOrEmpty(source))
                        {
                            string src = EscapeString.ConvertToEscSeq(source);
                            writer.WriteLine(src);
                            // Keys are hash codes of the unescaped source strings, so equal
                            // strings get equal keys.
                            hashMapping.Add(source.GetHashCode());
                            // Each MoveNext creates a new item, so every stored item stays
                            // distinct after parsing moves on.
                            transItems.Add(parser.Current);
                        }
					}
                    writer.Flush();
				}
			}

			TranslationMemory tm = (TranslationMemory)(Activator.CreateInstance(typeof(T)));
			try
			{
				// Replication is created first because translation storage receives it.
				if (null != tm.Replication)
					tm.Replication.Create(path, hashMapping);

				if (null != tm.TranslationStorage)
					tm.TranslationStorage.Create(path, targetLanguages, transItems, tm.Replication);
			}
			finally
			{
                hashMapping.Clear();
                targetLanguages.Clear();
                transItems.Clear();
                // The storage connection is closed even when creation fails.
                if (null != tm.TranslationStorage)
                    tm.TranslationStorage.CloseConnection();
                //Memory optimization
                Thread t1 = new Thread(delegate() { CallGC(); });
                t1.Start();
			}

			try
			{
				if (null != tm.SourceStorage)
					tm.SourceStorage.Create(path, sourceCulture, srcFile);

				if (null != tm.Indexer)
					tm.Indexer.CreateIndexes(path, srcFile);

				// Properties read only the parser's path, count and languages, so an exhausted
				// parser still serves here.
				if (null != tm.PropertyInfos)
					tm.PropertyInfos.Create(path, parser);
			}
			finally
			{
				File.Delete(srcFile);
			}
			tm.m_TMPath = path;
			return (T)tm;
		}

		public static T CreateTM<T>(string path, string fileName, CPAIApplicationTools appTools) where T : TranslationMemory
		{
			ISourceFileParser parser = TranslationMemory.CreateParserFromFile(fileName, appTools);
			if (null == parser)
				throw new NotSupportedException("File format is not supported.");
			return TranslationMemory.CreateTM<T>(path, parser);
		}

		#endregion

		#region Open TM Methods

		/// <summary>
		/// Loads what CreateTMIndex built; properties are not loaded.
		/// </summary>
		public static T OpenTMIndex<T>(string path) where T : TranslationMemory
		{
			TranslationMemory tm = (TranslationMemory)(Activator.CreateInstance(typeof(T)));
			if (null != tm.PassIdMapping)
				tm.PassIdMapping.Load(path);

			if (null != tm.Indexer)
				tm.Indexer.Load(path);

			if (null != tm.SourceStorage)
				tm.SourceStorage.Load(path);

			tm.m_TMPath = path;
			return (T)tm;
		}

		/// <summary>
		/// Loads a folder made by CreateTM; each component expects its own files there.
		/// </summary>
		public static T OpenTM<T>(string path) where T : TranslationMemory
		{
            TranslationMemory tm = (TranslationMemory)(Activator.CreateInstance(typeof(T)));
            if (null != tm.Replication)
				tm.Replication.Load(path);

			if (null != tm.Indexer)
				tm.Indexer.Load(path);

			if (null != tm.SourceStorage)
				tm.SourceStorage.Load(path);

			if (null != tm.TranslationStorage)
				tm.TranslationStorage.Load(path);

			tm.m_TMPath = path;
			return (T)tm;
		}

		#endregion
		#endregion

		#region Dispose + Close Methods etc

		/// <summary>
		/// The _disposed guard makes repeated Dispose or Close calls release the components only
		/// once.
		/// </summary>
		private void Dispose(bool disposing)
		{
			// Check to see if Dispose has already been called.
			if (!this._disposed)
			{
				// If disposing equals true, dispose all managed resources.
				if (disposing)
				{
					// Dispose managed resources.
					if (null != PropertyInfos)
						PropertyInfos.Dispose();
					if (null != Indexer)
						Indexer.Dispose();
					if (null != Replication)
						Replication.Dispose();
					if (null != PassIdMapping)
						PassIdMapping.Dispose();
					if (null != SourceStorage)
						SourceStorage.Dispose();
					if (null != TranslationStorage)
						TranslationStorage.Dispose();
				}

				// Note disposing has been done.
				_disposed = true;
			}
		}

		#region ITranslationMemory Members

		public void Dispose()
		{
			// Do not change this code.  Put cleanup code in Dispose(bool disposing) above.
			Dispose(true);

			GC.SuppressFinalize(this);
		}

		#endregion

		public void Close()
		{
			Dispose();
		}
		#endregion
	}
}
