using System;
using System.IO;
using System.Text;
using System.Globalization;
using System.Collections.Generic;

using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using TMFramework.Contracts;

namespace TMFramework.Parser
{
	/// <summary>
	/// One entry of a source file: its ID (CSV only), one string per language (source first) and the category.
	/// </summary>
	public class TranslationItem
	{
		public TranslationItem()
			: this(String.Empty)
		{
		}

		public TranslationItem(string id)
		{
			ID = id;
			Strings = new List<string>();
		}

		public string ID { get; set; }
		public List<string> Strings { get; private set; }
		public string Category { get; set; }

		public void AddString(string str)
		{
			Strings.Add(str);
		}
	}

	/// <summary>
	/// Base of the source file parsers: encoding checks and the language header.
	/// </summary>
	public abstract class SourceFileParserBase : ISourceFileParser
	{
		/// <summary>
		/// Host tools used to map language ids to cultures.
		/// </summary>
		public static CPAIApplicationTools StaticAppTools;

		public abstract List<CultureInfo> Languages { get; }
		public abstract string FilePath { get; }
		public abstract bool MoveNext();
		public abstract void MoveFirst();
		public abstract TranslationItem Current { get; }
		public abstract int StringCount { get; }

		protected static bool IsUnicodeEncoding(Encoding encoding)
		{
			return encoding is UnicodeEncoding || encoding is UTF8Encoding || encoding is UTF32Encoding;
		}

		/// <summary>
		/// The encoding given by the file's byte order mark (the ANSI code page of the current culture without one);
		/// the stream is rewound.
		/// </summary>
		protected static Encoding GetFileEncoding(FileStream fs)
		{
			byte[] bom = new byte[4];
			int read = fs.Read(bom, 0, 4);
			fs.Seek(0, SeekOrigin.Begin);
			if (read >= 2 && bom[0] == 0xFF && bom[1] == 0xFE)
				return Encoding.Unicode;
			if (read >= 2 && bom[0] == 0xFE && bom[1] == 0xFF)
				return Encoding.BigEndianUnicode;
			if (read >= 3 && bom[0] == 0xEF && bom[1] == 0xBB && bom[2] == 0xBF)
				return Encoding.UTF8;
			return Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.ANSICodePage);
		}

		/// <summary>
		/// Reads the language ids of a header line from position start on, one per delimited field.
		/// </summary>
		protected virtual List<CultureInfo> ParseLanguageDefinitions(string data, int start, char delimiter)
		{
			List<CultureInfo> languages = new List<CultureInfo>();
			if (data == null || start > data.Length)
				throw new Exception("Empty file");
			foreach (string field in data.Substring(start).Split(delimiter))
			{
				int lcid;
				if (int.TryParse(field.Trim(), out lcid))
					languages.Add(CultureInfoLcidConversion.ConvertLcidToCultureInfo(StaticAppTools, lcid, null));
			}
			return languages;
		}
	}
}
