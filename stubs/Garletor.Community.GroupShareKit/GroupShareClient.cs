// Stand-in for the group server's client library (GroupShareKit): sign-in, locations, project templates and
// projects. The server's data is kept in a local folder, named by the server address (a file: URI).
using Garletor.Community.GroupShareKit.Clients;
using Garletor.Community.GroupShareKit.Http;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Garletor.Community.GroupShareKit
{
    public class GroupShareClient
    {
        public Credentials Credentials { get; private set; }
        public Uri BaseAddress { get; private set; }
        public OrganizationClient Organization { get; private set; }
        public ProjectClient Project { get; private set; }

        GroupShareClient(Credentials credentials, Uri baseAddress)
        {
            Credentials = credentials;
            BaseAddress = baseAddress;
            ServerStore store = new ServerStore(baseAddress, credentials.Token);
            Organization = new OrganizationClient(store);
            Project = new ProjectClient(store);
        }

        /// <summary>Signs the user in and returns the token the server issued.</summary>
        public static Task<string> GetRequestToken(string user, string password, Uri baseAddress)
        {
            return Task.Run(() => new ServerStore(baseAddress, null).SignIn(user, password));
        }

        /// <summary>A client for the credentials' token; fails when the server does not know the token.</summary>
        public static Task<GroupShareClient> AuthenticateClient(Credentials credentials, Uri baseAddress)
        {
            return Task.Run(() =>
            {
                new ServerStore(baseAddress, credentials.Token).CheckToken();
                return new GroupShareClient(credentials, baseAddress);
            });
        }
    }

    /// <summary>An error answer of the server.</summary>
    public class GroupShareKitException : Exception
    {
        public GroupShareKitException(string message) : base(message) { }
    }

    /// <summary>The server's data folder: users.txt (login, password), tokens.txt (token, login),
    /// organizations.txt (id, name, path), templates.txt (id, name, organization id), projects/&lt;id&gt;/.</summary>
    internal class ServerStore
    {
        public readonly string Root;
        readonly string token;

        public ServerStore(Uri baseAddress, string token)
        {
            if (!baseAddress.IsFile || !Directory.Exists(baseAddress.LocalPath))
                throw new GroupShareKitException("Server not found: " + baseAddress);
            Root = baseAddress.LocalPath;
            this.token = token;
        }

        public string[][] Table(string name)
        {
            string path = Path.Combine(Root, name);
            if (!File.Exists(path))
                return new string[0][];
            return File.ReadAllLines(path).Where(l => l.Trim() != "").Select(l => l.Split('\t')).ToArray();
        }

        public string SignIn(string user, string password)
        {
            if (!Table("users.txt").Any(u => u[0] == user && u[1] == password))
                throw new GroupShareKitException("401 Unauthorized");
            string issued = Guid.NewGuid().ToString("N");
            File.AppendAllText(Path.Combine(Root, "tokens.txt"), issued + "\t" + user + "\n");
            return issued;
        }

        public string CheckToken()
        {
            string[] row = Table("tokens.txt").FirstOrDefault(t => t[0] == token);
            if (row == null)
                throw new GroupShareKitException("401 Unauthorized");
            return row[1];
        }
    }
}
