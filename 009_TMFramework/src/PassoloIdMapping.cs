/*
 * Keeps the list of string IDs in PassoloId.bin, in source-string order, so a position can be
 * turned into an ID and back. Create writes the file straight from a list. The lookups work only
 * after Load has filled the list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using TMFramework.Contracts;

namespace TMFramework
{
	public class PassoloIdMapping : IPassoloIdMapping
	{
		private string m_Version = "1.0";
		private List<string> m_QuarovioIDList;
		private const string m_IdFileName = "PassoloId.bin";
        private bool m_Disposed;
		#region IPassoloIdMapping Members

		public void Create(string path, List<string> items)
		{
			using(FileStream fs = new FileStream(Path.Combine(path, m_IdFileName), FileMode.Create, FileAccess.Write))
			{
				// Layout is the version string, an Int32 count, then each ID. Strings are
				// length-prefixed and UTF-16 encoded, and Load reads them with the same encoding.
				using(BinaryWriter wr = new BinaryWriter(fs, Encoding.Unicode))
				{
					wr.Write(m_Version);
					wr.Write(items.Count);

					foreach(string str in items)
						wr.Write(str);

					wr.Flush();
				}
			}
		}

		/// <summary>
		/// Searches linearly. Returns -1 when the ID is absent and the first position when it
		/// occurs more than once.
		/// </summary>
		public int GetStringIndexByQuarovioID(string quarovioId)
		{
			return m_QuarovioIDList.IndexOf(quarovioId);
		}

		/// <summary>
		/// An index outside the loaded list throws ArgumentOutOfRangeException.
		/// </summary>
		public string GetQuarovioIDByStringIndex(int index)
		{
			return m_QuarovioIDList[index];
		}

		#endregion

		#region ILoadComponent Members

		public void Load(string path)
		{
			using(FileStream fs = new FileStream(Path.Combine(path, m_IdFileName), FileMode.Open, FileAccess.Read))
			{
				using(BinaryReader reader = new BinaryReader(fs, Encoding.Unicode))
				{
					// Replaces the default version with the one stored in the file.
					this.m_Version = reader.ReadString();
					int itemCount = reader.ReadInt32();
					m_QuarovioIDList = new List<string>();
					for(int i=0; i<itemCount; i++)
						m_QuarovioIDList.Add( reader.ReadString() );
				}
			}
		}

		#endregion

        private void Dispose(bool disposing)
        {
            if (!this.m_Disposed)
            {
                if (disposing)
                {
                    if (null != m_QuarovioIDList)
                        m_QuarovioIDList.Clear();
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
