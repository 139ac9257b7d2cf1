/*
 * Reads a .resx file into the base reader's tables. ScanResXStream parses the XML with
 * ResXResourceReader, converts each node through a fresh QUAROVIOTypeResolver, and records
 * comments, unresolved types and font mismatches as per-key issues. For a culture file such as
 * Form1.de.resx, InitSource also loads the neutral file. If the neutral file holds a >>$this.Type
 * entry, the culture values are laid over the neutral ones and the merged table is enumerated. The
 * constructor does all of this with the current directory moved to the file's folder, then
 * restores it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Xml;
using System.Xml.Linq;
using DnDotNet.ReflectionHelper;
using DotNetCoreSupport.Common;
using Pass.AddIn.Core;

namespace ResourceReaderWriter;

public class ResXReader : BaseResourceReader
{
    private string _BasePath;

    /// <summary>
    /// When set, entries that point to an external file (FileRef) are left out of the table.
    /// </summary>
    private bool _SkipReferencedResources;
    private Dictionary<string, object> _ResourceData;
    /// <summary>
    /// Values of the neutral file; filled only for culture files.
    /// </summary>
    private Dictionary<string, object> _BaseResourceData;
    private string _FilePath;

    public DotNetVersion TargetFramework { get; private set; }

    public override bool IsResX => true;

    public ResXReader(string sourcefile, Stream sourcestream)
        : this(sourcefile, sourcestream, null, false)
    {
    }

    /// <summary>
    /// base(1) passes an argument the base ignores. The base creates the empty issue and blob
    /// tables before InitSource runs.
    /// </summary>
    public ResXReader(string sourcefile, Stream sourcestream, string basepath, bool skipReferencedResources)
        : base(1)
    {
        _FilePath = sourcefile;
        _BasePath = basepath;
        _SkipReferencedResources = skipReferencedResources;
        var curdir = Directory.GetCurrentDirectory();
        try
        {
            // A path without a folder gives an empty or null directory, and the resulting
            // ArgumentException is rethrown. Any other failure is swallowed, leaving whatever
            // tables were filled so far.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(sourcefile));
            InitSource(sourcestream);
        }
        catch (ArgumentException)
        {
            throw;
        }
        catch (Exception)
        {
        }
        finally
        {
            Directory.SetCurrentDirectory(curdir);
        }
    }

    #region Private functions

    /// <summary>
    /// Takes the segment between the last two dots of the path. If the segment has two characters,
    /// or a hyphen at index 2, it is converted to a culture and that culture's name is returned.
    /// For example, "Form1.de-DE.resx" gives the segment "de-DE". Fewer than two dots, another
    /// segment shape, or a failed conversion give null.
    /// </summary>
    private string CheckSatelliteResX(string filename)
    {
        var index1 = filename.LastIndexOf('.');
        if (index1 < 1)
        {
            return null;
        }

        var index2 = filename.LastIndexOf('.', index1 - 1);
        if (index2 < 1)
        {
            return null;
        }

        var cultureString = filename.Substring(index2 + 1, index1 - index2 - 1);
        if (cultureString.Length == 2 || cultureString.Length > 2 && cultureString[2] == '-')
        {
            CultureInfo ci;
            try
            {
                ci = Pass.AddIn.Framework.CultureInfoLcidConversion.ConvertLcidToCultureInfo(cultureString);
            }
            catch
            {
                return null;
            }

            return ci.Name;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Removie the languag code or the locale code
    /// </summary>
    private string RemovePartFromName(string resname, string part)
    {
        // Only the last occurrence is cut, so "a.de.b.de.resx" minus ".de" gives "a.de.b.resx". If
        // the part is absent, the name is returned unchanged.
        var index = resname.LastIndexOf(part);
        if (index >= 0)
        {
            return resname.Substring(0, index) + resname.Substring(index + part.Length);
        }
        else
        {
            return resname;
        }
    }

    protected void InitSource(Stream source)
    {
        _Enumerator = null;
        // A null stream leaves the enumerator null.
        if (source == null)
        {
            return;
        }

        _ResourceData = new Dictionary<string, object>();
        ScanResXStream(source, _ResourceData);
        ///Treat language satellite resx files specially
        string culture = CheckSatelliteResX(_FilePath);
        // The neutral file is looked for next to the culture file and then one folder up. For
        // example, "x\de\Form1.de.resx" tries "x\de\Form1.resx" and then "x\Form1.resx".
        if (culture != null)
        {
            string filename = RemovePartFromName(_FilePath, "." + culture);
            if (!File.Exists(filename))
            {
                string tempfilename = Path.GetFileName(filename);
                string satellitefolder = Path.GetDirectoryName(filename);
                satellitefolder = Path.GetDirectoryName(satellitefolder);
                filename = satellitefolder != null ? Path.Combine(satellitefolder, tempfilename) : null;
            }

            if (filename != null && File.Exists(filename))
            {
                FileStream fs = new FileStream(filename, FileMode.Open,
                    FileAccess.Read);
                var rbuffer = new byte[fs.Length];
                fs.Read(rbuffer, 0, (int)fs.Length);
                fs.Close();
                MemoryStream ms = new MemoryStream(rbuffer);
                _BaseResourceData = new Dictionary<string, object>();
                ScanResXStream(ms, _BaseResourceData);
                // The merge happens only when the neutral file has a >>$this.Type entry; otherwise
                // the culture file's own values are enumerated alone. Culture values overwrite
                // neutral values with the same key.
                if (_BaseResourceData.ContainsKey(">>$this.Type"))
                {
                    foreach (var kvp in _ResourceData)
                    {
                        if (_BaseResourceData.ContainsKey(kvp.Key))
                        {
                            _BaseResourceData[kvp.Key] = kvp.Value;
                        }
                        else
                        {
                            _BaseResourceData.Add(kvp.Key, kvp.Value);
                        }
                    }

                    _Enumerator = _BaseResourceData.GetEnumerator();
                    return;
                }
            }
        }

        _Enumerator = _ResourceData.GetEnumerator();
    }

    private void AddReadingIssue(string key, ReadingIssue issue)
    {
        // The first issue stored for a key wins, and later ones for that key are dropped.
        if (!_ReadingIssues.ContainsKey(key))
        {
            _ReadingIssues.Add(key, issue);
        }
    }

    /// <summary>
    /// Quotes a value for XPath, which has no escape sequences. It uses single quotes when
    /// possible, else double quotes, else a concat() that splices each single quote in as a
    /// double-quoted piece. Example: a'b"c becomes concat('a',"'",'b"c').
    /// </summary>
    private static string XPathLiteral(string value)
    {
        if (!value.Contains("'"))
        {
            return "'" + value + "'";
        }

        if (!value.Contains("\""))
        {
            return "\"" + value + "\"";
        }

        return "concat('" + value.Replace("'", "',\"'\",'") + "')";
    }

    private void ScanResXStream(Stream source, Dictionary<string, object> resourceData)
    {
        XmlDocument xmldoc = null;
        List<string> metaentrynames = null;

        // The stream is parsed three times: as XDocument, as XmlDocument for the metadata names,
        // and by ResXResourceReader. It must therefore be seekable, and each later pass rewinds
        // first.
        var doc = XDocument.Load(source, LoadOptions.PreserveWhitespace);
        try
        {
            source.Seek(0, SeekOrigin.Begin);
            xmldoc = new XmlDocument();
            xmldoc.Load(source);
            // Metadata names are collected so those entries are skipped during enumeration. If
            // this pass fails, metaentrynames stays null and nothing is skipped.
            var nl = xmldoc.SelectNodes("/child::root/child::metadata/@name");
            if (nl != null)
            {
                metaentrynames = new List<string>();
                foreach (XmlNode xn in nl)
                {
                    metaentrynames.Add(xn.InnerText);
                }
            }
        }
        catch (Exception)
        {
        }

        source.Seek(0, SeekOrigin.Begin);
        string lastResourceTypeIssue = null;
        ResXResourceReader rr = null;
        try
        {
            if (doc.Document != null)
            {
                var text = doc.Document.ToString();
                // A document with this marker ends the scan with a log entry and adds no
                // resources.
                if (text.Contains(", Version=7.0.5000.0, ")
                    && text.Contains(", System.CF."))
                {
                    GlobalParseData.Singleton().AppTools.WriteLog("Compact Framework 1.1 resx files are not supported",
                        ATLogType.ERROR);
                    return;
                }
            }

            ///We need to create a new type resolver for each access. No talk trough simple readers.
            var typeresolver = new QUAROVIOTypeResolver(ref lastResourceTypeIssue);

            rr = new ResXResourceReader(source, typeresolver);
            // With UseResXDataNodes the enumerator yields unconverted nodes. Each node is
            // converted below with the resolver, so a failed conversion affects only that entry.
            rr.UseResXDataNodes = true;
            if (_BasePath != null)
            {
                rr.BasePath = _BasePath;
            }

            source.Seek(0, SeekOrigin.Begin);
            var curdir = Environment.CurrentDirectory;
            IDictionaryEnumerator d = null;
            try
            {
                ///Must go back to the dir of the resx file since basepath might be relative
                Environment.CurrentDirectory = Path.GetDirectoryName(_FilePath);
                d = rr.GetEnumerator();
                ///restore the dir immedeatelu 
            }
            finally
            {
                Environment.CurrentDirectory = curdir;
            }

            while (d.MoveNext())
            {
                var resnode = d.Value as ResXDataNode;
                if (resnode.FileRef != null && _SkipReferencedResources)
                {
                    continue;
                }

                if (metaentrynames != null)
                {
                    if (metaentrynames.Contains(resnode.Name))
                    {
                        continue;
                    }
                }

                object data = null;
                try
                {
                    data = resnode.GetValue(typeresolver);
                }
                catch (Exception)
                {
                    // When conversion throws, the unconverted node itself is kept as the value.
                    data = d.Value;
                }
                // This is the name the resolver most recently failed to resolve.
                lastResourceTypeIssue = typeresolver.ReadingIssue;

                // A value whose type could not be resolved stays the unconverted node.
                if ((data == null || data == d.Value) && lastResourceTypeIssue != null)
                {
                    AddReadingIssue(d.Key as string,
                        new ReadingIssue(ReadingIssueType.MissingType, lastResourceTypeIssue));
                }

                // Null values are left out of the table, but any issue already recorded for them
                // stays.
                if (data == null)
                {
                    continue;
                }

                // A non-empty comment is stored as a Comment issue for GetComment. A key that
                // already has a MissingType issue keeps that issue instead.
                if (resnode.Comment is not null and not "")
                {
                    AddReadingIssue(d.Key as string,
                        new ReadingIssue(ReadingIssueType.Comment, resnode.Comment));
                }

                if (xmldoc != null)
                {
                    var xpath = "/descendant::*[@name=" + XPathLiteral(d.Key?.ToString() ?? "") + "]/value";
                    // For fonts, the XML text up to and including its first comma must appear in
                    // the converted font's ToString; for example, "Foo," from "Foo, 8pt".
                    // Otherwise a MissingFont issue with the full XML text is recorded.
                    if (data.GetType().AssemblyQualifiedName.StartsWith("System.Drawing.Font, "))
                    {
                        var n = xmldoc.SelectSingleNode(xpath);
                        if (n != null && n.InnerText != null)
                        {
                            var p = n.InnerText.IndexOf(',');
                            if (p > 0)
                            {
                                if (!data.ToString().Contains(n.InnerText.Substring(0, p + 1)))
                                {
                                    AddReadingIssue(d.Key as string,
                                        new ReadingIssue(ReadingIssueType.MissingFont, n.InnerText));
                                }
                            }
                        }
                    }
                }

                if (doc != null)
                {
                    // Entries named ">>...Type" keep the raw text of the first data element with
                    // that name instead of the converted object.
                    if (d.Key is string enumeratorKey && enumeratorKey.StartsWith(">>") &&
                        enumeratorKey.EndsWith(".Type") &&
                        doc.Root != null)
                    {
                        var dataEl = doc.Root.Elements("data").FirstOrDefault(x => (string)x.Attribute("name") == enumeratorKey);
                        if (dataEl != null)
                        {
                            var valueEl = dataEl.Element("value");
                            if (valueEl != null)
                            {
                                data = valueEl.Value;
                            }
                        }
                    }
                }
                // A repeated key makes Add throw, which ends the scan; the exception is caught by
                // the constructor's catch.
                resourceData.Add(d.Key.ToString(), data);
            }
        }
        finally
        {
            rr?.Close();
        }
    }

    #endregion
}
