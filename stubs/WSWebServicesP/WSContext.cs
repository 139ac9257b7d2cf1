// Stand-in for the TM server's web-services client (Com.Idiominc.Webservices.Client, WSWebServicesP.dll):
// a context signs in to a local store instead of a server. The server address is a file: URI naming the
// store folder; the folder holds users.txt (one "user<TAB>password" a line), tm/<name>.txt and td/<name>.txt.
using System;
using System.Collections.Generic;
using System.IO;
using Com.Idiominc.Webservices.Client.Linguistic;
using Com.Idiominc.Webservices.Client.Td;
using Com.Idiominc.Webservices.Client.Tm;

namespace WSWebServices
{
    /// <summary>The client's own namespace (the add-in imports it; it calls nothing in it).</summary>
    internal static class Namespace
    {
    }
}

namespace Com.Idiominc.Webservices.Client
{
    /// <summary>Thrown where the server would answer with an error (no server, sign-in refused, no such object).</summary>
    public class WSException : Exception
    {
        public WSException(string message) : base(message) { }
    }

    /// <summary>An object of the server, known by its id.</summary>
    public class WSObject
    {
        public WSObject(string id) { getId = id; }
        public string getId { get; private set; }
    }

    /// <summary>A signed-in session with the store.</summary>
    public class WSContext
    {
        internal string Folder { get; private set; }

        public WSContext(string user, string password, string uri)
        {
            Uri u;
            if (!Uri.TryCreate(uri, UriKind.Absolute, out u) || !u.IsFile || !Directory.Exists(u.LocalPath))
                throw new WSException("Unable to connect to the server " + uri + ".");
            Folder = u.LocalPath;
            string users = Path.Combine(Folder, "users.txt");
            foreach (string line in File.Exists(users) ? File.ReadAllLines(users) : new string[0])
            {
                string[] f = line.Split('\t');
                if (f.Length == 2 && f[0] == user && f[1] == password)
                    return;
            }
            throw new WSException("Login failed for user " + user + ".");
        }

        public WSTmManager getTmManager() { return new WSTmManager(this); }
        public WSTdManager getTdManager() { return new WSTdManager(this); }
        public WSLinguisticManager getLinguisticManager() { return new WSLinguisticManager(); }

        /// <summary>The names of the store's files of one kind ("tm" or "td").</summary>
        internal string[] Names(string kind)
        {
            string dir = Path.Combine(Folder, kind);
            var names = new List<string>();
            if (Directory.Exists(dir))
                foreach (string f in Directory.GetFiles(dir, "*.txt"))
                    names.Add(Path.GetFileNameWithoutExtension(f));
            names.Sort(StringComparer.Ordinal);
            return names.ToArray();
        }

        internal string PathOf(string kind, string name)
        {
            return Path.Combine(Path.Combine(Folder, kind), name + ".txt");
        }
    }
}

namespace Com.Idiominc.Webservices.Client.Linguistic
{
    /// <summary>A language; its id is the Windows language id (LCID) as text.</summary>
    public class WSLanguage : WSObject
    {
        public WSLanguage(int lcid) : base(lcid.ToString()) { }
        public int LCID { get { return int.Parse(getId); } }
    }

    public class WSLinguisticManager
    {
        public WSLanguage getLanguage(int lcid) { return new WSLanguage(lcid); }
    }
}
