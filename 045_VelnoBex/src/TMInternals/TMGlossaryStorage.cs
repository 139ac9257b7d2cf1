using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;

using VelnoBex.Tools;
using TMFramework.Contracts;
using TMFramework.Data;
using TMFramework.Parser;
using TMFramework.Tools;
using PGlossaryTM;

namespace VelnoBex.TMInternals
{
  /// <summary>
  /// Keeps one glossary file per TM folder: a header line of LCIDs (source first, then targets),
  /// then one tab-separated line per entry, with the source text in column 0 and target column i+1
  /// for m_TrgLangs[i].
  /// </summary>
  public class TMGlossaryStorage
  {
    #region Private Methods and Properties

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern int MulDiv(int nNumber, int nNumerator, int nDenominator);

    private string m_FileName = @"GlossaryStorage.glo";
    private string m_GloFile = string.Empty;
    private PLanguage m_SrcLang;
    private List<PLanguage> m_TrgLangs;

    /// <summary>
    /// Kept parallel to m_LineItems: index n in both lists refers to the same stored line, so every
    /// add must go to both lists.
    /// </summary>
    private List<int> m_SrcHash;
    private List<TranslationItem> m_LineItems;
    private FileStream m_GloStream;
    private StreamWriter m_GloWriter;

    private PGlossaryTransMem m_GlossaryTM;

    private string NormalizeString(string str)
    {
      string newStr = str;

      // Strips any run of leading and trailing ".,:!?" and every "&", then lowercases; e.g.
      // "..&File:" becomes "file".
      while (newStr.StartsWith(".") || newStr.StartsWith(",") || newStr.StartsWith(":") ||
            newStr.StartsWith("!") || newStr.StartsWith("?"))
      {
        newStr = newStr.Substring(1, newStr.Length - 1);
      }

      while (newStr.EndsWith(".") || newStr.EndsWith(",") || newStr.EndsWith(":") ||
            newStr.EndsWith("!") || newStr.EndsWith("?"))
      {
        newStr = newStr.Substring(0, newStr.Length - 1);
      }

      newStr = newStr.Replace("&", "");
      return newStr.ToLower();
    }

    private void CreateGlossary(PLanguage srcLang, List<PLanguage> trgLangs)
    {
      // FileMode.Create truncates any existing file, so this is only reached when the file does
      // not exist yet.
      m_GloStream = new FileStream(m_GloFile, FileMode.Create, FileAccess.Write);
      m_GloWriter = new StreamWriter(m_GloStream, Encoding.Unicode);

      m_SrcLang = srcLang;
      m_TrgLangs = trgLangs;

      string strHeader = m_SrcLang.LCID.ToString();
      for (int i = 0; i < m_TrgLangs.Count; i++)
      {
        strHeader = strHeader + "\t" + m_TrgLangs[i].LCID.ToString();
      }

      // WriteLine already ends the line, so the extra "\n" leaves an empty line after the header
      // and after each entry.
      m_GloWriter.WriteLine(strHeader + "\n");
      m_GloWriter.Flush();
    }

    private void LoadGlossary()
    {
      if (File.Exists(m_GloFile))
      {
        ISourceFileParser parser = new GLOSourceFileParser(m_GloFile, AddInComponent.StaticAppTools);
        // The first parsed language is the source column; the rest keep their file order as target
        // columns.
        m_SrcLang = new PLanguage(parser.Languages[0].LCID);

        m_TrgLangs = new List<PLanguage>();
        for (int i = 1; i < parser.Languages.Count; i++)
        {
          PLanguage lang = new PLanguage(parser.Languages[i].LCID);
          m_TrgLangs.Add(lang);
        }

        while (parser.MoveNext())
        {
          string srcStr = parser.Current.Strings[0];

          // Lines with an empty source are not indexed, so they can never be returned as
          // candidates.
          if (!string.IsNullOrEmpty(srcStr))
          {
            m_SrcHash.Add(srcStr.GetHashCode());
            m_LineItems.Add(parser.Current);
          }
        }

        // The writer is opened for append only after parsing, so new entries follow the loaded
        // lines without rewriting them.
        m_GloStream = new FileStream(m_GloFile, FileMode.Append, FileAccess.Write);
        m_GloWriter = new StreamWriter(m_GloStream, Encoding.Unicode);
      }
    }

    #endregion

    #region Public Methods and Properties

    /// <summary>
    /// Constructor
    /// </summary>
    public TMGlossaryStorage()
    {
      m_SrcHash = new List<int>();
      m_LineItems = new List<TranslationItem>();

      m_GlossaryTM = new PGlossaryTransMem();
    }

    /// <summary>
    /// Open and initialize the storage file to read
    /// </summary>
    /// <param name="tmPath">Path to the storage file</param>
    /// <returns>TRUE = Success, FALSE = Error</returns>
    public bool OpenGlossaryStorage(string tmPath, PLanguage srcLang, List<PLanguage> trgLangs)
    {
      if(string.IsNullOrEmpty(tmPath))
        throw new ArgumentNullException();

      // The file name is fixed, so each tmPath holds exactly one glossary.
      m_GloFile = Path.Combine(tmPath, m_FileName);
      if(!File.Exists(m_GloFile))
      {
        CreateGlossary(srcLang, trgLangs);
      }
      else
      {
        LoadGlossary();
      }

      // Always returns true; failures surface as exceptions from file access or parsing.
      return true;
    }

    /// <summary>
    /// Close storage file and clear the local vectors
    /// </summary>
    public void CloseGlossaryStorage()
    {
      if(m_GloWriter != null)
        m_GloWriter.Close();

      if(m_GloStream != null)
        m_GloStream.Close();
    }

    /// <summary>
    /// Calculate max string length difference depending on source and target lenght and match value
    /// </summary>
    /// <param name="minmatch">Matchvalue</param>
    private int CalcMaxLengthDiff(int minmatch)
    {
      // Mapping table for min matches to max length deviation
      // 30 -> 1000, 100 -> 200 (200 equals to 100)
      return 1000 - MulDiv(minmatch - 30, 800, 70);
    }

    /// <summary>
    /// Convert a string from the glossary file to a .NET string
    /// </summary>
    /// <param name="lineNo">Index of the stored line</param>
    /// <param name="columnNo">Index of the language column</param>
    /// <returns>The unescaped string</returns>
    private string GetStringFromLine(int lineNo, int columnNo)
    {
      // Loaded lines are unescaped by the parser and stored items are kept unescaped.
      return m_LineItems[lineNo].Strings[columnNo];
    }

    /// <summary>
    /// Get all matching candidates with the specified match rate
    /// </summary>
    /// <param name="searchString">string to search</param>
    /// <param name="minmatch">Minimum match percentage for the search</param>
    /// <param name="maxCount">Max. number of proposals to find</param>
    /// <param name="targetLang">Target language</param>
	public List<ITMCandidate> GetMatchingCandidates(string searchString, int minmatch, int maxCount, int targetLang)
	{
      List<ITMCandidate> candidates = new List<ITMCandidate>();
 
      return candidates;
	}

    /// <summary>
    /// Get all matching candidates with 100% match rate
    /// </summary>
    /// <param name="searchString">String to search</param>
    /// <param name="maxCount">Max. number of proposals to find</param>
    /// <param name="targetLang">Target language</param>
    public List<ITMCandidate> GetAutoTransCandidates(string searchString, int maxCount, int targetLang)
    {
      List<ITMCandidate> candidates = new List<ITMCandidate>();

      // Hash lookup only narrows the search; the string comparison below decides 100 versus 99,
      // because different strings can share a hash.
      int searchHash = searchString.GetHashCode();
      // If targetLang is not registered, targetIdx is -1 and no candidates are returned.
      int targetIdx = m_TrgLangs.FindIndex(obj => obj.LCID == targetLang);
      if (targetIdx < 0)
        return candidates;

      int offset = 0;

      // FindIndex resumes from offset, and offset++ moves past each hit, so every line with an
      // equal hash is visited once; maxCount does not limit the result.
      while ((offset = m_SrcHash.FindIndex(offset, obj => obj == searchHash)) >= 0)
      {
        ITMCandidate candidate = new TMCandidate();

        candidate.SrcString = GetStringFromLine(offset, 0);
        candidate.TrgString = GetStringFromLine(offset, targetIdx + 1);

        if (searchString == candidate.SrcString)
        {
          candidate.MatchRate = 100;
        }
        else
        {
          candidate.MatchRate = 99;
        }

        // Entries with no translation for this target language are skipped.
        if (!string.IsNullOrEmpty(candidate.TrgString))
        {
          candidates.Add(candidate);
        }

        offset++;
      }

      return candidates;
    }

    private void WriteTranslationItem(TranslationItem item)
    {
      // Every column goes through ConvertToEscSeq, which the glossary parser reverses on read.
      string line = EscapeString.ConvertToEscSeq(item.Strings[0]);

      for (int i = 1; i < item.Strings.Count; i++)
      {
        string replString = EscapeString.ConvertToEscSeq(item.Strings[i]);
        line = line + "\t" + replString;
      }

      m_GloWriter.WriteLine(line + "\n");
      m_GloWriter.Flush();
    }

    public void StoreTranslation(string srcStr, string trgStr, int srcLang, int trgLang)
    {
      TranslationItem item = new TranslationItem();

      item.AddString(srcStr);
      // Builds one column per registered target language in header order; only the column whose
      // LCID equals trgLang gets trgStr and the others stay empty. srcLang is not checked.
      for (int i = 0; i < m_TrgLangs.Count; i++)
      {
        if (trgLang == m_TrgLangs[i].LCID)
        {
          item.AddString(trgStr);
        }
        else
        {
          item.AddString(string.Empty);
        }
      }

      // Memory is updated before the file write, so a failed write leaves the entry searchable for
      // this session only.
      m_SrcHash.Add(srcStr.GetHashCode());
      m_LineItems.Add(item);

      WriteTranslationItem(item);
    }

    #endregion
  }
}
