using System;
using System.Collections.Generic;

namespace VelnoBex.TMInternals
{
    /*
     * 
     * Glossary sources are stored in different format
     * 
     * GlossaryHash.bin     - which contains a list of hashes of the normalized source strings
     * GlossaryStorage.bin  - this is a sql lite DB with 2 tables for each added language pair
     *                        the name of the table is the lcid of the language
     *                        in the first table is stored the sources in the second the corrsponding
     *                        translations - the record ID in both talbes are the order of the source
     *                        string in the GlossaryHash.bin
     * 
     * */
    public class GlossaryHashStorage : IDisposable
    {
        const string m_SrcFileName = "GlossaryHash.bin";
        private System.IO.FileStream m_SrcStream = null;                
        private System.IO.BinaryWriter m_SrcWriter = null;
        private string m_FilePath;
        private bool m_Disposed;
        
        public GlossaryHashStorage()
        {
        }
                
        /// <summary>
        /// Reads the hash file as consecutive 32-bit integers; position i in srcHash is the record
        /// ID i in the glossary database.
        /// </summary>
        public bool LoadSourceHash(string tmPath, List<int> srcHash)
        {
            bool ret = true;
            m_FilePath = System.IO.Path.Combine(tmPath, m_SrcFileName);
            // Loads only into an empty list, so a second open does not duplicate hashes; a missing
            // file is not an error and leaves the list empty.
            if (System.IO.File.Exists(m_FilePath) && srcHash.Count == 0)
            {
                // load the file into the memory list
                System.IO.FileStream fs = null;
                System.IO.BinaryReader reader = null;
                try
                {
                    fs = new System.IO.FileStream(m_FilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    reader = new System.IO.BinaryReader(fs);
                    // A trailing partial integer is ignored, e.g. a 10-byte file yields 2 hashes.
                    int count = (int)fs.Length / sizeof(int);
                    srcHash.Clear();
                    for (int i = 0; i < count; i++)
                    {
                        srcHash.Add(reader.ReadInt32());
                    }
                }
                catch (Exception)
                {
                    // On a read failure the list may hold only part of the hashes.
                    ret = false;
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Close();
                    }
                    if (fs != null)
                    {
                        fs.Close();
                    }
                }
            }
            return ret;
        }
        
        /// <summary>
        /// Opens the file in append mode on first use; LoadSourceHash must have set m_FilePath
        /// first. Flushing after every write keeps the file in step with the database rows.
        /// </summary>
        public void AddSourceHash(int srcHash)
        {
            if (m_SrcStream == null)
            {
                m_SrcStream = new System.IO.FileStream(m_FilePath, System.IO.FileMode.Append, System.IO.FileAccess.Write);
                m_SrcWriter = new System.IO.BinaryWriter(m_SrcStream);
            }
            m_SrcWriter.Write(srcHash);
            m_SrcWriter.Flush();
        }
        
        public void CloseSourceHash()
        {
            if (m_SrcWriter != null)
            {
                m_SrcWriter.Close();
                m_SrcWriter = null;
            }
            if (m_SrcStream != null)
            {
                m_SrcStream.Close();
                m_SrcStream = null;
            }
        }
       
        void Dispose(bool disposing)
        {
            if (!m_Disposed)
            {
                if (disposing)
                {
                    CloseSourceHash();
                }
                m_Disposed = true;
            }
        }
        
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
