using System;
using System.IO;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using Pass.HtmlEditor;

namespace BriteTia.Components
{
    /// <summary>
    /// This class implements the framework CustomResource extention object.
    /// </summary>
    public class CustomResourceComponent : CustomResource
    {
        /// <summary>
        /// Returned whenever the add-in declines a resource type or cannot parse the data.
        /// </summary>
        private const long ParserNotSupported = 0x800400A0;

        /// <summary>
        /// Checks the given resource type and data (optional).
        /// </summary>
        /// <remarks>
        /// This method is called for resource detection while the host scans for resources.
        /// The resource is accepted when its type is a supported one and its data is HTML or XML.
        /// </remarks>
        public override long RscCheckType(object restype, CPAIResData resdata)
        {
            try
            {
                // Type 23 is accepted only when the data really is HTML or XML.
                if (restype is int && (int) restype == 23)        // Resource type was already determined by XMLFilter
                {
                    if (Tools.IsHTMLOrXML(resdata))
                    {
						return 0;
					}
                }
                else if (restype is string) // Resource type was already determined by Client, addIn gets option to alter it
                {
                    // The "HTML" check ignores case, but the "Binary" check is case-sensitive.
                    if (((string) restype).ToUpper().Equals("HTML"))
                    {
                        if (Tools.IsHTMLOrXML(resdata))
                        {
                            return 0;
                        }
                    }
                    else if (((string) restype).Equals("Binary"))
                    {
                        if (Tools.IsHTMLOrXML(resdata))
                            return 0;
                    }
                }
            }
            catch
            {
            }

            return ParserNotSupported;
        }

        public override long RscScan(object restype, CPAIResource resource,
        CPAIResData resdata, int action)
        {
            var excludeFromCount = resource.GetProperty(enmDefaultResourceProperties.RES_PROP_EXCLUDEFROMCOUNT);

            HtmlParser parser = null;

            // Data that is not HTML or XML is rejected before any temporary file is written.
            if (!Tools.IsHTMLOrXML(resdata))
            {
                return ParserNotSupported;
            }

            var srcFile = (string) null;
            CPAIListInfo listInfo = null;
            var vis = false;
            // vis comes back from the host and decides whether the resource is rewritten with the
            // translation or only scanned.
            resource.GetListInfo(ref vis, ref listInfo);

            // srcFile starts as null, and WriteToFile fills it with the path of the file it
            // writes; that file is deleted only on the success path below.
            resdata.WriteToFile(ref srcFile);

            // Set visibility of HTML document in AgentBench to false
            resource.SetProperty(enmResourceProperties.VIS_PROP_VISIBLE, 1);
            using (Stream srcFile_stream = new FileStream(srcFile,
                FileMode.Open, FileAccess.Read))
            {
                // Store original bytes of the page in resource
                var origBytes = new byte[srcFile_stream.Length];
                // A single Read is assumed to fill the whole buffer. The cast to int limits this
                // to files under 2 GB.
                srcFile_stream.Read(origBytes, 0, (int) srcFile_stream.Length);
                // The stream goes back to the start so the parser reads the page from its first
                // byte, not from the end.
                srcFile_stream.Seek(0, SeekOrigin.Begin); // Reposition
                resource.SetProperty("HTMLPage", origBytes);

                var options = new SourceOptions(resource);

                // The parser keeps reading from a stream that the using block closes right after,
                // so it must have taken in all it needs in its constructor.
                try
                {
                    int codePage = listInfo.CodePage1;
                    parser = new HtmlParser(srcFile_stream, System.Text.Encoding.GetEncoding(codePage), options);
                }
                catch (Exception ex)
                {
                    if (parser != null)
                    {
                        parser.Dispose();
                    }

                    ApplicationTools.WriteLog(ex.Message, ATLogType.Error);
                    if (ex.InnerException != null)
                    {
                        ApplicationTools.WriteLog(ex.InnerException.Message, ATLogType.Error);
                    }
                    ApplicationTools.WriteLog(Strings.ParserFailed, ATLogType.Error);
                    // "throw ex" restarts the stack trace at this line. The errors are logged
                    // first so the host log still holds them.
                    throw ex;
                }
            }


            try
            {
                string resultFile = null;
                if (vis)
                {
                    resultFile = Path.GetTempFileName();
                }

                var handler = new ResourceHandler(parser);
                // Visible resources are written out with their translation into a temporary file;
                // otherwise the file is only scanned.
                handler.HandleData(resource, vis ? enmParsingTypes.PARSING_TYPE_WRITE : enmParsingTypes.PARSING_TYPE_SCAN_FILE, listInfo, resultFile, null);

                if (vis)
                {
                    // The translated output replaces the resource data before the temporary file
                    // is deleted.
                    resdata.ReadFromFile(resultFile);
                }

                if (resultFile != null)
                {
                    File.Delete(resultFile);
                }

                File.Delete(srcFile);
            }
            finally
            {
                if (parser != null)
                {
                    parser.Dispose();
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns all parameters of the specified tag index
        /// </summary>
        public override long GetCommonTag(
            int index,	// [in]  Zero-initiated index
            ref string name,	// [out] Name, e.g. "Color Font" or "Bullet List"
            ref string tagstrLeft,	// [out] Left part of tagstring, inserted into tagged string, e.g. <font class='style15'>
            ref string tagstrRight,	// [out] Right part of tagstring, inserted into tagged string, e.g. </font>
            int reason,	// [in]  Reason for requirement of tag
            int flags	// [in]  Flag values, designed for later extension of 
            // function, leave blank	
        )
        {
            // Index 0 gives italic, 1 gives bold and 2 gives a non-breaking space. Any higher
            // index returns 1, which ends the host's enumeration.
            switch (index)
            {
                case 0:
                    // <i>
                    name = "italics";
                    // Each tag is char 0x0002, the internal code, char 0x0004, the "x:" display
                    // name, then char 0x0003. Keep this layout exactly, because the host parses
                    // it.
                    tagstrLeft = (char) 0x0002 + // This char indicates start of a tag
                                 "p0000ci>" // italics tag in html
                                 + (char) 0x0004 + // Internal 
                                 "x:<i>" // use this as tag string name
                                 + (char) 0x0003; // This char indicates end of tag
                    tagstrRight = (char) 0x0002 + // This char indicates start of a tag
                                  "p0000c<i"
                                  + (char) 0x0004 + // Internal 
                                  "x:</i>" // use this as tag string name
                                  + (char) 0x0003; // This char indicates end of tag

                    return 0;
                    // 0: No error or other negative value: Stop enumeration and return that value

                case 1:
                    // <b>
                    name = "bold";
                    tagstrLeft = (char) 0x0002 + // This char indicates start of a tag
                                 "p0000cb>"
                                 + (char) 0x0004 + // Internal 
                                 "x:<b>" // use this as tag string name
                                 + (char) 0x0003; // This char indicates end of tag
                    tagstrRight = (char) 0x0002 + // This char indicates start of a tag
                                  "p0000c<b"
                                  + (char) 0x0004 + // Internal 
                                  "x:</b>" // use this as tag string name
                                  + (char) 0x0003; // This char indicates end of tag

                    return 0;
                    // 0: No error or other negative value: Stop enumeration and return that value

                case 2:
                    name = "non-breaking space";
                    // The non-breaking space is a single standalone tag, so it has no right part.
                    tagstrLeft = (char) 0x0002 + // This char indicates start of a tag
                                 "p0000cnbsp"
                                 + (char) 0x0004 + // Internal 
                                 "x:&nbsp;" // use this as tag string name
                                 + (char) 0x0003; // This char indicates end of tag
                    return 0;
                    // 0: No error or other negative value: Stop enumeration and return that value
            }

            return 1;
        }
    }
}
