/*
 * Turns a tab-separated translation table into TranslationItem rows. CSVSourceFileParser reads
 * rows that start with an ID column. GLOSourceFileParser reads glossaries without IDs, which may
 * carry a category column and may use a legacy code page. Each constructor parses the header into
 * the language list and keeps the remaining lines in memory. MoveNext then parses one stored line
 * per call into Current, decoding backslash escapes and padding to one string per language;
 * TranslationMemory treats the first language as the source.
 */
using System;
using System.IO;
using System.Text;
using System.Globalization;
using System.Collections.Generic;

using Pass.AddIn.Core;
using Pass.AddIn.Framework;

namespace TMFramework.Parser
{
	public sealed class CSVSourceFileParser : SourceFileParserBase
	{
		List<string> _lines = new List<string>();
		int _currentLine = 0;
		List<System.Globalization.CultureInfo> _languages;
		TranslationItem _current;

        private string m_FilePath;
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="path">CSV File path</param>
		public CSVSourceFileParser(string path)
		{
			if (!File.Exists(path))
				throw new FileNotFoundException(path);

            this.m_FilePath = path;

            string line = null;
			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
			{
				using (StreamReader reader = new StreamReader(fs, true))
				{
					// Files without Unicode encoding are rejected before any line is read.
					if (!IsUnicodeEncoding(GetFileEncoding(fs)))
						throw new Exception("Requires Unicode encoding");
                    
					line = reader.ReadLine();
					// The header goes to the base class's language parsing with a start of 3 and a
					// tab delimiter. Every later line, blank ones included, is kept as one row.
					this._languages = ParseLanguageDefinitions(line, 3, '\t');

					while (!reader.EndOfStream)
						this._lines.Add(reader.ReadLine());
				}
			}
		}

		public override System.Collections.Generic.List<System.Globalization.CultureInfo> Languages
		{
			get { return _languages; }
		}

        public override string FilePath
        {
            get
            {
                return this.m_FilePath;
            }
        }

		/// <summary>
		/// The text before the first tab becomes the item's ID. A line with no tab, or an empty
		/// line, runs past its end and throws IndexOutOfRangeException. The rest splits at tabs,
		/// and the line's last character closes the final field, so "id\tHello\tHallo" gives ID
		/// "id" with strings "Hello" and "Hallo". A trailing tab adds no empty field of its own.
		/// </summary>
		public override bool MoveNext()
		{
			if (_currentLine >= _lines.Count)
				return false;

			string line = _lines[_currentLine];
			int pos = 0;
			StringBuilder sb = new StringBuilder();
			int fieldIndex = 0;

			while (line[pos] != '\t')
				sb.Append(line[pos++]);
			_current = new TranslationItem(sb.ToString());
			pos++;
			sb = new StringBuilder();

			while (pos < line.Length)
			{
				char c = line[pos];
				if (c == '\t' || pos == line.Length - 1)
				{
					if (c != '\t')
						sb.Append(c);
					_current.AddString(sb.ToString());
					sb = new StringBuilder();
					pos++;
					fieldIndex++;
				}
				else
				{
					// \t, \n, \r and \\ become their characters, and any other pair such as \x is
					// kept as both characters. A backslash that is the line's last character takes
					// the branch above and is kept as is.
					if (c == '\\' && (pos + 1) < line.Length)
					{
						char c2 = line[++pos];
						switch (c2)
						{
							case 't':
								sb.Append('\t');
								break;
							case 'n':
								sb.Append('\n');
								break;
							case 'r':
								sb.Append('\r');
								break;
							case '\\':
								sb.Append('\\');
								break;
							default:
								sb.Append(c);
								sb.Append(c2);
								break;
						}
						// An escape pair that ends the line never reaches the end-of-line branch.
						if (pos == line.Length - 1)
						{
							_current.AddString(sb.ToString());
							fieldIndex++;
							break;
						}
					}
					else
						sb.Append(c);
					pos++;
				}
			}
			// Adds empty strings until the row holds one string per language. A row with more
			// fields than languages keeps them all.
			while (fieldIndex++ < _languages.Count)
				_current.AddString(String.Empty);
			_currentLine++;
			return true;
		}

		/// <summary>
		/// Leaves Current on the first row, so the next MoveNext yields the second row, not the
		/// first.
		/// </summary>
		public override void MoveFirst()
		{
			_currentLine = 0;
			MoveNext();
		}

		public override TranslationItem Current
		{
			get { return _current; }
		}

		/// <summary>
		/// Counts stored lines, including blank ones and those with an empty source.
		/// </summary>
		public override int StringCount
		{
			get { return _lines.Count; }
		}
	}

	public sealed class GLOSourceFileParser : SourceFileParserBase
	{
		List<string> _lines = new List<string>();
		int _currentLine;
		List<System.Globalization.CultureInfo> _languages;
        TranslationItem _current;
        private string m_FilePath;
		/// <summary>
		/// Column position of the CATEGORY field, or -1. It is set while the header is parsed, and
		/// both ReadASCIILine and MoveNext depend on it.
		/// </summary>
		int _categorycolumn = -1;
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="path">Glossary File path</param>
		public GLOSourceFileParser(string path, CPAIApplicationTools appTools)
		{
			if (!File.Exists(path))
				throw new FileNotFoundException(path);

            this.m_FilePath = path;
			// The static tools are shared by every parser, and language parsing below needs them
			// set first.
			SourceFileParserBase.StaticAppTools = appTools;
			string line = null;
			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
			{
				bool isUnicodeTextFile = IsUnicodeEncoding(GetFileEncoding(fs));
				StreamReader reader = new StreamReader(fs, true);
				line = reader.ReadLine();

				this._languages = ParseLanguageDefinitions(line, 0, '\t');

				if (isUnicodeTextFile) // For Unicode file encoding
				{
					while (!reader.EndOfStream)
						this._lines.Add(reader.ReadLine());
				}
				else
				{
					// Non-Unicode files are read again from the start, byte by byte. StreamReader
					// buffers ahead, so the stream is no longer at the second line. Each column
					// must also be decoded with its own code page, which needs the header's
					// languages and category column parsed above.
					fs.Seek(0, SeekOrigin.Begin);
					string str;
					// Reads and drops the header line.
					ReadASCIILine(fs, out str);
					while (ReadASCIILine(fs, out str))
						this._lines.Add(str);
				}
			}
		}

		/// <summary>
		/// Decodes a column when a tab, newline or end of file ends it: the category column with
		/// code page 1252, the others with their language's code page. Carriage returns are
		/// dropped. Returns false only at end of file with nothing of a line read.
		/// </summary>
		bool ReadASCIILine(FileStream fs, out string retline)
		{
			int index = 0;
			StringBuilder sb = new StringBuilder();
			// Holds the raw bytes of one column. Bytes past the first 2000 in a column are
			// dropped.
			byte[] asciibytes = new byte[2000];
			int j = 0;
			while (true)
			{
				int i = fs.ReadByte();

				if ((i == -1) && (j == 0) && (sb.Length == 0))
				{
					retline = "";
					return false;
				}

				if (i == '\r')
					continue; //Skip each \r

				if (i == '\t' || i == '\n' || i == -1)
				{
					Encoding enc;
					if (index == _categorycolumn)
						enc = Encoding.GetEncoding(1252);
					else
					{
						int newindex = index;
						// Columns to the right of the category sit one position past their
						// language. With the category at 1, column 2 maps to language 1. Columns
						// past the last language, as after a trailing tab, take its code page.
						if ((_categorycolumn >= 0) && (newindex > _categorycolumn))
							newindex -= 1;
						enc = Encoding.GetEncoding(_languages[Math.Min(newindex, _languages.Count - 1)].TextInfo.ANSICodePage);
					}
					char[] cs = enc.GetChars(asciibytes, 0, j);
				    sb.Append(cs);
					j = 0;
					if (i == '\t')
					{
						// The tab is put back so MoveNext can split a decoded line the same way as
						// a Unicode one.
						sb.Append('\t');
						index++;
						continue;
					}
					else if (i == '\n' || i == -1)
					{
						retline = sb.ToString();
						return true;
					}
				}
				if (j < 2000)
					asciibytes[j++] = (byte)i;
			}
		}

		#region SourceFileParserBase Members

		public override List<CultureInfo> Languages
		{
			get { return _languages; }
		}

        public override string FilePath
        {
            get
            {
                return this.m_FilePath;
            }
        }

		/// <summary>
		/// There is no ID column here. Every field is a language string except the category field,
		/// which goes to Category. With a header of language, CATEGORY, language, the line
		/// "car\tvehicles\tAuto" yields strings "car" and "Auto" and Category "vehicles".
		/// </summary>
		public override bool MoveNext()
		{
			if (_currentLine >= _lines.Count)
				return false;

			string line = _lines[_currentLine];
			_current = new TranslationItem();

			// A blank line yields a single empty string and skips the padding below, so its string
			// count can be below the language count.
			if (String.IsNullOrEmpty(line))
			{
				_current.AddString(String.Empty);
				_currentLine++;
				return true;
			}

			StringBuilder sb = new StringBuilder();
			int pos = 0;
			int fieldIndex = 0;
			while (pos < line.Length)
			{
				char c = line[pos];
				if (c == '\t' || pos == line.Length - 1)
				{
					if (c != '\t')
						sb.Append(c);
					if (fieldIndex == _categorycolumn)
						_current.Category = sb.ToString();
					else
						_current.AddString(sb.ToString());
					sb = new StringBuilder();
					fieldIndex++;
					pos++;
				}
				else
				{
					if (c == '\\' && (pos + 1) < line.Length)
					{
						char c2 = line[++pos];
						switch (c2)
						{
							case 't':
								sb.Append('\t');
								break;
							case 'n':
								sb.Append('\n');
								break;
							case 'r':
								sb.Append('\r');
								break;
							case '\\':
								sb.Append('\\');
								break;
							default:
								sb.Append(c);
								sb.Append(c2);
								break;
						}
						if (pos == line.Length - 1)
						{
							if (fieldIndex == _categorycolumn)
								_current.Category = sb.ToString();
							else
								_current.AddString(sb.ToString());
							break;
						}
					}
					else
						sb.Append(c);
					pos++;
				}
			}
			// Padding counts only strings already added, so the category field does not count
			// toward it.
			while (_current.Strings.Count < _languages.Count)
				_current.AddString(string.Empty);
			_currentLine++;
			return true;
		}

		public override void MoveFirst()
		{
			_currentLine = 0;
			MoveNext();
		}

		public override TranslationItem Current
		{
			get { return _current; }
		}

		public override int StringCount
		{
			get { return _lines.Count; }
		}
	    #endregion

		/// <summary>
		/// Packs like the Windows MAKELANGID macro, with sub shifted left 10 bits over primary:
		/// primary 7 with sub 1 gives 1024 | 7 = 1031.
		/// </summary>
		static int MAKELANGID(int primary, int sub)
		{
			return (((ushort)(sub)) << 10) | (ushort)(primary);
		}

		/// <summary>
		/// Splits each delimited field at spaces. A number, or two numbers read as primary and
		/// sublanguage, becomes a culture through the conversion helper. The first field equal to
		/// CATEGORY, in any case, fixes the category column. Other fields are skipped and add
		/// nothing to the list.
		/// </summary>
		protected override List<CultureInfo> ParseLanguageDefinitions(string data, int start, char delimiter)
		{
			int position = start;
			List<CultureInfo> retVal = new List<CultureInfo>();
            StringBuilder sb = new StringBuilder();
			// A non-numeric sublanguage makes int.Parse throw FormatException. A null header, as
			// from an empty file, throws NullReferenceException at data.Length. Both are rethrown
			// as plain exceptions with a message.
			try
			{
				while (position < data.Length)
				{
					char c = data[position++];
					if (c != delimiter)
						sb.Append(c);
					// A field closes at each delimiter and also at the last character, so the
					// header needs no trailing tab.
					if (c == delimiter || position == data.Length)
					{
						string[] items = sb.ToString().Split(' ');
						int lcid = 0;
						if (int.TryParse(items[0], out lcid))
						{
							// With three or more space-separated parts only the first is used, as
							// a plain number.
							if (items.Length == 2)
							{
								lcid = MAKELANGID(lcid, int.Parse(items[1]));
							}
							retVal.Add(CultureInfoLcidConversion.ConvertLcidToCultureInfo(StaticAppTools, lcid, null));
						}
						else if (string.Compare(items[0], "CATEGORY", true) == 0 && this._categorycolumn == -1)
						{
							// The category column equals the number of languages found before it.
							// That matches its column position only while every earlier field was
							// a language.
							this._categorycolumn = retVal.Count;
						}
						sb = new StringBuilder();
					}
				}
			}
			catch (FormatException)
			{
				throw new Exception("Wrong language definition in Glossary file");
			}
			catch (NullReferenceException)
			{
				throw new Exception("Empty file Glossary file");
			}
			return retVal;
		}
	}
}
