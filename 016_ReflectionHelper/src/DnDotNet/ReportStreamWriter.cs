/*
 * Writes the HTML problem report line by line, prefixing lines with the current indent of four
 * spaces per level. When constructed with donotwrite, no file is opened and every write is a
 * no-op, so the same reporting calls run without producing output. A fresh file starts with a head
 * holding the script that toggles collapsible sections; appending skips it.
 */
namespace DnDotNet
{
    using System.IO;

    public class ReportStreamWriter
    {
        private StreamWriter _stream;

        /// <summary>
        /// append is passed to StreamWriter, so true adds to an existing file, and the header is
        /// written only when not appending.
        /// </summary>
        public ReportStreamWriter(string path, bool donotwrite, bool append = false)
        {
            this._stream = null;
            if (!donotwrite)
            {
                this._stream = new StreamWriter(path, append);
            }

            if (!append)
            {
                this.WriteLineWithoutSpaces("<html>\n" +
                "<head>\n" +
                "<script language=\"JavaScript\" type=\"text/javascript\">\n" +
                "<!-- Copyright 2005, Jane Example -->\n" +
                "<!-- For more free scripts go to http://www.freescripts.example/scripts/ -->");

                this.WriteLineWithoutSpaces("<!--\n" +
                "if (document.getElementById) {\n" +
                "document.writeln('<style type=\"text/css\"><!--')\n" +
                "document.writeln('.texter {display:none} @media print {.texter {display:block;}}')\n" +
                "document.writeln('//--></style>') }");

                this.WriteLineWithoutSpaces("function openClose(theID) {\n" +
                "if (document.getElementById(theID).style.display == \"block\") { document.getElementById(theID).style.display = \"none\" }\n" +
                "else { document.getElementById(theID).style.display = \"block\" } }\n" +
                "// -->");

                this.WriteLineWithoutSpaces("</script>" +
                "</head>");
            }
        }

        /// <summary>
        /// Flushes before closing; does nothing when no stream was opened.
        /// </summary>
        public void Close()
        {
            if (this._stream != null)
            {
                this._stream.Flush();
                this._stream.Close();
            }
        }

        /// <summary>
        /// Section ids start at a1 for each writer, including one that appends to an existing file.
        /// </summary>
        private int _sectionCount = 1;
        private string _spaces = "";

        /// <summary>
        /// Each section gets a unique id "a&lt;n&gt;" that the click handler toggles. The counter
        /// advances at each start, so a section started inside another gets its own id.
        /// </summary>
        public void WriteCollapsableSectionStart(string sectiontext)
        {
            // The title goes out through Write, not WriteLine, so the pre block's content begins
            // on the same line. The current indent is placed inside the bold title.
            this.Write(string.Format("<div onClick=\"openClose('a{0}')\" style=\"cursor:hand; cursor:pointer\"><b><u>{1}</u></b></div><div id=\"a{0}\" class=\"texter\"><pre>", this._sectionCount++, this._spaces + sectiontext));
            this.Indent();
        }

        public void WriteCollapsableSectionEnd()
        {
            this.Undent();
            this.WriteLineWithoutSpaces("</pre></div>");
        }

        public void WriteSectionStart(string sectiontext)
        {
            this.WriteLineWithoutSpaces(string.Format("<div><b>{0}</b></div><pre>", sectiontext));
            this.Indent();
        }

        public void WriteTitleSectionStart(string sectiontext)
        {
            this.WriteLineWithoutSpaces(string.Format("<div><h1>{0}</h1></div><pre>", sectiontext));
            this.Indent();
        }

        public void WriteSectionEnd()
        {
            this.Undent();
            this.Write("</b></pre>");
        }

        /// <summary>
        /// The indent precedes the bold tag, so it sits outside the bold text.
        /// </summary>
        public void WriteHeader(string data)
        {
            this.WriteLineWithoutSpaces(this._spaces + "<b>" + data + "</b>");
        }

        public void WriteLine(string data)
        {
            this.WriteLineWithoutSpaces(this._spaces + data);
        }

        /// <summary>
        /// This and Write are the only members that touch the stream, so all output passes the null
        /// check here or there.
        /// </summary>
        private void WriteLineWithoutSpaces(string data)
        {
            if (this._stream != null)
            {
                this._stream.WriteLine(data);
            }
        }

        public void Write(string data)
        {
            if (this._stream != null)
            {
                this._stream.Write(data);
            }
        }

        /// <summary>
        /// Begins a line with the indent but no newline; Write adds the pieces, and WriteEnd ends
        /// the line.
        /// </summary>
        public void WriteStart(string data)
        {
            this.Write(this._spaces + data);
        }

        public void WriteEnd()
        {
            this.WriteLineWithoutSpaces("");
        }

        public void Indent()
        {
            this._spaces += "    ";
        }

        /// <summary>
        /// Removes one level; at zero indent it does nothing, so extra Undent calls cannot
        /// underflow.
        /// </summary>
        public void Undent()
        {
            int length = this._spaces.Length - 4;

            if (length >= 0)
            {
                this._spaces = this._spaces.Substring(0, length);
            }
        }

        public string GetSpaces()
        {
            return this._spaces;
        }
    }
}
