using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TMFramework.Compression
{
	/// <summary>
	/// Where one record lies in the compressed stream.
	/// </summary>
	public class BPECompressedSet
	{
		public BPECompressedSet(int position, int count)
		{
			Position = position;
			Count = count;
		}

		public int Position { get; private set; }
		public int Count { get; private set; }
	}

	/// <summary>
	/// Byte pair encoding of separator-delimited records: the most frequent byte pair is replaced by a byte value
	/// the data does not use, as long as such values are left. Output: pair count, the pairs (code, first, second),
	/// then the records, each found through its BPECompressedSet.
	/// </summary>
	public class BPECompression
	{
		const int MinPairCount = 4;
		readonly byte[] m_Separator;

		public BPECompression(byte[] separator)
		{
			m_Separator = separator;
		}

		public List<BPECompressedSet> CompressedIndex { get; private set; }

		List<byte[]> SplitRecords(byte[] data)
		{
			int start = 0;
			if (data.Length >= 2 && ((data[0] == 0xFF && data[1] == 0xFE) || (data[0] == 0xFE && data[1] == 0xFF)))
				start = 2;
			else if (data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF)
				start = 3;
			int step = m_Separator.Length % 2 == 0 ? 2 : 1;
			List<byte[]> records = new List<byte[]>();
			int recordStart = start;
			for (int pos = start; pos + m_Separator.Length <= data.Length; )
			{
				bool match = true;
				for (int k = 0; k < m_Separator.Length && match; k++)
					match = data[pos + k] == m_Separator[k];
				if (match)
				{
					byte[] record = new byte[pos - recordStart];
					Buffer.BlockCopy(data, recordStart, record, 0, record.Length);
					records.Add(record);
					pos += m_Separator.Length;
					recordStart = pos;
				}
				else
					pos += step;
			}
			if (recordStart < data.Length)
			{
				byte[] record = new byte[data.Length - recordStart];
				Buffer.BlockCopy(data, recordStart, record, 0, record.Length);
				records.Add(record);
			}
			return records;
		}

		public void Compress(Stream input, Stream output)
		{
			MemoryStream buffer = new MemoryStream();
			input.CopyTo(buffer);
			List<byte[]> records = SplitRecords(buffer.ToArray());

			bool[] used = new bool[256];
			foreach (byte[] record in records)
				foreach (byte b in record)
					used[b] = true;
			List<byte[]> pairs = new List<byte[]>();
			int[] counts = new int[65536];
			for (int code = 0; code < 256; code++)
			{
				if (used[code])
					continue;
				Array.Clear(counts, 0, counts.Length);
				int best = -1;
				foreach (byte[] record in records)
				{
					for (int i = 0; i + 1 < record.Length; i++)
					{
						int pair = (record[i] << 8) | record[i + 1];
						if (++counts[pair] > (best < 0 ? 0 : counts[best]))
							best = pair;
					}
				}
				if (best < 0 || counts[best] < MinPairCount)
					break;
				byte first = (byte)(best >> 8), second = (byte)best;
				for (int r = 0; r < records.Count; r++)
					records[r] = Replace(records[r], first, second, (byte)code);
				pairs.Add(new byte[] { (byte)code, first, second });
			}

			BinaryWriter writer = new BinaryWriter(output);
			long begin = output.Position;
			writer.Write(pairs.Count);
			foreach (byte[] pair in pairs)
				writer.Write(pair);
			CompressedIndex = new List<BPECompressedSet>(records.Count);
			foreach (byte[] record in records)
			{
				CompressedIndex.Add(new BPECompressedSet((int)(output.Position - begin), record.Length));
				writer.Write(record);
			}
			writer.Flush();
		}

		static byte[] Replace(byte[] record, byte first, byte second, byte code)
		{
			List<byte> result = new List<byte>(record.Length);
			for (int i = 0; i < record.Length; i++)
			{
				if (i + 1 < record.Length && record[i] == first && record[i + 1] == second)
				{
					result.Add(code);
					i++;
				}
				else
					result.Add(record[i]);
			}
			return result.ToArray();
		}
	}

	/// <summary>
	/// Expands single records of a stream written by BPECompression.
	/// </summary>
	public class BPEIndexableDecompression
	{
		readonly byte[] m_Data;
		readonly byte[][] m_Pairs = new byte[256][];

		public BPEIndexableDecompression(Stream stream, byte[] separator)
		{
			MemoryStream buffer = new MemoryStream();
			stream.Position = 0;
			stream.CopyTo(buffer);
			m_Data = buffer.ToArray();
			int count = BitConverter.ToInt32(m_Data, 0);
			for (int i = 0; i < count; i++)
				m_Pairs[m_Data[4 + 3 * i]] = new byte[] { m_Data[5 + 3 * i], m_Data[6 + 3 * i] };
		}

		public string Decompress(BPECompressedSet set, Encoding encoding)
		{
			if (set == null)
				return null;
			List<byte> bytes = new List<byte>(set.Count * 2);
			for (int i = 0; i < set.Count; i++)
				Expand(m_Data[set.Position + i], bytes);
			return encoding.GetString(bytes.ToArray());
		}

		void Expand(byte b, List<byte> bytes)
		{
			byte[] pair = m_Pairs[b];
			if (pair == null)
			{
				bytes.Add(b);
				return;
			}
			Expand(pair[0], bytes);
			Expand(pair[1], bytes);
		}
	}
}
