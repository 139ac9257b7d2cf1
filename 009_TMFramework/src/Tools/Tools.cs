using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TMFramework.Tools
{
	/// <summary>
	/// Keeps a string on one line: backslash, tab, newline and carriage return become \\, \t, \n and \r.
	/// </summary>
	public static class EscapeString
	{
		public static string ConvertToEscSeq(string str)
		{
			if (str == null)
				return null;
			StringBuilder sb = new StringBuilder(str.Length);
			foreach (char c in str)
			{
				switch (c)
				{
					case '\\': sb.Append("\\\\"); break;
					case '\t': sb.Append("\\t"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					default: sb.Append(c); break;
				}
			}
			return sb.ToString();
		}

		public static string ConvertFromEscSeq(string str)
		{
			if (str == null)
				return null;
			StringBuilder sb = new StringBuilder(str.Length);
			for (int i = 0; i < str.Length; i++)
			{
				char c = str[i];
				if (c == '\\' && i + 1 < str.Length)
				{
					char c2 = str[++i];
					switch (c2)
					{
						case '\\': sb.Append('\\'); break;
						case 't': sb.Append('\t'); break;
						case 'n': sb.Append('\n'); break;
						case 'r': sb.Append('\r'); break;
						default: sb.Append(c).Append(c2); break;
					}
				}
				else
					sb.Append(c);
			}
			return sb.ToString();
		}
	}

	/// <summary>
	/// Edit distance as a match rate in percent.
	/// </summary>
	public static class Levenshtein
	{
		public static int Distance(string a, string b)
		{
			int[] prev = new int[b.Length + 1];
			int[] cur = new int[b.Length + 1];
			for (int j = 0; j <= b.Length; j++)
				prev[j] = j;
			for (int i = 1; i <= a.Length; i++)
			{
				cur[0] = i;
				for (int j = 1; j <= b.Length; j++)
				{
					int cost = a[i - 1] == b[j - 1] ? 0 : 1;
					cur[j] = Math.Min(Math.Min(prev[j] + 1, cur[j - 1] + 1), prev[j - 1] + cost);
				}
				int[] t = prev; prev = cur; cur = t;
			}
			return prev[b.Length];
		}

		/// <summary>
		/// 100 for equal strings, 0 when every character differs: 100 * (1 - distance / longer length).
		/// </summary>
		public static int CalculateMatchRate(string a, string b)
		{
			a = a ?? String.Empty;
			b = b ?? String.Empty;
			int max = Math.Max(a.Length, b.Length);
			if (max == 0)
				return 100;
			return (int)Math.Floor(100.0 * (max - Distance(a, b)) / max);
		}
	}

	/// <summary>
	/// A bit array saved as a count followed by the bytes of its bits.
	/// </summary>
	public class PBitArray
	{
		bool[] m_Bits;

		public PBitArray()
			: this(0, false)
		{
		}

		public PBitArray(int count, bool value)
		{
			m_Bits = new bool[count];
			if (value)
				for (int i = 0; i < count; i++)
					m_Bits[i] = true;
		}

		public int Count
		{
			get { return m_Bits.Length; }
		}

		public void SetBit(int index, bool value)
		{
			if (index >= m_Bits.Length)
				Array.Resize(ref m_Bits, index + 1);
			m_Bits[index] = value;
		}

		/// <summary>
		/// Bits past the end are unset.
		/// </summary>
		public bool GetBit(int index)
		{
			return index >= 0 && index < m_Bits.Length && m_Bits[index];
		}

		public void Write(BinaryWriter writer, int count)
		{
			writer.Write(count);
			byte[] bytes = new byte[(count + 7) / 8];
			for (int i = 0; i < count; i++)
				if (GetBit(i))
					bytes[i / 8] |= (byte)(1 << (i % 8));
			writer.Write(bytes);
		}

		public void Read(BinaryReader reader)
		{
			int count = reader.ReadInt32();
			byte[] bytes = reader.ReadBytes((count + 7) / 8);
			m_Bits = new bool[count];
			for (int i = 0; i < count; i++)
				m_Bits[i] = (bytes[i / 8] & (1 << (i % 8))) != 0;
		}

		public void Save(string path, int count)
		{
			using (BinaryWriter writer = new BinaryWriter(new FileStream(path, FileMode.Create, FileAccess.Write)))
				Write(writer, count);
		}

		public void Load(string path)
		{
			using (BinaryReader reader = new BinaryReader(new FileStream(path, FileMode.Open, FileAccess.Read)))
				Read(reader);
		}
	}

	/// <summary>
	/// One flag per language and string index, kept in a file.
	/// </summary>
	public class PersistentMapping
	{
		readonly Dictionary<int, PBitArray> m_Flags = new Dictionary<int, PBitArray>();
		readonly string m_File;
		readonly int m_Count;

		public PersistentMapping(int[] lcids, int count, string file)
		{
			m_File = file;
			m_Count = count;
			foreach (int lcid in lcids)
				m_Flags[lcid] = new PBitArray(count, false);
		}

		/// <summary>
		/// Unknown languages have no flags set.
		/// </summary>
		public bool this[int lcid, int index]
		{
			get
			{
				PBitArray bits;
				return m_Flags.TryGetValue(lcid, out bits) && bits.GetBit(index);
			}
			set
			{
				PBitArray bits;
				if (!m_Flags.TryGetValue(lcid, out bits))
					m_Flags[lcid] = bits = new PBitArray(m_Count, false);
				bits.SetBit(index, value);
			}
		}

		public void SetPersistent(int lcid, int index, bool value)
		{
			this[lcid, index] = value;
			Save();
		}

		/// <summary>
		/// Layout: language count, then per language its id and its bits.
		/// </summary>
		public void Save()
		{
			using (BinaryWriter writer = new BinaryWriter(new FileStream(m_File, FileMode.Create, FileAccess.Write)))
			{
				writer.Write(m_Flags.Count);
				foreach (KeyValuePair<int, PBitArray> pair in m_Flags)
				{
					writer.Write(pair.Key);
					pair.Value.Write(writer, Math.Max(m_Count, pair.Value.Count));
				}
			}
		}

		public static PersistentMapping FromFile(string file)
		{
			PersistentMapping mapping = new PersistentMapping(new int[0], 0, file);
			using (BinaryReader reader = new BinaryReader(new FileStream(file, FileMode.Open, FileAccess.Read)))
			{
				int count = reader.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					int lcid = reader.ReadInt32();
					PBitArray bits = new PBitArray();
					bits.Read(reader);
					mapping.m_Flags[lcid] = bits;
				}
			}
			return mapping;
		}
	}
}
