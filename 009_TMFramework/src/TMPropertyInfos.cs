/*
 * Writes and reads Properties.bin, a record of how a TM was built. It holds the format version,
 * folder, build time, source file path, size and last write time, string count and languages. Load
 * fills a TMProperties object. The two validity checks compare that object with the current format
 * version and either the source file on disk or a given time, so Load must run first.
 */
using System;

using TMFramework.Contracts;
using TMFramework.Data;
using System.IO;

namespace TMFramework
{
	public class TMPropertyInfos : ITMPropertyInfos
	{
		#region Private Variables
		string m_Version = "1.0";
		const string m_PropFile = "Properties.bin";
		TMProperties m_TMProperties;
		#endregion

		#region Private Methods

		/// <summary>
		/// Writes the path, the length in bytes and the last write time as ticks. A missing file
		/// makes the Length read throw FileNotFoundException.
		/// </summary>
		void WriteSourceFileInfos(string srcFile, BinaryWriter writer)
		{
			FileInfo fInfo = new FileInfo(srcFile);
			writer.Write(srcFile);
			writer.Write(fInfo.Length);
			writer.Write(fInfo.LastWriteTime.Ticks);
		}

		#endregion

		#region ITMPropertyInfos Members

		public void Create(string tmPath, ISourceFileParser parser)
		{
			using (FileStream fs = new FileStream(Path.Combine(tmPath,m_PropFile), FileMode.Create, FileAccess.Write))
			{
				using (BinaryWriter writer = new BinaryWriter(fs))
				{
					writer.Write(m_Version);
					writer.Write(tmPath);
					writer.Write(DateTime.Now.Ticks);
					WriteSourceFileInfos(parser.FilePath, writer);
					// This is the parser's count of stored lines, which includes rows with an
					// empty source.
					writer.Write(parser.StringCount);
					// The first language is written as the source, then the target count and each
					// target. Load reads the fields in exactly this order, so both must change
					// together.
					writer.Write(parser.Languages[0].LCID);
					writer.Write(parser.Languages.Count - 1);
					for (int i = 1; i < parser.Languages.Count; i++)
						writer.Write(parser.Languages[i].LCID);
				}
			}
		}
		#endregion

		#region ILoadComponent Members
		public void Load(string path)
		{
			string propertyFilePath = Path.Combine(path,m_PropFile);
			if (!File.Exists(propertyFilePath))
				throw new FileNotFoundException(propertyFilePath);

			using (FileStream fs = new FileStream(propertyFilePath, FileMode.Open, FileAccess.Read))
			{
				using (BinaryReader reader = new BinaryReader(fs))
				{
					m_TMProperties = new TMProperties();
					m_TMProperties.TMVersion = reader.ReadString();
					m_TMProperties.TMLocation = reader.ReadString();
					m_TMProperties.IndexedOn = reader.ReadInt64();

					m_TMProperties.SrcFile = reader.ReadString();
					m_TMProperties.SrcFileSize = reader.ReadInt64();
					m_TMProperties.SrcLastWriteOn = reader.ReadInt64();
					m_TMProperties.NoTransUnits = reader.ReadInt32();
					m_TMProperties.SourceLanguage = reader.ReadInt32();
					m_TMProperties.NoTargetLang = reader.ReadInt32();
					m_TMProperties.TargetLanguages = new int[m_TMProperties.NoTargetLang];
					for (int i = 0; i < m_TMProperties.NoTargetLang; i++)
					{
						m_TMProperties.TargetLanguages[i] = reader.ReadInt32();
					}
				}
			}
		}

		#endregion

		private bool CheckTMVersion()
		{
			if (this.m_Version != this.m_TMProperties.TMVersion)
				return false;
			return true;
		}

		#region ITMPropertyInfos Members

		/// <summary>
		/// Valid only when the stored version matches and the file's last write time equals the
		/// stored one to the tick. Any write to the file changes that time.
		/// </summary>
		public bool CheckSourceIndexValidity(string srcFile)
		{
			if (false == CheckTMVersion())
				return false;

			FileInfo fInfo = new FileInfo(srcFile);
			DateTime dt = new DateTime(this.m_TMProperties.SrcLastWriteOn);
			if (DateTime.Compare(dt, fInfo.LastWriteTime) == 0)
				return true;
			return false;
		}


		/// <summary>
		/// True only when the given time is strictly after the build time. DateTime.Compare
		/// compares raw ticks and ignores the time zone kind.
		/// </summary>
		public bool CheckSourceIndexValidity(DateTime dateTime)
		{
			if (false == CheckTMVersion())
				return false;

			DateTime dt = new DateTime(m_TMProperties.IndexedOn);
			if (DateTime.Compare(dateTime, dt) > 0)
				return true;
			return false;
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			
		}

		#endregion
	}
}
