// Stand-in for the TM server's web-services client (Com.Idiominc.Webservices.Client.Tm): translation memories
// kept in the local store, one file each (tm/<name>.txt): a description line, a line of language pairs
// ("1033>1031 1033>1036"), then one unit a line: source LCID, target LCID, source text, target text (tab-separated).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Com.Idiominc.Webservices.Client.Linguistic;

namespace Com.Idiominc.Webservices.Client.Tm
{
    public class WSTmManager
    {
        readonly WSContext _ctx;
        internal WSTmManager(WSContext ctx) { _ctx = ctx; }

        /// <summary>The memory of that name, null if there is none.</summary>
        public WSTm getTm(string name)
        {
            return File.Exists(_ctx.PathOf("tm", name)) ? new WSTm(_ctx.PathOf("tm", name), name) : null;
        }

        public WSTm[] getAllTms()
        {
            return _ctx.Names("tm").Select(n => getTm(n)).ToArray();
        }
    }

    public class WSTmHit
    {
        public string getSource { get; internal set; }
        public string getTarget { get; internal set; }
        public double getScore { get; internal set; }
    }

    public class WSTm : WSObject
    {
        readonly string _path;

        internal WSTm(string path, string name) : base(name)
        {
            _path = path;
        }

        string[] Lines { get { return File.ReadAllLines(_path); } }

        public string getName { get { return getId; } }
        public string getDescription { get { return Lines.FirstOrDefault() ?? ""; } }

        IEnumerable<int[]> Pairs
        {
            get
            {
                string[] lines = Lines;
                if (lines.Length < 2)
                    yield break;
                foreach (string p in lines[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] l = p.Split('>');
                    yield return new[] { int.Parse(l[0]), int.Parse(l[1]) };
                }
            }
        }

        public WSLanguage[] getSourceLanguages
        {
            get { return Pairs.Select(p => p[0]).Distinct().Select(l => new WSLanguage(l)).ToArray(); }
        }

        public WSLanguage[] getSourceTargetLanguages(WSLanguage source)
        {
            return Pairs.Where(p => p[0] == source.LCID).Select(p => new WSLanguage(p[1])).ToArray();
        }

        IEnumerable<string[]> Units(WSLanguage src, WSLanguage trg)
        {
            foreach (string line in Lines.Skip(2))
            {
                string[] f = line.Split('\t');
                if (f.Length == 4 && f[0] == src.getId && f[1] == trg.getId)
                    yield return new[] { f[2], f[3] };
            }
        }

        /// <summary>Units whose source is at least minScore percent like the text (100 = the same text), best first.</summary>
        public WSTmHit[] lookup(string text, WSLanguage src, WSLanguage trg, double minScore, bool includeTags)
        {
            return Units(src, trg).Select(u => new WSTmHit { getSource = u[0], getTarget = u[1], getScore = Similarity(text, u[0]) })
                .Where(h => h.getScore >= minScore).OrderByDescending(h => h.getScore).ToArray();
        }

        /// <summary>Units whose source holds the share of the text's words given by minScore, best first.</summary>
        public WSTmHit[] lookupConcordance(string text, WSLanguage src, WSLanguage trg, double minScore)
        {
            string[] words = Words(text);
            if (words.Length == 0)
                return new WSTmHit[0];
            return Units(src, trg).Select(u => new WSTmHit
            {
                getSource = u[0], getTarget = u[1],
                getScore = 100.0 * words.Count(w => Words(u[0]).Contains(w)) / words.Length
            }).Where(h => h.getScore >= minScore).OrderByDescending(h => h.getScore).ToArray();
        }

        public void insert(string source, string target, WSLanguage src, WSLanguage trg)
        {
            File.AppendAllText(_path, string.Join("\t", src.getId, trg.getId, source, target) + Environment.NewLine);
        }

        static string[] Words(string s)
        {
            return s.ToLowerInvariant().Split(new[] { ' ', '\t', '.', ',', ';', ':', '!', '?', '(', ')', '"' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>100 less the edit distance in percent of the longer text.</summary>
        static double Similarity(string a, string b)
        {
            if (a == b)
                return 100.0;
            int[,] d = new int[a.Length + 1, b.Length + 1];
            for (int i = 0; i <= a.Length; i++) d[i, 0] = i;
            for (int j = 0; j <= b.Length; j++) d[0, j] = j;
            for (int i = 1; i <= a.Length; i++)
                for (int j = 1; j <= b.Length; j++)
                    d[i, j] = Math.Min(Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + (a[i - 1] == b[j - 1] ? 0 : 1));
            return Math.Min(99.0, 100.0 * (1.0 - (double)d[a.Length, b.Length] / Math.Max(a.Length, b.Length)));
        }
    }
}
