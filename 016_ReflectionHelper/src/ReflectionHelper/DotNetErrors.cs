/*
 * Collects distinct parser messages keyed by their text, each tagged as warning, error or missing
 * assembly, and joins them into one report. A repeated text is ignored whatever its type, so the
 * first type recorded stays. Only a newly added error is also written to DotNetLog, and
 * AddMissingAssembly tells the caller whether the name was new.
 */
using DotNetCoreSupport.Common;
using System;
using System.Collections.Generic;
using System.Text;

namespace ReflectionHelper
{
    internal class DotNetErrors : IDotNetErrors
    {
        private enum EErrorType
        {
            Warning,
            Error,
            MissingAssembly,
        }
        private class DotNetError
        {
            public EErrorType Type;
            public string Message;

            internal string GetMessage()
            {
                if (Type == EErrorType.MissingAssembly)
                {
                    // E.g. name "Foo" is reported as "Missing assembly Foo".
                    return string.Format("Missing assembly {0}", Message);
                }
                return Message;
            }
        }

        private Dictionary<string,DotNetError> Errors = new Dictionary<string, DotNetError>();

        private bool AddMessage(string message, EErrorType type)
        {
            if (Errors.ContainsKey(message))
            {
                return false;
            }
            Errors[message] = new DotNetError()
            {
                Message = message,
                Type = type,
            };
            return true;
        }

        public void AddError(string message)
        {
            if (AddMessage(message, EErrorType.Error))
            {
                DotNetLog.Error(message, true);
            }
        }

        public bool AddMissingAssembly(string name)
        {
            return AddMessage(name, EErrorType.MissingAssembly);
        }

        public void AddWarning(string message)
        {
            AddMessage(message, EErrorType.Warning);
        }

        /// <summary>
        /// Writes one line per stored entry, each ending in a line break, and returns an empty
        /// string when nothing is stored.
        /// </summary>
        public string GetErrors()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var message in Errors)
            {
                var entry = message.Value.GetMessage();
                sb.AppendLine(entry);
            }
            return sb.ToString();
        }

        /// <summary>
        /// After clearing, texts seen before are accepted and logged again.
        /// </summary>
        internal void Clear()
        {
            Errors.Clear();
        }
    }
}
