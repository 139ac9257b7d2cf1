using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

using TMFramework.Tools;

namespace TMBusinessLogic
{
	/// <summary>
	/// The fuzzy index over the source strings of a TM (one escaped string a line in the source file): string
	/// index lists for fuzzy matches (shared character trigrams), concordances (strings holding the search text)
	/// and terminology (entries one of whose words occurs in the segment). Kept in Index.bin.
	/// </summary>
	public class TMIndexWrapper : IDisposable
	{
		const string IndexFile = "Index.bin";
		const string Version = "1.0";
		/// <summary>
		/// Least share of common trigrams (Dice coefficient, percent) for a fuzzy match.
		/// </summary>
		const int MinTrigramShare = 30;

		List<string> m_Strings = new List<string>();
		Dictionary<string, List<int>> m_Trigrams = new Dictionary<string, List<int>>();
		List<int> m_TrigramCounts = new List<int>();

		static string Normalize(string str)
		{
			return str.ToLower(CultureInfo.InvariantCulture);
		}

		static List<string> Trigrams(string str)
		{
			string padded = "  " + str + " ";
			List<string> result = new List<string>();
			for (int i = 0; i + 3 <= padded.Length; i++)
			{
				string trigram = padded.Substring(i, 3);
				if (!result.Contains(trigram))
					result.Add(trigram);
			}
			return result;
		}

		void BuildTrigrams()
		{
			m_Trigrams.Clear();
			m_TrigramCounts.Clear();
			for (int i = 0; i < m_Strings.Count; i++)
			{
				List<string> trigrams = Trigrams(m_Strings[i]);
				m_TrigramCounts.Add(trigrams.Count);
				foreach (string trigram in trigrams)
				{
					List<int> postings;
					if (!m_Trigrams.TryGetValue(trigram, out postings))
						m_Trigrams[trigram] = postings = new List<int>();
					postings.Add(i);
				}
			}
		}

		public bool CreateIndexes(string path, string fileName)
		{
			try
			{
				m_Strings.Clear();
				using (StreamReader reader = new StreamReader(fileName, Encoding.Unicode, true))
				{
					string line;
					while ((line = reader.ReadLine()) != null)
						m_Strings.Add(Normalize(EscapeString.ConvertFromEscSeq(line)));
				}
				using (BinaryWriter writer = new BinaryWriter(new FileStream(Path.Combine(path, IndexFile), FileMode.Create, FileAccess.Write), Encoding.Unicode))
				{
					writer.Write(Version);
					writer.Write(m_Strings.Count);
					foreach (string str in m_Strings)
						writer.Write(str);
				}
				BuildTrigrams();
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public bool LoadIndexes(string path)
		{
			try
			{
				using (BinaryReader reader = new BinaryReader(new FileStream(Path.Combine(path, IndexFile), FileMode.Open, FileAccess.Read), Encoding.Unicode))
				{
					if (reader.ReadString() != Version)
						return false;
					int count = reader.ReadInt32();
					m_Strings = new List<string>(count);
					for (int i = 0; i < count; i++)
						m_Strings.Add(reader.ReadString());
				}
				BuildTrigrams();
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public List<int> GetMatchingResult(string search)
		{
			List<string> trigrams = Trigrams(Normalize(search));
			Dictionary<int, int> shared = new Dictionary<int, int>();
			foreach (string trigram in trigrams)
			{
				List<int> postings;
				if (!m_Trigrams.TryGetValue(trigram, out postings))
					continue;
				foreach (int index in postings)
				{
					int count;
					shared.TryGetValue(index, out count);
					shared[index] = count + 1;
				}
			}
			List<int> result = new List<int>();
			foreach (KeyValuePair<int, int> pair in shared)
			{
				if (200 * pair.Value >= MinTrigramShare * (trigrams.Count + m_TrigramCounts[pair.Key]))
					result.Add(pair.Key);
			}
			return result;
		}

		public List<int> GetConcordanceResult(string search)
		{
			string text = Normalize(search);
			List<int> result = new List<int>();
			if (text.Length == 0)
				return result;
			for (int i = 0; i < m_Strings.Count; i++)
				if (m_Strings[i].Contains(text))
					result.Add(i);
			return result;
		}

		public List<int> GetTerminologyResult(string search)
		{
			string segment = Normalize(search);
			List<int> result = new List<int>();
			for (int i = 0; i < m_Strings.Count; i++)
			{
				foreach (string word in m_Strings[i].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
				{
					if (segment.Contains(word))
					{
						result.Add(i);
						break;
					}
				}
			}
			return result;
		}

		public void Dispose()
		{
			m_Strings.Clear();
			m_Trigrams.Clear();
		}
	}
}
