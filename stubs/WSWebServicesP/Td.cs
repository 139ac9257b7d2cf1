// Stand-in for the TM server's web-services client (Com.Idiominc.Webservices.Client.Td): term databases kept in
// the local store, one file each (td/<name>.txt): a description line, then one entry a line, its terms
// tab-separated, each "LCID=text" ("LCID?=text" for a proposed term).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Com.Idiominc.Webservices.Client.Linguistic;
using Com.Idiominc.Webservices.Data;

namespace Com.Idiominc.Webservices.Data
{
    public enum TdWSTdValidationStatus
    {
        TD_STATUS_APPROVED,
        TD_STATUS_DEPRECATED,
        TD_STATUS_LEGAL,
        TD_STATUS_PREFERRED,
        TD_STATUS_REGULATED,
        TD_STATUS_REJECTED,
        TD_STATUS_SUGGESTED,
        TD_STATUS_STANDARDIZED,
        TD_STATUS_SUPERSEDED,
    }
}

namespace Com.Idiominc.Webservices.Client.Td
{
    public class WSTdManager
    {
        readonly WSContext _ctx;
        internal WSTdManager(WSContext ctx) { _ctx = ctx; }

        /// <summary>The term database of that name, null if there is none.</summary>
        public WSTd getTd(string name)
        {
            return File.Exists(_ctx.PathOf("td", name)) ? new WSTd(_ctx.PathOf("td", name), name) : null;
        }

        public WSTd[] getTds()
        {
            return _ctx.Names("td").Select(n => getTd(n)).ToArray();
        }
    }

    public class WSTd : WSObject
    {
        readonly string _path;

        internal WSTd(string path, string name) : base(name)
        {
            _path = path;
        }

        public string getName { get { return getId; } }
        public string getDescription { get { return File.ReadLines(_path).FirstOrDefault() ?? ""; } }

        internal List<WSTdEntry> Entries()
        {
            var entries = new List<WSTdEntry>();
            foreach (string line in File.ReadAllLines(_path).Skip(1))
            {
                var entry = new WSTdEntry(this, (entries.Count + 1).ToString());
                foreach (string field in line.Split(new[] { '\t' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = field.IndexOf('=');
                    bool proposed = eq > 0 && field[eq - 1] == '?';
                    entry.Terms.Add(new WSTdTerm(entry, new WSLanguage(int.Parse(field.Substring(0, proposed ? eq - 1 : eq))), field.Substring(eq + 1),
                        proposed ? TdWSTdValidationStatus.TD_STATUS_SUGGESTED : TdWSTdValidationStatus.TD_STATUS_APPROVED));
                }
                entries.Add(entry);
            }
            return entries;
        }

        internal void Save(WSTdEntry entry)
        {
            var lines = File.ReadAllLines(_path).ToList();
            string line = string.Join("\t", entry.Terms.Select(t => t.getLanguage.getId +
                (t.getTdValidationStatus == TdWSTdValidationStatus.TD_STATUS_SUGGESTED ? "?=" : "=") + t.getText));
            int index = int.Parse(entry.getId);
            if (index < lines.Count)
                lines[index] = line;
            else
                lines.Add(line);
            File.WriteAllLines(_path, lines);
        }

        /// <summary>For each source-language term found in the text: [source term, target term], once per target term.</summary>
        public WSTdTerm[][] findTerms(string text, WSLanguage src, WSLanguage trg)
        {
            var hits = new List<WSTdTerm[]>();
            foreach (WSTdEntry entry in Entries())
                foreach (WSTdTerm s in entry.Terms.Where(t => t.getLanguage.getId == src.getId))
                    if (text.IndexOf(s.getText, StringComparison.InvariantCultureIgnoreCase) >= 0)
                        foreach (WSTdTerm t in s.getCorrespondingTermsIn(trg))
                            hits.Add(new[] { s, t });
            return hits.ToArray();
        }

        /// <summary>The source-language terms that hold the text.</summary>
        public WSTdTerm[] lookup(string text, WSLanguage src, WSLanguage trg)
        {
            return Entries().SelectMany(e => e.Terms).Where(t => t.getLanguage.getId == src.getId &&
                t.getText.IndexOf(text, StringComparison.InvariantCultureIgnoreCase) >= 0).ToArray();
        }

        /// <summary>A new entry; it is stored with its first proposed term.</summary>
        public WSTdEntry createTdEntry()
        {
            return new WSTdEntry(this, (File.ReadAllLines(_path).Length).ToString());
        }
    }

    public class WSTdEntry : WSObject
    {
        readonly WSTd _td;
        internal List<WSTdTerm> Terms { get; } = new List<WSTdTerm>();

        internal WSTdEntry(WSTd td, string id) : base(id)
        {
            _td = td;
        }

        public WSTdTerm[] getTerms { get { return Terms.ToArray(); } }

        /// <summary>Name/value pairs, one after the other (the store keeps none).</summary>
        public string[] getAttributes { get { return new string[0]; } }

        public void proposeTerm(string text, WSLanguage language, string comment)
        {
            Terms.Add(new WSTdTerm(this, language, text, TdWSTdValidationStatus.TD_STATUS_SUGGESTED));
            _td.Save(this);
        }
    }

    public class WSTdTerm : WSObject
    {
        readonly WSTdEntry _entry;

        internal WSTdTerm(WSTdEntry entry, WSLanguage language, string text, TdWSTdValidationStatus status) : base(entry.getId + "/" + entry.Terms.Count)
        {
            _entry = entry;
            getLanguage = language;
            getText = text;
            getTdValidationStatus = status;
        }

        public string getText { get; private set; }
        public WSLanguage getLanguage { get; private set; }
        public TdWSTdValidationStatus getTdValidationStatus { get; private set; }
        public string[] getAttributes { get { return new string[0]; } }

        public WSTdEntry getEntry() { return _entry; }

        public WSTdTerm[] getCorrespondingTermsIn(WSLanguage language)
        {
            return _entry.Terms.Where(t => t.getLanguage.getId == language.getId).ToArray();
        }
    }
}
