/*
 * Receiver for search results and log lines. Every Send method takes an int cookie as its first
 * argument. The Project variants take a project id and a tmid, and unlike the other Send methods
 * they take no origin string.
 */
using Pass.AddIn.Core;

namespace VelnoBex.Interfaces
{
    public interface ITranslationsCallback
    {
        void WriteLog(string message, ATLogType type);

        void SendTranslation(int cookie, string trnstr, string srcstr, int match, string origin);
        uint SendProjectTranslation(int cookie, int projectid, string tmid, string source, int match);
        void SendConcordance(int cookie, string srcstr, int from, int len, string trnstr, int match, string origin);
        void SendProjectConcordance(int cookie, int projectid, string tmid, string source, int from, int len, int match);
        
        void SendTerminology(int cookie, int from, int len, string source, string trans, string origin);
        void SendProjectTerminology(int cookie, int projectid, string tmid, string source, int from, int len, string definition);
    }
}
