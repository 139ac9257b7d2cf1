using System;

using TMFramework.Contracts;

namespace TMFramework.Data
{
	public class Candidate : ICandidate
	{
		public Candidate(int index)
		{
			StringIndex = index;
		}

		public int StringIndex { get; private set; }
	}

	public class TMCandidate : ITMCandidate
	{
		public int StringIndex { get; set; }
		public string SrcString { get; set; }
		public string TrgString { get; set; }
		public int MatchRate { get; set; }
	}

	/// <summary>
	/// The contents of Properties.bin (see TMPropertyInfos).
	/// </summary>
	public class TMProperties
	{
		public string TMVersion;
		public string TMLocation;
		public long IndexedOn;
		public string SrcFile;
		public long SrcFileSize;
		public long SrcLastWriteOn;
		public int NoTransUnits;
		public int SourceLanguage;
		public int NoTargetLang;
		public int[] TargetLanguages;
	}
}
