using System;
using System.Collections.Generic;
using System.Globalization;

using TMFramework.Parser;

namespace TMFramework.Contracts
{
	/// <summary>
	/// A component whose data is read back from the TM folder.
	/// </summary>
	public interface ILoadComponent
	{
		void Load(string path);
	}

	/// <summary>
	/// A raw index hit: the string index of a source.
	/// </summary>
	public interface ICandidate
	{
		int StringIndex { get; }
	}

	/// <summary>
	/// A search result with source, translation and match rate.
	/// </summary>
	public interface ITMCandidate
	{
		int StringIndex { get; set; }
		string SrcString { get; set; }
		string TrgString { get; set; }
		int MatchRate { get; set; }
	}

	/// <summary>
	/// Reads the entries of a source file (CSV or glossary): languages first, then one item per line.
	/// </summary>
	public interface ISourceFileParser
	{
		List<CultureInfo> Languages { get; }
		string FilePath { get; }
		bool MoveNext();
		void MoveFirst();
		TranslationItem Current { get; }
		int StringCount { get; }
	}

	public interface ITranslationMemory : IDisposable
	{
		List<ITMCandidate> GetMatchingCandidates(string searchString, int minmatch, int maxCount, int targetLang, bool autoTranslateFlag);
		List<ITMCandidate> GetConcordanceCandidates(string searchString, int minmatch, int maxCount, int targetLang);
		List<ITMCandidate> GetTerminologyCandidates(string segment, int targetLang);
		void StoreTranslation(string quarovioId, string translation, int targetLang);
		void StoreTranslations(string csvFilePath);
		string GetSourceString(int index);
		string GetTranslationString(int index, int lcid);
		string GetQuarovioIDByStringIndex(int index);
		string TMPath { get; }
		string SrcFile { get; }
	}

	/// <summary>
	/// The fuzzy index over the source strings of a TM.
	/// </summary>
	public interface IFuzzyIndexer : ILoadComponent, IDisposable
	{
		void CreateIndexes(string path, string fileName);
		List<ICandidate> GetMatchingIndexes(string search);
		List<ICandidate> GetMatchingIndexes(string search, int minRate);
		List<ICandidate> GetConcordanceIndexes(string search);
		List<ICandidate> GetTerminologyIndexes(string search);
	}

	public interface ISourceStorage : ILoadComponent, IDisposable
	{
		void Create(string tmPath, CultureInfo sourceLanguage, string sourceFile);
		string GetSourceString(int id);
		int SourceLanguage { get; }
	}

	/// <summary>
	/// One translation handed to ITranslationStorage.StoreTranslations.
	/// </summary>
	public interface IStoreTranslationData
	{
	}

	public interface ITranslationStorage : ILoadComponent, IDisposable
	{
		void Create(string tmPath, List<CultureInfo> cultures, List<TranslationItem> items, IReplication replication);
		int GetStringIndexByQuarovioID(string quarovioId);
		void StoreTranslation(int index, int targetLang, string translation, List<int> dupIndexes);
		void StoreTranslations(int targetLang, List<IStoreTranslationData> items);
		string DetermineTranslation(int index, int lcid);
		List<CultureInfo> GetLanguages();
		bool GetTranslatedFlag(int index, int lcid);
		bool GetDuplicateFlag(int index, int lcid);
		void CloseConnection();
	}

	/// <summary>
	/// Duplicate detection over the source hashes.
	/// </summary>
	public interface IReplication : ILoadComponent, IDisposable
	{
		void Create(string tmPath, List<int> items);
		bool GetDuplicateFlag(int index);
		List<int> GetDuplicateIndexes(int index);
	}

	public interface IPassoloIdMapping : ILoadComponent, IDisposable
	{
		void Create(string path, List<string> items);
		int GetStringIndexByQuarovioID(string quarovioId);
		string GetQuarovioIDByStringIndex(int index);
	}

	public interface ITMPropertyInfos : ILoadComponent, IDisposable
	{
		void Create(string tmPath, ISourceFileParser parser);
		bool CheckSourceIndexValidity(string srcFile);
		bool CheckSourceIndexValidity(DateTime dateTime);
	}
}
