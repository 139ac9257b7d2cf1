/*
 * Holds the rules for how files referenced by a source are handled and converts them to and from
 * line-based storage strings. Handling is either copying or embedding as a resource. FileHandling
 * is one mode plus a resource tag, FileHandlingItem pairs it with wildcard file specs, and
 * FileHandlingOptions is an ordered list of such items that GetFileHandling searches from first to
 * last. AdditionalFileOptions keeps a separate list of named extra files, each with its own
 * handling and a subfolder flag. Each ReadStorageString clears its list first and skips malformed
 * lines, so reading replaces entries rather than merging them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;


namespace BriteTia
{
    // defines how files referenced by the sources are handled
    public class FileHandling
    {
        public FileHandlingMode Mode { get; set; }
        public QuarovioResourceTag ResType { get; set; }
        public FileHandling(FileHandlingMode mode)
        {
            Mode = mode;
            ResType = new QuarovioResourceTag("");
        }
        public FileHandling(FileHandlingMode mode, string resname)
        {
            Mode = mode;
            ResType = new QuarovioResourceTag(resname);
        }
        public FileHandling(FileHandlingMode mode, int resname)
        {
            Mode = mode;
            ResType = new QuarovioResourceTag(resname);
        }

        /// <summary>
        /// Parses "mode" or "mode:resource", where mode is the integer value of FileHandlingMode.
        /// Any integer is cast as is. It returns false only when the mode part is not an integer,
        /// and in that case Mode is left untouched.
        /// </summary>
        public bool ReadStorageString(string storage)

        {
            string modePart, resPart;
            // Splits at the first colon, so a resource name may itself contain colons.
            int pos =storage.IndexOf(':');
            if (pos < 0)
            {
                modePart = storage;
                resPart = "";
            }
            else
            {
                modePart = storage.Substring(0, pos);
                resPart = storage.Substring(pos + 1);
            }

            int modeNumber;

            if (int.TryParse(modePart, out modeNumber) == false)
            { 
                return false;
            }

            Mode = (FileHandlingMode)modeNumber;

            // The resource part is read only for Embed; for other modes it is ignored and ResType
            // keeps its previous name.
            if (Mode == FileHandlingMode.Embed)
            {
                // A leading '#' marks a numeric name, so "#23" sets Name to the int 23. If the
                // digits do not parse, Name is left unchanged. A lone "#" has length 1 and is
                // stored as the string "#".
                if (resPart.Length > 1 && resPart[0] == '#')
                {
                    int resNumber;
                    if (int.TryParse(resPart.Substring(1), out resNumber))
                    {
                        ResType.Name = resNumber;
                    }
                }
                else
                {
                    ResType.Name = resPart;
                }
            }

            return true;
        }

        /// <summary>
        /// Writes the mode number, and for Embed adds ':' plus the resource name. Int names get a
        /// '#' prefix so ReadStorageString turns them back into numbers; name 23 gives
        /// "&lt;mode&gt;:#23".
        /// </summary>
        public string GetStorageString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append((int)Mode);

            if (Mode == FileHandlingMode.Embed)
            {
                sb.Append(':');
                if (ResType.Name is int)
                {
                    sb.Append("#");
                    sb.Append((int)ResType.Name);
                }
                else
                {
                    sb.Append(ResType.ToString());
                }

            }
            return sb.ToString();
        }

    }


    public class FileHandlingItem
    {

        /// <summary>
        /// Wildcard patterns, joined with ';' in storage; '*' matches any run of characters and '?'
        /// matches exactly one.
        /// </summary>
        public List<string> FileSpecs = new List<string> ();

        public FileHandling Handling = new FileHandling(FileHandlingMode.Copy);

        public string FilesSpecsAsString()
        {
            return String.Join(";", FileSpecs.ToArray());
        }

        /// <summary>
        /// Replaces the whole list. An empty string yields one empty spec, which matches only an
        /// empty file name.
        /// </summary>
        public void SetFileSpecs(string specstring)
        {
            string[] ar = specstring.Split(new char[] {';'});
            FileSpecs = new List<string>(ar);

        }

        public bool MatchesSpecs(string filename)
        {
            foreach (string spec in FileSpecs)
            {
                // Each spec becomes an anchored regex: "*.png" is escaped to "\*\.png" and
                // rewritten to "^.*\.png$". Matching is case-sensitive and must cover the whole
                // string passed in.
                Regex r = new Regex("^" + Regex.Escape(spec).Replace(@"\*", ".*").Replace(@"\?", ".") + "$");
                if (r.IsMatch(filename))
                {
                    return true;
                    
                }
            }

            return false;

        }
    }


    public class FileHandlingOptions : List<FileHandlingItem>
    {
        public FileHandlingOptions()
        {

        }
        public FileHandlingOptions(string storage)
        {
            ReadStorageString(storage);
        }

        /// <summary>
        /// Replaces all items with a single rule that embeds common image types under the numeric
        /// resource name 234.
        /// </summary>
        public void MakeDefaults()
        {
            this.Clear();

            FileHandlingItem item = new FileHandlingItem();

            item.FileSpecs = new List<string>();
            item.FileSpecs.Add("*.png");
            item.FileSpecs.Add("*.jpg");
            item.FileSpecs.Add("*.jpeg");
            item.FileSpecs.Add("*.gif");

            item.Handling = new FileHandling(FileHandlingMode.Embed, 234);

            this.Add(item);

        }

        /// <summary>
        /// Each '\n'-separated line has the form "spec;spec=handling" and is split at the first
        /// '='. Lines without '=' are dropped, and so are lines whose handling part has a
        /// non-integer mode.
        /// </summary>
        public void ReadStorageString(string storage)
        {
            this.Clear();

            string[] chunks = storage.Split(new char[] { '\n' });
            foreach (string s in chunks)
            {
                int pos = s.IndexOf('=');
                if (pos >= 0)
                {
                    string[] specs = s.Substring(0, pos).Split(new char[] { ';' });
                    if (specs.Length == 0)
                        continue;

                    FileHandlingItem item = new FileHandlingItem();

                    if (item.Handling.ReadStorageString(s.Substring(pos + 1)))
                    {
                        item.FileSpecs = new List<string>(specs);
                        this.Add(item);
                    }
                }
            }
        }

        public string GetStorageString()
        {
            StringBuilder sb = new StringBuilder();

            foreach (FileHandlingItem item in this)
            {
                sb.Append(String.Join(";", item.FileSpecs.ToArray()));
                sb.Append('=');
                sb.Append(item.Handling.GetStorageString());
                sb.Append('\n');

            }
            return sb.ToString();
        }

        /// <summary>
        /// .glo and .lng files (compared case-insensitively) are always embedded with an empty
        /// resource name, ahead of any configured rule. Otherwise the first item in list order
        /// whose specs match wins, and its own FileHandling instance is returned, so changing the
        /// result changes the stored rule. With no match, a new Copy handling is returned.
        /// </summary>
        public FileHandling GetFileHandling(string filename)
        {

            string ext = Path.GetExtension(filename).ToLower();
            if (ext == ".glo" || ext == ".lng")
                return new FileHandling(FileHandlingMode.Embed);

            foreach (FileHandlingItem item in this)
            {
                if (item.MatchesSpecs(filename))
                {
                    return item.Handling;
                }
            }

            return new FileHandling(FileHandlingMode.Copy);
        }
    }


    // Additional files
    public class AdditionalFile
    {
        public string FileName;
        public bool IncludeSubFolders { get; set; }
        public FileHandling Handling = new FileHandling(FileHandlingMode.Copy);
        public AdditionalFile()
        {
            IncludeSubFolders = false;
        }
    }

    public class AdditionalFileOptions : List<AdditionalFile>
    {

        /// <summary>
        /// Lines take the form "name[:flags]=handling", and the flag text only needs to contain
        /// "recursive". The flags follow the last colon, unless that text holds a path separator,
        /// so a drive path keeps its colon.
        /// </summary>
        public void ReadStorageString(string storage)
        {
            this.Clear();
            string[] chunks = storage.Split(new char[] { '\n' });
            foreach (string s in chunks)
            {
                int pos = s.IndexOf('=');
                if (pos >= 0)
                {
                    string fname = s.Substring(0, pos);

                    bool incSubFolders = false;

                    // Example: in "C:\docs\a.htm" the last colon is followed by '\', so no flags
                    // are split off. "C:\docs:recursive" gives the name "C:\docs" with subfolders
                    // on.
                    int pos2 = fname.LastIndexOf(":");
                    if (pos2 >= 0 && fname.IndexOfAny(new char[] { '\\', '/' }, pos2) < 0)
                    {
                        string flags = fname.Substring(pos2 + 1);
                        fname = fname.Substring(0, pos2);
                        if (flags.IndexOf("recursive") >= 0)
                        {
                            incSubFolders = true;
                        }
                    }



                    AdditionalFile item = new AdditionalFile();

                    // An item is added only if its handling part parses; otherwise the line is
                    // dropped along with its name and flag.
                    if (item.Handling.ReadStorageString(s.Substring(pos + 1)))
                    {
                        item.FileName = fname;
                        item.IncludeSubFolders = incSubFolders;
                        this.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Writes one "name[:recursive]=handling" line per item, in the form ReadStorageString
        /// expects.
        /// </summary>
        public string GetStorageString()
        {
            StringBuilder sb = new StringBuilder();

            foreach (AdditionalFile item in this)
            {
                sb.Append(item.FileName);
                if (item.IncludeSubFolders)
                {
                    sb.Append(":recursive");
                }
                sb.Append('=');
                sb.Append(item.Handling.GetStorageString());
                sb.Append('\n');

            }
            return sb.ToString();
        }
    }

}
