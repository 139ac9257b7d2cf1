/*
 * Records an integer key for each source string and a flag on every repeat of an earlier key.
 * TranslationMemory.CreateTM passes source hash codes as the keys. Create writes keys and flags to
 * SourceHash.bin and SourceDupFlag.bin in the TM folder, and Load reads them back.
 * GetDuplicateFlag and GetDuplicateIndexes answer by position in the list given to Create.
 */
using System;
using System.Collections.Generic;

using TMFramework.Contracts;
using TMFramework.Tools;
using System.IO;
using System.Collections;

namespace TMFramework
{
	public class DefaultReplication : IReplication
	{
		private const string m_SrcHashFile = "SourceHash.bin";
		private const string m_SrcDupFile = "SourceDupFlag.bin";

		private List<int> m_HashMapping = null;
		private PBitArray m_DupMapping = null;
        private bool m_Disposed;

        public DefaultReplication()
        {
        }

		/// <summary>
		/// The first occurrence of each key stays unflagged and later ones get their bit set: keys
		/// 7, 3, 7, 7 set bits 2 and 3 only.
		/// </summary>
		static void SetDuplicateFlag(List<int> items, PBitArray array)
		{
			int index = 0;
			Hashtable hashTable = new Hashtable();
			foreach (int i in items)
			{
				if (!hashTable.ContainsKey(i))
					hashTable.Add(i, index);
				else
					array.SetBit(index, true);
				index++;
			}
			hashTable.Clear();
		}

		#region IReplication Members

        public void Create(string tmPath, List<int> items)
		{
			m_DupMapping = new PBitArray(items.Count, false);
			SetDuplicateFlag(items, m_DupMapping);
			m_DupMapping.Save(Path.Combine(tmPath, m_SrcDupFile), items.Count);

			// Keeps the caller's list itself, not a copy, so later changes to that list show here.
			m_HashMapping = items;
			// Layout is an Int32 count followed by each key as Int32. Load reads the keys back in
			// this order.
			using (FileStream fs = new FileStream(Path.Combine(tmPath, m_SrcHashFile), FileMode.Create, FileAccess.Write))
			{
				using (BinaryWriter writer = new BinaryWriter(fs))
				{
					writer.Write(items.Count);
					foreach (int h in items)
						writer.Write(h);
				}
			}
		}

		#endregion

		#region ILoadComponent Members

		public void Load(string path)
		{
			m_DupMapping = new PBitArray();
			m_DupMapping.Load(Path.Combine(path, m_SrcDupFile));

			using (FileStream fs = new FileStream(Path.Combine(path, m_SrcHashFile), FileMode.Open, FileAccess.Read))
			{
				using (BinaryReader reader = new BinaryReader(fs))
				{
					int count = reader.ReadInt32();
					m_HashMapping = new List<int>(count);
					for (int i = 0; i < count; i++)
						m_HashMapping.Add(reader.ReadInt32());
				}
			}
		}

		#endregion

		public bool GetDuplicateFlag(int index)
		{
			return m_DupMapping.GetBit(index);
		}

        /// <summary>
        /// Scans every key and leaves out the asked position itself. For keys 7, 3, 7, 7 and index
        /// 2 it returns 0 and 3. A key that occurs once gives an empty list.
        /// </summary>
        public List<int> GetDuplicateIndexes(int index)
        {
            List<int> indexes = new List<int>();
            int hashVal = m_HashMapping[index];
            for (int i = 0; i < m_HashMapping.Count; i++) {
                if (m_HashMapping[i] == hashVal)
                    indexes.Add(i);
            }
            indexes.Remove(index);
            return indexes;
        }

        private void Dispose(bool disposing)
        {
            if (!this.m_Disposed)
            {
                if (disposing)
                {
                    if (null != m_HashMapping)
                        m_HashMapping.Clear();    
                }

                this.m_Disposed = true;
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
