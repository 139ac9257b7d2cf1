/*
 * Mutable record for one translation-memory connection: an active flag, a name, a connection
 * string, a state, the last error and source and target cultures.
 */
using System.Globalization;

namespace DrameLio.Data
{
    public class TMConnection : DrameLio.Contracts.ITMConnection
    {
        public TMConnection() { }
        public bool Active { get; set; }
        public string Name { get; set; }
        public string ConnString { get; set; }
        public PETMState State { get; set; }
        public string LastError{ get; set; }
        public CultureInfo SourceLanguage { get; set; }
        public CultureInfo TargetLanguage { get; set; }
    }
}
