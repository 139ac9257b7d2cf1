/*
 * Maps numeric locale ids to the language pairs a remote translation memory offers, and picks the
 * best pair for a request. LanguagePairs is filled from a memory's source and target languages,
 * and FindMatchingLanguagePair ranks entries as exact or compatible using IsCompatibleLanguage's
 * LCID rules.
 */
using Com.Idiominc.Webservices.Client.Linguistic;
using Com.Idiominc.Webservices.Client.Tm;
using System.Collections.Generic;

namespace TelmeTo.Translation
{
  /// <summary>
  /// Pairs two numeric language ids with the service's language objects, which stay null unless set
  /// after construction.
  /// </summary>
  public class LanguagePair
  {
    public int SourceLangID { get; set; }
    public int TargetLangID { get; set; }

    public WSLanguage WSSourceLanguage;
    public WSLanguage WSTargetLanguage;

    public LanguagePair(int srcID, int trgID)
    {
      SourceLangID = srcID;
      TargetLangID = trgID;
      WSSourceLanguage = null;
      WSTargetLanguage = null;
    }

    public bool Matches(LanguagePair lp)
    {
      return IsCompatibleLanguage(SourceLangID, lp.SourceLangID) && IsCompatibleLanguage(TargetLangID, lp.TargetLangID);
    }

    /// <summary>
    /// Equal ids match. Otherwise the primary languages must agree, primary 4 never matches across
    /// sublanguages, and one side must be sublanguage-neutral. For example, 0x0409 and 0x0009 match
    /// (sublanguages 1 and 0), but 0x0409 and 0x0809 (1 and 2) do not.
    /// </summary>
    public static bool IsCompatibleLanguage(int lcid1, int lcid2)
    {
      // Identical - OK
      if (lcid1 == lcid2)
        return true;      

      // Primary Language different? Not OK
      if (PRIMARYLANGID(lcid1) != PRIMARYLANGID(lcid2))
        return false;

      // Chinese? Not OK
      if (PRIMARYLANGID(lcid1) == 4)
        return false;

      // One sublanguage neutral? OK
      if (SUBLANGID(lcid1) == 0 || SUBLANGID(lcid2) == 0)
        return true;

      // Not OK
      return false;
    }

    /// <summary>
    /// The low ten bits of an LCID hold the primary language.
    /// </summary>
    static int PRIMARYLANGID(int lcid)
    {
      return lcid & 0x3FF;
    }

    /// <summary>
    /// Bits 10 to 15 hold the sublanguage; 0x0809 gives 2.
    /// </summary>
    static int SUBLANGID(int lcid)
    {
      return (lcid & 0xFFFF) >> 10;
    }
  }

  public class LanguagePairs : List<LanguagePair>
  {
    /// <summary>
    /// Appends one pair per source and target combination. A null memory adds nothing and ids that
    /// do not parse as integers are skipped. Nothing is cleared, so calling this twice duplicates
    /// entries.
    /// </summary>
    public void UpdateFromTM(WSTm tm)
    {
      if (tm == null)
        return;

      foreach (var src in tm.getSourceLanguages)
      {
        foreach (var trg in tm.getSourceTargetLanguages(src))
        {
          int srcid = 0, trgid = 0;
          if (int.TryParse(src.getId, out srcid) && int.TryParse(trg.getId, out trgid))
          {
            var Pair = new LanguagePair(srcid, trgid);
            Pair.WSSourceLanguage = src;
            Pair.WSTargetLanguage = trg;
            Add(Pair);
          }
        }
      }
    }

    /// <summary>
    /// Scores each entry 2 for identical ids and 1 for compatible ones, and returns null if nothing
    /// scores. The strict comparison keeps the first entry with the best score, yet a later exact
    /// match still replaces an earlier partial one.
    /// </summary>
    public LanguagePair FindMatchingLanguagePair(LanguagePair pair)
    {
      var match = (LanguagePair)null;
      int highest = 0;
      foreach (var p in this)
      {
        int score = 0;
        if (pair.SourceLangID == p.SourceLangID && pair.TargetLangID == p.TargetLangID)
          score = 2;  // exact match
        else if (p.Matches(pair))
          score = 1;  // partial match
        if (score > highest)
        {
          highest = score;
          match = p;
        }
      }
      return match;
    }
  }
}
