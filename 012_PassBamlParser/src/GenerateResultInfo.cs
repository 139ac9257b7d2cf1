/*
 * Collects informational messages in order; callers read them from InfoMsgList, and only this
 * assembly can add them.
 */
using System.Collections.Generic;

namespace Pass.BamlParser
{
    public class GenerateResultInfo
    {
        public List<string> InfoMsgList { get; private set; }
        public GenerateResultInfo()
        {
            InfoMsgList = new List<string>();
        }

        internal void AddMessage(string message)
        {
            InfoMsgList.Add(message);
        }
    }
}
