using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMFramework.Contracts;
using TMFramework.Data;
using TMFramework.Parser;
using TMFramework.Tools;

using System.Data.SQLite;
using System.Data.Common;
using Pass.AddIn.Framework;

namespace VelnoBex.TMInternals
{
	/// <summary>
	/// Represents the SQLLite implementation of the glossary storage for tm versus passoloties.glossarytm..
	/// </summary>
	public class GlossaryTranslationStorage : ITranslationStorage, ILoadComponent, IDisposable
	{
		/// <summary>
		/// Constants definitions fo file names.
		/// </summary>
		private const string m_TransDBFile = "Translations.bin";
		private const string m_TransMapping = "TransFlags.bin";
		private const string m_DupMapping = "TargetDupFlag.bin";
		/// <summary>
		/// The current disposed state of the component
		/// </summary>
		private bool _disposed = false;
		/// <summary>
		/// Declaration fo the connection object.
		/// </summary>
		private SQLiteConnection m_Connection = null;
		/// <summary>
		/// Declaration of the mapping object holding the status whether a translation was stored
		/// </summary>
		private PersistentMapping _translatedFlags;
		/// <summary>
		/// Declaration of the mapping object holding the status whether a translation is a duplicate
		/// </summary>
		private PersistentMapping _duplicateFlags;
		private object m_Lock = new object();
		/// <summary>
		/// Initializes a new instance of the GlossaryTranslationStorage class.
		/// </summary>
		public GlossaryTranslationStorage()
		{
		}

		/// <summary>
		/// Connects to the sqllite database.
		/// </summary>
		/// <param name="tmPath">The path to the file for sqllite translations database.</param>
		private void CreateConnection(string tmPath)
		{
			// The database file is Translations.bin inside the tm directory, so tmPath names a
			// folder, not a file.
			string str = String.Format("Data Source={0}", Path.Combine(FixNetworkPath(tmPath), m_TransDBFile));
			m_Connection = new SQLiteConnection(str);
			m_Connection.Open();
		}

		/// <summary>
		/// Adapts the tmPath string to the GlossaryTM strings format.
		/// </summary>
		/// <param name="tmPath">The path to the file for sqllite translations database.</param>
		private string FixNetworkPath(string tmPath)
		{
			// A local path or one with a single leading backslash is returned unchanged.
			string strReturn = tmPath;
			if (strReturn.StartsWith(@"\\"))
			{
				// A UNC path such as \\server\share has all leading backslashes trimmed and
				// exactly four put back, giving \\\\server\share; the SQLite connection string
				// takes \\ as one backslash, so the file opens as \\server\share.
				strReturn = strReturn.TrimStart(new char[] { '\\' });
				strReturn = strReturn.Insert(0, @"\\\\");
			}

			return strReturn;
		}

		/// <summary>
		/// Creates tables for each target language based on language list, espetially when being repaired.
		/// </summary>
		/// <param name="connection">The open connection to sqllite database.</param>
		/// <param name="list">The list with cultureinfos from the glosssaryTM.</param>
		private void CreateTables(SQLiteConnection connection, List<CultureInfo> list)
		{
			try
			{
				using (SQLiteTransaction trx = connection.BeginTransaction())
				{
					using (SQLiteCommand cmd = connection.CreateCommand())
					{
						foreach (CultureInfo info in list)
						{
							// Each target language gets its own table named after its LCID, so a
							// culture with LCID 1031 gets table '1031'; a duplicate culture in the
							// list makes CREATE TABLE fail and rolls back every table.
							cmd.CommandText = String.Format("CREATE TABLE '{0}' (ID INTEGER PRIMARY KEY, TRANSLATION TEXT)", info.LCID);
							cmd.ExecuteNonQuery();
						}
					}
					trx.Commit();
				}
			}
			catch (Exception)
			{
				// Any failure disposes the whole storage, closing the connection, and is not
				// rethrown; later calls on m_Connection then work against a disposed connection.
				Dispose();
			}
		}

		/// <summary>
		/// Sets the path for the filebased translation storage.
		/// </summary>
		/// <value>The fileBasedTMPath.</value>
		public string FilePath
		{
			get; set;
		}

		/// <summary>
		/// Closes the connection, and resources.
		/// </summary>
		public void CloseConnection()
		{
			if (m_Connection != null && (m_Connection.State == System.Data.ConnectionState.Open))
			{
				m_Connection.Close();
			}
		}

		/// <summary>
		/// Creates an empty file based translation storage for a particular project.
		/// </summary>
		/// <param name="tmPath">The path to the tm storage</param>
		/// <param name="cultures">The target cultures</param>
		/// <param name="items">The initial translation data</param>
		public void Create(string tmPath, List<CultureInfo> cultures, List<TranslationItem> items, IReplication replication)
		{
			FilePath = tmPath;
			// Create always starts from an empty database; any earlier translations file in the
			// folder is deleted first.
			if (File.Exists(Path.Combine(FilePath, m_TransDBFile)))
			{
				File.Delete(Path.Combine(FilePath, m_TransDBFile));
			}

			//create an empty sqllite database
			CreateConnection(FilePath);
			//create tables
			CreateTables(m_Connection, cultures);
			//set-up mapping tables
			int[] lcidList = new int[cultures.Count];
			for (int i = 0; i < cultures.Count; ++i)
			{
				lcidList[i] = cultures[i].LCID;
			}
			// Both flag maps are sized items.Count per LCID, so string indexes valid for them run
			// from 0 to items.Count - 1.
			_translatedFlags = new PersistentMapping(lcidList, items.Count, Path.Combine(FilePath, m_TransMapping));
			_duplicateFlags = new PersistentMapping(lcidList, items.Count, Path.Combine(FilePath, m_DupMapping));
			//fill with source strings and translations, if present
			using (SQLiteTransaction trx = m_Connection.BeginTransaction())
			{
				for (int i = 0; i < items.Count; i++)
				{
					// A new command is built per item, but its two parameters are reused across
					// all languages of that item with only their values and the table name
					// changing.
					using (SQLiteCommand cmd = m_Connection.CreateCommand())
					{
						SQLiteParameter parIndex = new SQLiteParameter(System.Data.DbType.Int32);
						SQLiteParameter parTrans = new SQLiteParameter(System.Data.DbType.String);
						parIndex.ParameterName = "@id";
						parTrans.ParameterName = "@translation";
						cmd.Parameters.Add(parIndex);
						cmd.Parameters.Add(parTrans);
						//store translation
						for (int j = 1; j < items[i].Strings.Count; j++)
						{
							if (j <= cultures.Count)
							{
								cmd.CommandText = String.Format("INSERT INTO '{0}' (ID, TRANSLATION) VALUES (@id, @translation)", cultures[j - 1].LCID);
								// The row ID is the item's position in items, the same index the
								// flag maps use.
								parIndex.Value = i;
								string translation = items[i].Strings[j];
								// Null or empty translations store no row and leave the translated
								// flag false, which is what DetermineTranslation relies on to skip
								// the query.
								if (!String.IsNullOrEmpty(translation))
								{
									parTrans.Value = translation;
									cmd.ExecuteNonQuery();
									_translatedFlags[cultures[j - 1].LCID, i] = true;

									if (replication.GetDuplicateFlag(i))
									{
										List<int> dupIndexes = replication.GetDuplicateIndexes(i);
										for (int k = 0; k < dupIndexes.Count; k++)
										{
											// Only a duplicate whose translation in the same
											// column equals this one sets the duplicate flag; a
											// duplicate with a different translation leaves it
											// false.
											if (translation == items[dupIndexes[k]].Strings[j])
											{
												_duplicateFlags[cultures[j - 1].LCID, i] = true;
												break;
											}
										}
									}
								}
							}
						}
					}
				}
				// The rows are committed before the flag files are saved, so a failed save still
				// leaves the rows in the database.
				trx.Commit();
				_translatedFlags.Save();
				_duplicateFlags.Save();
			}
		}

		/// <summary>
		/// Not supported by the glossary storage.
		/// </summary>
		/// <param name="quarovioId">The passoloties id</param>
		public int GetStringIndexByQuarovioID(string quarovioId)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Sets the translated flag for a particular string and a language
		/// </summary>
		/// <param name="index">The index of the string to set the flag</param>
		/// <param name="lcid">The locale id</param>
		private void SetTranslatedFlag(int index, int lcid)
		{
			//Value of true indicates that the string has been translated and should also be used for filling the concordances.
			_translatedFlags.SetPersistent(lcid, index, true);
		}

		/// <summary>
		/// Sets the duplicate flag for a particular string and a language
		/// </summary>
		/// <param name="index">The index of the string to set the flag if the translation is a duplicate of another translation or all translation for that string alike</param>
		/// <param name="lcid">The locale id</param>
		private void SetDuplicateFlag(int index, int lcid, string translation, List<int> dupIndexes)
		{
			//iterate the eventual duplicate indexes, if the translation is equal, set a duplicate flag and break
			for (int i = 0; i < dupIndexes.Count; i++)
			{
				// The duplicate's translation is read through DetermineTranslation, so an
				// untranslated duplicate yields null and never matches a non-null translation.
				if (translation == DetermineTranslation(dupIndexes[i], lcid))
				{
					//Value of true indicates that the translation has been used more than once already under completely other conditions, and therefor should NOT be used for filling the concordances.
					_duplicateFlags.SetPersistent(lcid, index, true);
					// The first equal duplicate is enough; later indexes are not checked.
					return;
				}
			}
		}

		/// <summary>
		/// Not supported by the glossary storage.
		/// </summary>
		/// <param name="index">The index of the string</param>
		/// <param name="targetLang">The targetlanguages index</param>
		/// <param name="translation">The translation as string</param>
		/// <param name="dupIndexes">The indexes of the duplicate strings</param>
		public void StoreTranslation(int index, int targetLang, string translation, List<int> dupIndexes)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Not supported by the glossary storage.
		/// </summary>
		/// <param name="targetLang">Target language index</param>
		/// <param name="items">List of translations to store</param>
		public void StoreTranslations(int targetLang, List<IStoreTranslationData> items)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Determines the translation string for a particular language and string index
		/// </summary>
		/// <param name="index">The index of the string</param>
		/// <param name="lcid">The languages id</param>
		/// <returns>The translation or null if no translation is available.</returns>
		public string DetermineTranslation(int index, int lcid)
		{
			lock (m_Lock)
			{
				string translation = null;

				// An unset translated flag answers null without touching the database, including
				// for strings stored with an empty translation.
				if (!_translatedFlags[lcid, index])
				{
					return null;
				}

				// A closed connection is reopened on the path stored by Create or Load before the
				// query runs.
				if (m_Connection.State != System.Data.ConnectionState.Open)
				{
					CreateConnection(FilePath);
				}

				using (SQLiteCommand cmd = m_Connection.CreateCommand())
				{
					// Both lcid and index are integers, so formatting them into the table name and
					// ID cannot introduce quotes.
					cmd.CommandText = String.Format("SELECT TRANSLATION FROM '{0}' WHERE ID={1}", lcid, index);
					// A missing row or a non-text value yields null through the as cast.
					translation = cmd.ExecuteScalar() as string;
					return translation;
				}
			}
		}

		/// <summary>
		/// Returns the maintained language count for a TM.
		/// </summary>
		/// <returns>The maintained language count for a TM</returns>
		public List<CultureInfo> GetLanguages()
		{
			lock (m_Lock)
			{
				// Returns null, not an empty list, when neither Create nor Load has run.
				if(m_Connection == null)
				{
					return null;
				}

				// avoid running into error 5 - 'Attempt to write a readonly database'
				if (m_Connection.State != System.Data.ConnectionState.Open)
				{
					CreateConnection(FilePath);
				}

				List<CultureInfo> list = new List<CultureInfo>();
				using (SQLiteCommand cmd = m_Connection.CreateCommand())
				{
					// Every table other than IdMapping must be named by an LCID, since the name is
					// converted with Convert.ToInt32 and a non-numeric name throws.
					cmd.CommandText = "SELECT name FROM sqlite_master WHERE type='table'";
					SQLiteDataReader rd = cmd.ExecuteReader();
					while (rd.Read())
					{
						object strTable = rd[0];
						//we are not interested in the mapping table
						if (strTable.ToString() != "IdMapping")
						{
							list.Add(CultureInfoLcidConversion.ConvertLcidToCultureInfo(AddInComponent.StaticAppTools, Convert.ToInt32(strTable), null /* forMetaInfo */));
						}
					}
				}

				return list;
			}
		}

		/// <summary>
		/// Determines the translated flag.
		/// </summary>
		/// <param name="index">The index of the string.</param>
		/// <param name="lcid">The LCID of the target langauge..</param>
		/// <returns>True, if the string has been translated, false otherwise.</returns>
		public bool GetTranslatedFlag(int index, int lcid)
		{
			// Reads only the in-memory flag map, so it works without an open connection but throws
			// if Create or Load has not run.
			return _translatedFlags[lcid, index];
		}

		/// <summary>
		/// Determines the duplicate flag.
		/// </summary>
		/// <param name="index">The index of the string.</param>
		/// <param name="lcid">The LCID of the target langauge..</param>
		/// <returns>True, if the translation is a duplicate already used with a different context, false otherwise.</returns>
		public bool GetDuplicateFlag(int index, int lcid)
		{
			return _duplicateFlags[lcid, index];
		}

		/// <summary>
		/// Loads an existing translation storage
		/// </summary>
		/// <param name="path">Root directory that holds all components of the translation storage</param>
		public void Load(string path)
		{
			//Open the sqlite database file, and hold the connection open... also create tables in the opend connection... on demand...
			FilePath = path;
			// Load never creates tables or flag files; it expects Translations.bin, TransFlags.bin
			// and TargetDupFlag.bin to exist already in path.
			CreateConnection(FilePath);

			//restore translation mapping flags
			_translatedFlags = PersistentMapping.FromFile(System.IO.Path.Combine(FilePath, m_TransMapping));
			_duplicateFlags = PersistentMapping.FromFile(System.IO.Path.Combine(FilePath, m_DupMapping));

		}

		/// <summary>
		/// Only the connection is released here; the flag maps are not touched, and a second call
		/// does nothing because of _disposed.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (!this._disposed)
			{
				if (disposing)
				{
					if (m_Connection != null)
					{
						CloseConnection();
						m_Connection.Dispose();
					}
				}

				_disposed = true;
			}
		}

		/// <summary>
		/// Public implementation of Dispose pattern callable by consumers.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
