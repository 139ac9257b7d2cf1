using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PeldeZo
{
    internal class Uncommenter
    {
        /// <summary>
        /// Every Process call on an instance appends here; the list is never cleared.
        /// </summary>
        internal List<Comment> Comments { get; private set; } = new List<Comment>();

        private readonly UncommentType _uncommentType;

        /// <summary>
        /// Collapses each run of whitespace-only lines to one empty line and drops leading and
        /// trailing whitespace-only lines. Input with fewer than two lines is returned unchanged.
        /// </summary>
        private static string StylizeLines(string input)
        {
            if (input == null)
            {
                throw new ArgumentNullException(nameof(input));
            }

            // CR and LF each split separately, and empty entries are removed, so zero-length lines
            // vanish here. Only whitespace-only lines reach the checks below.
            var lines = input.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList();

            if (lines.Count >= 2)
            {
                var emptyEntries = new List<int>();

                string[] arLines = lines.ToArray();
                for (int index = 0; index < arLines.Length - 1; index++)
                {
                    string currentLine = arLines[index];
                    string nextLine = arLines[index + 1];

                    // A whitespace first line is marked at index 0.
                    if (index == 0 && string.IsNullOrWhiteSpace(currentLine))
                    {
                        emptyEntries.Add(0);
                    }

                    // Marks a whitespace line that follows another whitespace line. On the last
                    // iteration the final line is marked whenever it is whitespace. For example,
                    // ["a","  ","\t","b"] marks index 2.
                    if (string.IsNullOrWhiteSpace(currentLine) || index == arLines.Length - 2)
                    {
                        if (string.IsNullOrWhiteSpace(nextLine))
                        {
                            emptyEntries.Add(index + 1);
                        }
                    }
                }

                var emptyEntriesArray = emptyEntries.ToArray();
                // Indices were added in ascending order, so removing from the end keeps the
                // remaining indices valid.
                for (int i = emptyEntriesArray.Length - 1; i >= 0; i--)
                {
                    lines.RemoveAt(emptyEntriesArray[i]);
                }

                // A whitespace-only line that survives becomes empty, so ["a","  ","b"] joins as
                // "a", "" and "b".
                List<string> trimmedLines =
                    lines.Select(
                             line =>
                                 !string.IsNullOrWhiteSpace(line) ? line : string.Empty)
                         .ToList();

                input = string.Join(Environment.NewLine, trimmedLines);
            }

            return input;
        }
        
        internal Uncommenter(UncommentType type)
        {
            _uncommentType = type;
        }

        /// <summary>
        /// Walks the input once, appending kept characters to stringBuilder and comment text to
        /// comment. Each character is first added to the comment when a comment is open, and then
        /// the switch decides the next status and whether the character is kept.
        /// </summary>
        internal string Process(string input, bool compressWhiteLines = false)
        {
            if (input == null)
            {
                throw new ArgumentNullException(nameof(input));
            }

            var stringBuilder = new StringBuilder();

            Status status = Status.Normal;
            bool removeNewLine = false;
            // Zero-based count of LF characters seen so far, used as the line of each recorded
            // comment.
            int currentLine = 0;
            var comment = new StringBuilder();

            for (int i = 0; i < input.Length; i++)
            {
                bool appendChar = false;
                char ch = input[i];

                char? previousChar = null;
                if (i > 0)
                {
                    previousChar = input[i - 1];
                }
                char? nextChar = null;
                if (i + 1 < input.Length)
                {
                    nextChar = input[i + 1];
                }

                if (status == Status.SingleLineComment || status == Status.MultiLineComment)
                {
                    bool acceptChar = true;

                    if (status == Status.SingleLineComment)
                    {
                        if (ch == '/' && previousChar == '/')
                        {
                            acceptChar = false;
                        }

                        if (ch == '\r' || ch == '\n')
                        {
                            acceptChar = false;
                        }
                    }
                    else if (status == Status.MultiLineComment)
                    {
                        //this does not include the opening pair.
                        if (ch == '*' && previousChar == '/')
                        {
                            acceptChar = false;
                        }
                        //It does not include the last closing pair.
                        if (ch == '/' && previousChar == '*')
                        {
                            acceptChar = false;
                        }

                        //It does not include the asterisk of the closing pair.
                        if (ch == '*' && nextChar == '/')
                        {
                            acceptChar = false;
                        }

                    }

                    if (acceptChar)
                    {
                        comment.Append(ch);
                    }
                }

                // The character after a backslash in a string is kept whatever it is, so \"
                // doesn't close the string.
                if (status == Status.EscapeStarted)
                {
                    appendChar = true;
                    status = Status.InsideString;
                }
                else
                    switch (ch)
                    {
                        case '/':
                            if (nextChar == '/')
                            {
                                // 1 match
                                if (status == Status.Normal)
                                {
                                    status = Status.SingleLineComment;
                                    if (previousChar == '\n' && _uncommentType == UncommentType.CommentToWhitespace)
                                    {
                                        // Remove a single newline character
                                        removeNewLine = true;
                                    }
                                }
                                if (status == Status.InsideString)
                                {
                                    appendChar = true;
                                }

                                break;
                            }

                            if (nextChar == '*')
                            {
                                // /* - and nothing else matched
                                if (status == Status.Normal)
                                {
                                    status = Status.MultiLineComment;
                                }
                                if (status == Status.InsideString)
                                {
                                    appendChar = true;
                                }


                                break;
                            }

                            if (previousChar == '*')
                            {
                                // */
                                if (status == Status.MultiLineComment)
                                {
                                    status = Status.Normal;
                                    Comments.Add(new Comment(currentLine, comment.ToString(), Comment.CommentType.MultiLine));
                                    comment.Clear();
                                }
                                if (status == Status.InsideString)
                                {
                                    appendChar = true;
                                }


                                break;
                            }

                            if (status == Status.Normal || status == Status.InsideString)
                            {
                                appendChar = true;
                            }

                            break;
                        // Quotes toggle between Normal and InsideString and are kept; inside
                        // comments they are dropped.
                        case '"':
                            if (status == Status.SingleLineComment || status == Status.MultiLineComment)
                            {
                                break;
                            }
                            appendChar = true;

                            if (status == Status.Normal)
                            {
                                status = Status.InsideString;
                                break;
                            }

                            if (status == Status.InsideString)
                            {
                                status = Status.Normal;
                            }
                            break;
                        // In a string, the backslash is kept and the next character is taken as
                        // escaped; in Normal it is kept as a plain character.
                        case '\\':
                            if (status == Status.InsideString)
                            {
                                status = Status.EscapeStarted;
                            }
                            if (status == Status.SingleLineComment || status == Status.MultiLineComment)
                            {
                                break;
                            }
                            appendChar = true;
                            break;
                        case '\r':
                            // CR is dropped in CommentToWhitespace mode inside a block comment or
                            // before a whole-line comment's LF; otherwise it is kept, even inside
                            // a comment.
                            if (removeNewLine && _uncommentType == UncommentType.CommentToWhitespace || status == Status.MultiLineComment && _uncommentType == UncommentType.CommentToWhitespace)
                            {
                                break;
                            }
                            appendChar = true;
                            break;
                        case '\n':
                            // LF always advances the line count. It ends a single-line comment and
                            // records it at the line just left.
                            currentLine++;
                            if (status == Status.SingleLineComment)
                            {
                                status = Status.Normal;
                                Comments.Add(new Comment(currentLine - 1, comment.ToString(), Comment.CommentType.SingleLine));
                                comment.Clear();
                            }
                            if (removeNewLine && _uncommentType == UncommentType.CommentToWhitespace)
                            {
                                removeNewLine = false;
                                break;
                            }
                            if (status == Status.MultiLineComment && _uncommentType == UncommentType.CommentToWhitespace)
                            {
                                break;
                            }
                            appendChar = true;
                            break;
                        default:
                            if (status != Status.MultiLineComment && status != Status.SingleLineComment)
                            {
                                appendChar = true;
                            }
                            break;
                    }

                // Fall-through to handle appendChar
                if (!appendChar)
                {
                    // Unkept characters vanish in CommentToWhitespace mode. Otherwise they become
                    // spaces and tabs stay, so "a // c\nb" gives "a" followed by five spaces, then
                    // "\nb".
                    if (_uncommentType == UncommentType.CommentToWhitespace)
                    {
                        continue;
                    }
                    else
                    {
                        if (ch != '\t')
                        {
                            ch = ' ';
                        }
                    }
                }
                stringBuilder.Append(ch);
            }

            var res = stringBuilder.ToString();

            if (compressWhiteLines)
            {
                res = StylizeLines(res);
            }
            return res;
        }

        /// <summary>
        /// EscapeStarted means the previous character was a backslash inside a string.
        /// </summary>
        private enum Status
        {
            Normal,
            SingleLineComment,
            MultiLineComment,
            InsideString,
            EscapeStarted
        }
    }

    /// <summary>
    /// One comment found by Uncommenter: its text without delimiters, its kind, and the zero-based
    /// line where it ends.
    /// </summary>
    internal class Comment
    {
        internal int LineEnd { get; private set; }

        internal string Value { get; private set; }

        internal CommentType ComType { get; private set; }

        internal Comment(int lineEnd, string value, CommentType type)
        {
            this.LineEnd = lineEnd;
            this.Value = value;
            this.ComType = type;
        }

        internal enum CommentType
        {
            SingleLine,
            MultiLine,
        }
    }
}
