/*
 * Base for the format parsers: InitializeParser stores the file path, the parsing mode, the host
 * file object and the project settings that subclasses read, and each subclass supplies its own
 * structure check, parse and Unicode code list. It also holds helpers for resjson comment entries,
 * which are properties named like "_name.comment".
 */
using PeldeZo.Setup;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.ComponentModel.Design;
using PeldeZo.Components;
using Pass.AddIn.Core;

namespace PeldeZo.Parsers
{
    internal abstract class FileParser
    {
        protected string SourceFile;
        protected enmParsingTypes Action;
        protected CPAICustomFile CustomFile;
        protected ProjectSettings ProjectSettings;

        internal abstract bool IsFileStructureOk { get; }
        internal abstract void ParseFile();
        internal abstract HashSet<string> UnicodeCodesList { get; set; }

        public virtual void InitializeParser(string sourcefile, enmParsingTypes action, CPAICustomFile customFile)
        {
            SourceFile = sourcefile;
            Action = action;
            CustomFile = customFile;
            ProjectSettings = new ProjectSettings(AddInComponent.Addin, CustomFile.GetProject());
        }



        /// <summary>
        /// True for names that start with '_' and whose text from the last '.' on is exactly
        /// ".comment", with that '.' past index 1, so "_title.comment" matches and "_.comment" does
        /// not.
        /// </summary>
        protected bool isResjsonComment(string name)
        {
            if (!name.StartsWith("_")) return false;

            var index = name.LastIndexOf('.');

            return index > 1 && name.Substring(index).Equals(".comment");
        }
        /// <summary>
        /// Returns the text between the first character and the last '.', so "_title.comment" gives
        /// "title"; the input needs a '.' past index 0, as names passing isResjsonComment have.
        /// </summary>
        protected string getResjsonCommentName(string comment)
        {
            var lastPeriod = comment.LastIndexOf('.');
            return comment.Substring(1, lastPeriod - 1);
        }

        /// <summary>
        /// Removes comment properties at every nesting level by recursing into each child; they are
        /// collected first and removed after the loop, so the children being enumerated are not
        /// changed during it.
        /// </summary>
        protected void removeResjsonComments(JToken token)
        {
            if (!(token is JContainer container)) return;

            var commentsToRemove = new List<JToken>();
            foreach (var localization in container.Children())
            {
                if (localization is JProperty localizationProperty && isResjsonComment(localizationProperty.Name))
                {
                    commentsToRemove.Add(localization);
                }

                removeResjsonComments(localization);
            }

            foreach (var comment in commentsToRemove)
            {
                comment.Remove();
            }
        }
    }
}
