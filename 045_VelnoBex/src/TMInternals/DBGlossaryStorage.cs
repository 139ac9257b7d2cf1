/*
 * Keeps glossary strings in a SQLite file, GlossaryStorage.bin, inside a TM folder. Each language
 * has its own table, named by its LCID, and each row holds an ID and a text. A source string and
 * its translation share the same ID in the source and target tables, and that shared ID is what
 * ties the pair together. InitGlossaryStorage creates the file and tables when they are absent,
 * and OpenGlossaryStorage connects to an existing file. Both set the path that the record methods
 * use to reopen a closed connection, and every read and write is serialized by one static lock.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

using VelnoBex.Tools;

namespace VelnoBex.TMInternals
{
    public class DBGlossaryStorage : IDisposable
    {
        // One lock shared by all instances
        private static readonly object m_Lock = new object();

        const string m_DBFileName = "GlossaryStorage.bin";
        string m_DBFilePath;
        /// <summary>
        /// May be null or closed between uses; AddRecordWithIndex and GetRecordForIndex reconnect
        /// on demand through m_DBFilePath.
        /// </summary>
        SQLiteConnection m_Connection;        
        
        private bool m_Disposed;
        
        public DBGlossaryStorage()
        {
        }
        
        /// <summary>
        /// System.Data.SQLite creates the file on Open when it does not exist, which is how
        /// CreateDBTables brings a new storage file into being.
        /// </summary>
        private void CreateConnection(string dbFilePath)
        {
            string cnnStr = String.Format("Data Source={0}", dbFilePath);
            m_Connection = new SQLiteConnection(cnnStr);
            m_Connection.Open();
        }
        
        /// <summary>
        /// On any failure the connection is closed through Dispose, which also marks this instance
        /// as disposed, and false tells the caller to delete the file.
        /// </summary>
        private bool CreateSQLLiteTable(string tableName)
        {
            bool result = true;

            try
            {
                using (SQLiteTransaction tran = m_Connection.BeginTransaction())
                {
                    using (SQLiteCommand sqlCommand = m_Connection.CreateCommand())
                    {
                        sqlCommand.CommandText = String.Format("CREATE TABLE '{0}' (ID INTEGER PRIMARY KEY, " +
                                                                            "STRINGTEXT TEXT)", tableName);
                        sqlCommand.ExecuteNonQuery();
	                }
                    tran.Commit();
                }
            }
            catch (Exception)
            {
                result = false;
                Dispose();
            }
            return result;
        }
        
        /// <summary>
        /// All names are created in one transaction, so an error on any name (for example one that
        /// already exists, such as a target LCID equal to the source LCID) creates none of this
        /// batch.
        /// </summary>
        private bool CreateSQLLiteTables(List<string> tableNames)
        {
            bool result = true;

            try
            {
                using (SQLiteTransaction tran = m_Connection.BeginTransaction())
                {
                    using (SQLiteCommand sqlCommand = m_Connection.CreateCommand())
                    {
                        foreach (string tableName in tableNames)
                        {
                            sqlCommand.CommandText = String.Format("CREATE TABLE '{0}' (ID INTEGER PRIMARY KEY, " +
                                                                            "STRINGTEXT TEXT)", tableName);
                            sqlCommand.ExecuteNonQuery();
                        }
	                }
                    tran.Commit();
                }
            }
            catch (Exception)
            {
                result = false;
                Dispose();
            }
            return result;
        }
        
        /// <summary>
        /// The table name is the LCID in decimal; for example, LCID 1033 gives table '1033'.
        /// </summary>
        private bool CreateSourceTable(PLanguage srcLang)
        {            
            return CreateSQLLiteTable(System.Convert.ToString(srcLang.LCID));
        }
        
        private bool CreateTranslationTables(List<PLanguage> list)
        {
            List<string> tableNames = new List<string>(list.Count);
            foreach (PLanguage language in list)
            {
                tableNames.Add(System.Convert.ToString(language.LCID));
            }            
            return CreateSQLLiteTables(tableNames);
        }

        /// <summary>
        /// tableName is an LCID used as the table name; because ID is the primary key, inserting an
        /// index already present in that table throws from ExecuteNonQuery.
        /// </summary>
        void AddRecordWithIndex(int index, string text, int tableName)
        {            
            lock (m_Lock)
            {
                if (m_Connection == null || m_Connection.State != ConnectionState.Open)
                {
                    CreateConnection(m_DBFilePath);
                }
                using (SQLiteCommand sqlCommand = m_Connection.CreateCommand())
                {
                    SQLiteParameter idParam = new SQLiteParameter(System.Data.DbType.Int32);
                    SQLiteParameter textParam = new SQLiteParameter(System.Data.DbType.String);

                    idParam.ParameterName = "@id";
                    textParam.ParameterName = "@text";

                    sqlCommand.Parameters.Add(idParam);
                    sqlCommand.Parameters.Add(textParam);

                    sqlCommand.CommandText = String.Format("INSERT INTO '{0}' (ID, STRINGTEXT) VALUES (@id, @text)",
                                                            tableName);
                    idParam.Value = index;
                    textParam.Value = text;                    
                    sqlCommand.ExecuteNonQuery();
                }
            }
        }
        
        void AddSourceString(int index, string source, int sourceLang)
        {
            AddRecordWithIndex(index, source, sourceLang);
        }
        
        void AddTargetString(int index, string translation, int targetLang)
        {
            AddRecordWithIndex(index, translation, targetLang);
        }

        /// <summary>
        /// store the translation and the index of the record should be stored in the GlossaryHash.bin
        /// </summary>
        /// <param name="index"></param>
        /// <param name="srcStr"></param>
        /// <param name="trgStr"></param>
        /// <param name="srcLang"></param>
        /// <param name="trgLang"></param>
        public void StoreTranslation(int index, string srcStr, string trgStr, int srcLang, int trgLang)
        {
            // The source row is written before the target row, each insert takes the lock on its
            // own, and both use the same index as ID.
            AddSourceString(index, srcStr, srcLang);
            AddTargetString(index, trgStr, trgLang);
        }       

        /// <summary>
        /// ExecuteScalar gives null when no row has this ID, and the as cast also turns a NULL
        /// column into null, so callers see null for a missing record.
        /// </summary>
        string GetRecordForIndex(int index, int tableName)
        {
            lock (m_Lock)
            {
                if (m_Connection == null || m_Connection.State != ConnectionState.Open)
                {
                    CreateConnection(m_DBFilePath);
                }
                using (SQLiteCommand sqlCommand = m_Connection.CreateCommand())
                {
                    sqlCommand.CommandText = String.Format("SELECT STRINGTEXT FROM '{0}' WHERE ID={1}", tableName, index);
                    return sqlCommand.ExecuteScalar() as string;
                }
            }
        }
        
        public string GetSourceString(int index, int sourceLang)
        {
            return GetRecordForIndex(index, sourceLang);
        }
        
        public string GetTranslationString(int index, int targetLang)
        {
            return GetRecordForIndex(index, targetLang);
        }

        /// <summary>
        /// Returns false without connecting when the file is missing; a connection that already
        /// exists is kept.
        /// </summary>
        public bool OpenGlossaryStorage(string tmPath)
        {
            m_DBFilePath = System.IO.Path.Combine(tmPath, m_DBFileName);
            if (System.IO.File.Exists(m_DBFilePath) == false)
            {
                return false;
            }
            if (m_Connection == null)
            {
                CreateConnection(m_DBFilePath);
            }
            return true;
        }

        /// <summary>
        /// Connecting creates the file; if any table fails, the file is closed and deleted so that
        /// a later InitGlossaryStorage starts again from scratch.
        /// </summary>
        private bool CreateDBTables(PLanguage srcLang, List<PLanguage> trgLangs)
        {
            CreateConnection(m_DBFilePath);
            if (CreateSourceTable(srcLang) && CreateTranslationTables(trgLangs))
            {
                return true;
            }
            CloseGlossaryStorage();
            System.IO.File.Delete(m_DBFilePath);
            return false;
        }

        /// <summary>
        /// An existing file is accepted as it is, without checking that it has tables for the given
        /// languages.
        /// </summary>
        public bool InitGlossaryStorage(string tmPath, PLanguage srcLang, List<PLanguage> trgLangs)
        {
            m_DBFilePath = System.IO.Path.Combine(tmPath, m_DBFileName);
            if (System.IO.File.Exists(m_DBFilePath))
            {
                return true;
            }
            return CreateDBTables(srcLang, trgLangs);
        }
        
        /// <summary>
        /// The connection is set to null so that the next record access opens a fresh one.
        /// </summary>
        public void CloseGlossaryStorage()
        {
            if (m_Connection != null)
            {
                if (m_Connection.State == ConnectionState.Open)
                {
                    m_Connection.Close();
                }
                m_Connection.Dispose();
                m_Connection = null;
            }
        }
       
        /// <summary>
        /// The m_Disposed flag makes every call after the first do nothing.
        /// </summary>
        void Dispose(bool disposing)
        {
            if (!m_Disposed)
            {
                if (disposing)
                {
                    CloseGlossaryStorage();
                }
                m_Disposed = true;
            }
        }
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
