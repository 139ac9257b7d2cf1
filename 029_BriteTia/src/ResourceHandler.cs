/*
 * Moves the text segments and meta tags of a parsed HTML document into the add-in framework as
 * tokens and JavaScript resources. On export it writes the edited text back into the parser and
 * saves the result. HandleData walks every HtmlParser segment in order. Plain text becomes a text
 * token. Script bodies become JavaScript resources, either at once or, when a custom file is
 * given, after the loop. HandleMetaData does the same for meta tags that carry both a name and a
 * content attribute, and it skips repeated names. On export both methods overwrite segment text or
 * attribute values of the shared parser in place, and HandleData ends by writing the parser's
 * document to a temporary target file.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Pass.AddIn.Core;
using Pass.HtmlEditor;
using System.IO;

using System.Reflection;
using System.Globalization;
using Pass.AddIn.Framework;
using PassLib.Io.Img;

using BriteTia.Components;

namespace BriteTia
{
    class ResourceHandler
    {
        /// <summary>
        /// The parser is shared with the caller: segments are read from it, and edited text is
        /// written back into it.
        /// </summary>
        private HtmlParser _parser = null;

        public ResourceHandler(HtmlParser parser)
        {
            _parser = parser;
        }

        /// <summary>
        /// Wraps one script body in a UTF-8 buffer that starts with the byte order mark and
        /// registers it as a JavaScript sub-resource named "Script." plus id. On export it reads
        /// the buffer back into segment tokennum. The data object is created and destroyed within
        /// this call.
        /// </summary>
        protected void HandleScriptResource(string script, string id, CPAIResource rscParent, enmParsingTypes action, int tokennum)
        {
            UTF8Encoding encoding = new UTF8Encoding(true);
            // UTF8Encoding(true) gives the 3-byte UTF-8 mark, and the script bytes are appended
            // after it, so for "a=1;" the buffer is 3 + 4 = 7 bytes.
            byte[] preamble = encoding.GetPreamble();
            int offset = preamble.Length;
            
            byte[] scriptparse = encoding.GetBytes(script);

            Array.Resize(ref preamble, preamble.Length + scriptparse.Length);
            Array.Copy(scriptparse, 0, preamble, offset, scriptparse.Length);

            CPAIResData data = rscParent.CreateResData(preamble,preamble.Length,true);
            CPAIResource res = rscParent.HandleInternalSubResource("JavaScript", "Script." + id, data);
            res.SetProperty(enmResourceProperties.rpDefinedInFileType, "HTML Parser:js");

            if (action == enmParsingTypes.ptExport)
            {
                preamble = data.GetMem();
                // Drops the first 3 bytes, the length of the mark written above, before decoding
                // the returned buffer.
                byte[] strip = new byte[preamble.Length - 3];
                Array.Copy(preamble, 3, strip, 0, preamble.Length - 3);
                string strscript = System.Text.Encoding.UTF8.GetString(strip);
                _parser.SetSegmentText(tokennum, strscript);
            }

            rscParent.DestroyResData(data);
        }

        public void HandleData(CPAIResource resource, enmParsingTypes action, CPAIListInfo listinfo, string targetfile, CPAICustomFile customFile)
        {
            // The code page is used only on export, as the lowest-priority choice of saving
            // encoding.
            int cp = listinfo.CodePage2;

            TargetOptions targetOption = null;
            if (customFile != null)
            {
                // Target options exist only for custom files, so without one the HTML encoding
                // override below never applies.
                targetOption = new TargetOptions(new SourceOptions(customFile), customFile);
            }

            try
            {
                Encoding savingEncoding = null;
                EntityConverter cnv = null;
                Dictionary<int, string> cachedScripts = new Dictionary<int, string>();
                if (action == enmParsingTypes.ptExport)
                {
                    // Saving encoding, lowest priority first: the list's code page, then the
                    // source file's own encoding if it is UTF-16, UTF-16 big endian or UTF-8, then
                    // an explicit HTML encoding when the target options say not to use the source
                    // encoding. The converter is built only on export, so cnv stays null on
                    // import.
                    savingEncoding = Encoding.GetEncoding(cp);
                    if (_parser.SourceFileEncoding == Encoding.Unicode || _parser.SourceFileEncoding == Encoding.UTF8 || _parser.SourceFileEncoding == Encoding.BigEndianUnicode)
                    {
                        savingEncoding = _parser.SourceFileEncoding;
                    }
                    if (targetOption != null && targetOption.HTMLOptions != null && !targetOption.HTMLOptions.UseSourceEncoding)
                    {
                        savingEncoding = Encoding.GetEncoding(targetOption.HTMLOptions.htmlEncoding);
                    }
                    cnv = new EntityConverter(savingEncoding);
                }

                for (int i = 0; i < _parser.SegmentCount; i++)
                {
                    // Token and segment share the index i, so a token's segment number points back
                    // to the segment it came from.
                    CPAIToken tk = resource.GetToken(i, true);
                    HtmlSegment segment = _parser.GetSegment(i);

                    string txt = segment.Text;
                    string precedingTag = segment.PreceedingTag.ToLower();

                    // Script and pre content keep their whitespace, while other text is trimmed.
                    // Only non-script text that ends up empty is skipped.
                    if (precedingTag != "script" && precedingTag != "pre")
                    {
                        Tools.ClearWhitespace(ref txt);
                    }
                    if (precedingTag != "script" && Tools.IsEmptyString(txt))
                    {
                        continue;
                    }                    

                    // Without a custom file, each script becomes a sub-resource right away, named
                    // after its segment index. With a custom file, scripts are collected by
                    // segment index and registered on the custom file after all text tokens.
                    if (precedingTag == "script" && txt != null && txt != string.Empty)
                    {
                        //files are handled separately...
                        if (customFile == null)
                        {
                            HandleScriptResource(txt, i.ToString(), resource, action, i);
                        }
                        else
                        {
                            cachedScripts.Add(i, txt);
                        }
                    }
                    else if (!Tools.IsComment(txt) && precedingTag != "!")
                    {
                        //commentlines will have "<!--" as preceding tag
                        Tools.EntitiesToString(ref txt);
                        // Entities are decoded before the text goes into the token, so the token
                        // holds plain characters. tpType 1 marks the token as text, and the
                        // preceding tag is kept as the SegmentType property.
                        tk.SetProperty(enmTokenProperties.tpText, txt);
                        tk.SetProperty(enmTokenProperties.tpSegmentNumber, i);
                        tk.SetProperty(enmTokenProperties.tpType, 1); // Text
                        tk.SetProperty(enmTokenProperties.tpPlaceable, 1);
                        if (segment != null && segment.PreceedingTag != null)
                            tk.DefineProperty("SegmentType", segment.PreceedingTag, PropertyFlags.pfReadWrite);
                        tk.SetProperty(enmTokenProperties.tpWordsToCount, 1);
                        resource.HandleToken();

                        if (action == enmParsingTypes.ptExport)
                        {
                            // On export the edited token text is read back and stored in the same
                            // segment i.
                            string tkText = tk.GetProperty(enmTokenProperties.tpText, PropSelectionType.pstEdited) as string;
                            // Text saved in a Unicode encoding is kept as it is. Other saving
                            // encodings pass through the converter built for savingEncoding.
                            if (savingEncoding != Encoding.Unicode && savingEncoding != Encoding.UTF8 && savingEncoding != Encoding.BigEndianUnicode)
                            {
                                cnv.ConvertText(ref tkText);
                            }
                            _parser.SetSegmentText(i, tkText);
                        }
                    }
                }
                if (customFile != null && cachedScripts.Count > 0)
                {
                    // Cached scripts are named by the counter j, starting at 1 (Script.1,
                    // Script.2, ...), not by segment index as in HandleScriptResource. The
                    // exported text is written back to the segment stored as the key.
                    int j = 0;
                    foreach (int key in cachedScripts.Keys)
                    {
                        j++;
                        string txt = cachedScripts[key];
                        UTF8Encoding encoding = new UTF8Encoding(true);
                        byte[] preamble = encoding.GetPreamble();
                        int offset = preamble.Length;

                        byte[] scriptparse = encoding.GetBytes(txt);

                        Array.Resize(ref preamble, preamble.Length + scriptparse.Length);
                        Array.Copy(scriptparse, 0, preamble, offset, scriptparse.Length);

                        // Uses the same buffer layout and 3-byte strip as HandleScriptResource,
                        // but the data is created on, registered with and destroyed through the
                        // custom file.
                        CPAIResData data = customFile.CreateResData(preamble, preamble.Length, true);
                        customFile.HandleInternalResource("JavaScript", "Script." + j.ToString(), data);

                        if (action == enmParsingTypes.ptExport)
                        {
                            preamble = data.GetMem();
                            byte[] strip = new byte[preamble.Length - 3];
                            Array.Copy(preamble, 3, strip, 0, preamble.Length - 3);
                            string strscript = System.Text.Encoding.UTF8.GetString(strip);
                            _parser.SetSegmentText(key, strscript);
                        }

                        customFile.DestroyResData(data);
                    }
                }

                if (action == enmParsingTypes.ptExport)
                {
                    // With no target file, the segment texts are updated but nothing is written.
                    if (targetfile == null)
                    {
                        return;
                    }
                    // Output goes to the temporary name from ModTargetFile. A leftover temp file
                    // is deleted first and the target directory is created. Finish is called only
                    // after the using block has closed the stream.
                    ModTargetFile modTarget = new ModTargetFile(targetfile);
                    if (File.Exists(modTarget.TempFileName))
                    {
                        File.Delete(modTarget.TempFileName);
                    }

                    Directory.CreateDirectory(Path.GetDirectoryName(targetfile));
                    using (FileStream sw = new FileStream(modTarget.TempFileName, FileMode.OpenOrCreate))
                    {
                        //main target file is the only one treated like this, so we set first reference to true to get the listinfo of the
                        //main target file
                        bool setFirstRef = true;
                        CPAIListInfo first = new CPAIListInfo();
                        resource.GetListInfo(ref setFirstRef, ref first);
                        string twoLetterCode = string.Empty;
                        try // get the lang from the first language
                        {
                            // The LCID is converted to a culture. If that throws, the retry uses
                            // lcid & 0x3ff, the primary language bits, so 0x0C0A becomes 0x000A.
                            // If both fail, twoLetterCode stays empty and TargetLangCodeAlt is
                            // left unchanged.
                            int lcid = first.Lang2;
                            CultureInfo c = null;

                            try
                            {
                                c = CultureInfoLcidConversion.ConvertLcidToCultureInfo(Components.AddInComponent.StaticAppTools, lcid, null);
                            }
                            catch
                            {
                                try
                                {
                                    // fall back to the primary language
                                    c = CultureInfoLcidConversion.ConvertLcidToCultureInfo(Components.AddInComponent.StaticAppTools, lcid & 0x3ff, null);
                                }
                                catch
                                {
                                }
                            }
                            if (c != null)
                            {
                                _parser.TargetLangCodeAlt = c.Name;
                                twoLetterCode = c.TwoLetterISOLanguageName;
                            }
                        }
                        finally
                        {
                            // Because this sits in finally, the export runs even if reading the
                            // language throws, and that exception then reaches the outer catch.
                            // The right-to-left flag comes from the listinfo passed in, not from
                            // the first reference read above.
                            bool bIsRTL = IsRTLTarget(listinfo);
                            _parser.Export(sw, savingEncoding, twoLetterCode, bIsRTL);
                        }
                    }

                    modTarget.Finish();
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged as an error on the resource and is not rethrown.
                resource.Log(ATLogType.ltError, ex.Message);
            }
        }

        /// <summary>
        /// Reduces Lang2 to its primary language with &amp; 0x3ff and compares it with the four
        /// listed IDs. For example, 0x0401 gives 1 and counts as right-to-left. A null list info
        /// gives false.
        /// </summary>
        private bool IsRTLTarget(CPAIListInfo listinfo)
        {
            if (listinfo == null)
                return false;
            int lang = listinfo.Lang2 & 0x3ff;
            return (lang == 1     // ar
                    || lang == 13 // he
                    || lang == 41 // fa
                    || lang == 32 // ur
                   );
        }

        public void HandleMetaData(CPAIResource resource, enmParsingTypes action)
        {
            if (resource == null)
            {
                return;
            }

            // The first pass finds meta tags whose names repeat. duplicateEntries gets index i
            // once per matching partner, and a name is queued only when partner j is not yet
            // listed. For two tags named "keywords" at 0 and 1, the list becomes 0,1 and the queue
            // holds one "keywords".
            List<int> duplicateEntries = new List<int>();
            Queue<string> entryNames = new Queue<string>();
            int i = 0;
            
            for(i = 0; i < _parser.MetaTags.Count; i++)
            {
                string nameType = null;
                if (_parser.MetaTags[i].HasNameAttribute(out nameType))
                {
                    for (int j = 0; j < _parser.MetaTags.Count; j++)
                    {
                        if (i != j)
                        {
                            string nameTypeSecondMeta = null;
                            if (_parser.MetaTags[j].HasNameAttribute(out nameTypeSecondMeta))
                            {
                                if (nameTypeSecondMeta == nameType)
                                {
                                    duplicateEntries.Add(i);
                                    if (!duplicateEntries.Contains(j))
                                    {
                                        entryNames.Enqueue(nameTypeSecondMeta);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            i = 0;
            // In the second pass, a listed tag is skipped, with a warning except on export, only
            // while the queue still holds names. In the example, tag 0 is skipped, while tag 1
            // finds the queue empty and is extracted. Counter i numbers only the tokens actually
            // created.
            for (int j = 0; j < _parser.MetaTags.Count; j++)
            {
                if (duplicateEntries.Contains(j))
                {
                    if (entryNames.Count > 0)
                    {
                        string msg = string.Format(Strings.DuplicateMetaTag, entryNames.Dequeue());
                        if (action != enmParsingTypes.ptExport)
                        {
                            resource.Log(ATLogType.ltWarning, msg);
                        }
                        continue;
                    }
                }
                MetaTag m = _parser.MetaTags[j];
                MetaAttribute metaname = null, metacontent = null;
                foreach (MetaAttribute ma in m.Attributes)
                {
                    if (ma.Name.ToLower() == "name")
                    {
                        metaname = ma;
                    }
                    if (ma.Name.ToLower() == "content")
                    {
                        metacontent = ma;
                    }
                }
                // Only tags with both a name and a content attribute (names compared
                // case-insensitively) become tokens. The name value is stored as the segment
                // number and the content as text, and on export the edited text replaces the
                // content value.
                if (metaname != null && metacontent != null)
                {
                    CPAIToken mTk = resource.GetToken(i, true);
                    mTk.SetProperty(enmTokenProperties.tpSegmentNumber, metaname.Value);
                    mTk.SetProperty(enmTokenProperties.tpText, metacontent.Value);
                    resource.HandleToken();

                    if (action == enmParsingTypes.ptExport)
                    {
                        metacontent.Value = mTk.GetProperty(enmTokenProperties.tpText, PropSelectionType.pstEdited).ToString();
                    }

                    i++;
                }
            }
        }
    }
}
