using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using DrameLio.Contracts;

namespace DrameLio.Data
{
    /// <summary>One TM server connection: address, authentication and the (encrypted when saved) credentials.</summary>
    public class GARLETORServerInfo : ISDLServerInfo
    {
        public GARLETORServerInfo()
        {
            Address = string.Empty;
            User = string.Empty;
            Password = string.Empty;
            Status = string.Empty;
            AuthToken = string.Empty;
        }

        public string Address { get; set; }
        public int Port { get; set; }
        public bool RequiredSSL { get; set; }
        public PEServerAuthentication Authentication { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public bool PromptAgain { get; set; }
        public string Status { get; set; }
        public string AuthToken { get; set; }
        public DateTime TokenExpire { get; set; }
        /// <summary>The single sign-on page of the server's identity provider.</summary>
        public string SigninUrl { get; set; }

        /// <summary>Keeps a new sign-in's token.</summary>
        public void UpdateCredentials(DrameLio.GSAPI.Server.UserCredentials credentials)
        {
            if (!string.IsNullOrEmpty(credentials.UserName))
                User = credentials.UserName;
            AuthToken = credentials.AuthToken ?? string.Empty;
            TokenExpire = credentials.ExpirationDate;
        }

        /// <summary>The server's address; a missing scheme follows RequiredSSL, a set Port replaces the default one.</summary>
        public Uri GetUri()
        {
            string address = Address.Contains("://") ? Address : (RequiredSSL ? "https://" : "http://") + Address;
            UriBuilder builder = new UriBuilder(address);
            if (Port > 0)
                builder.Port = Port;
            return builder.Uri;
        }

        public bool Load(XmlTextReader xmlTextReader, int fileVersion)
        {
            string name = string.Empty;
            while (xmlTextReader.Read())
            {
                if (xmlTextReader.NodeType == XmlNodeType.Element)
                    name = xmlTextReader.Name;
                else if (xmlTextReader.NodeType == XmlNodeType.Text)
                {
                    string value = xmlTextReader.Value;
                    switch (name)
                    {
                        case "Address": Address = value; break;
                        case "Port": Port = int.Parse(value); break;
                        case "RequiredSSL": RequiredSSL = value == "1"; break;
                        case "Authentication": Authentication = (PEServerAuthentication)Enum.Parse(typeof(PEServerAuthentication), value); break;
                        case "User": User = value; break;
                        case PConstants.Password: Password = DataProtector.DecryptData(value, PConstants.UseNewPassword(fileVersion)); break;
                        case "PromptAgain": PromptAgain = value == "1"; break;
                        case "SigninUrl": SigninUrl = value; break;
                        case "AuthToken": AuthToken = DataProtector.DecryptData(value, PConstants.UseNewPassword(fileVersion)); break;
                        case "TokenExpire": TokenExpire = DateTime.Parse(value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind); break;
                    }
                }
                if (xmlTextReader.NodeType == XmlNodeType.EndElement && xmlTextReader.Name.Equals(PConstants.TMServerConnection))
                    break;
            }
            return true;
        }

        public bool Save(XmlTextWriter xmlTextWriter)
        {
            xmlTextWriter.WriteStartElement(PConstants.TMServerConnection);
            xmlTextWriter.WriteElementString("Address", Address);
            xmlTextWriter.WriteElementString("Port", Port.ToString());
            xmlTextWriter.WriteElementString("RequiredSSL", RequiredSSL ? "1" : "0");
            xmlTextWriter.WriteElementString("Authentication", Authentication.ToString());
            xmlTextWriter.WriteElementString("User", User);
            // A password is kept only when the user is not asked for it again.
            xmlTextWriter.WriteElementString(PConstants.Password, PromptAgain ? string.Empty : DataProtector.EncryptData(Password, true));
            xmlTextWriter.WriteElementString("PromptAgain", PromptAgain ? "1" : "0");
            if (!string.IsNullOrEmpty(SigninUrl))
                xmlTextWriter.WriteElementString("SigninUrl", SigninUrl);
            xmlTextWriter.WriteElementString("AuthToken", DataProtector.EncryptData(AuthToken, true));
            xmlTextWriter.WriteElementString("TokenExpire", TokenExpire.ToString("o", System.Globalization.CultureInfo.InvariantCulture));
            xmlTextWriter.WriteEndElement();
            return true;
        }
    }

    /// <summary>The known TM servers (the servers .xfg file).</summary>
    public class GARLETORServerInfoList : IEnumerable<GARLETORServerInfo>
    {
        private List<GARLETORServerInfo> _Servers = new List<GARLETORServerInfo>();
        private string _FilePath;

        public int Count { get { return _Servers.Count; } }
        public GARLETORServerInfo this[int index] { get { return _Servers[index]; } }

        public void Add(GARLETORServerInfo serverInfo) { _Servers.Add(serverInfo); }
        public void Remove(GARLETORServerInfo serverInfo) { _Servers.Remove(serverInfo); }
        public void Clear() { _Servers.Clear(); }

        /// <summary>The server a server TM lives on: the one whose scheme, host and port its Uri starts with.</summary>
        public GARLETORServerInfo GetServerInfo(ISetupTranslationMemory setupTransMemory)
        {
            Uri tmUri;
            if (!Uri.TryCreate(setupTransMemory.Uri, UriKind.Absolute, out tmUri))
                return null;
            return _Servers.Find(s => Uri.Compare(s.GetUri(), tmUri, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0);
        }

        public bool LoadServers(string filePath)
        {
            _FilePath = filePath;
            Clear();
            if (!File.Exists(filePath))
                return false;
            int version = PConstants.ServerConfigFileVersion;
            using (XmlTextReader reader = new XmlTextReader(filePath))
            {
                while (reader.Read())
                {
                    if (reader.NodeType != XmlNodeType.Element)
                        continue;
                    if (reader.Name == PConstants.TMServerConnections)
                        int.TryParse(reader.GetAttribute(PConstants.AttrVersion), out version);
                    else if (reader.Name == PConstants.TMServerConnection)
                    {
                        GARLETORServerInfo serverInfo = new GARLETORServerInfo();
                        serverInfo.Load(reader, version);
                        Add(serverInfo);
                    }
                }
            }
            return true;
        }

        /// <summary>Saves to the file the servers were loaded from.</summary>
        public bool SaveServers()
        {
            return _FilePath != null && SaveServers(_FilePath);
        }

        public bool SaveServers(string filePath)
        {
            _FilePath = filePath;
            using (XmlTextWriter writer = new XmlTextWriter(filePath, Encoding.UTF8))
            {
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();
                writer.WriteStartElement(PConstants.TMServerConnections);
                writer.WriteAttributeString(PConstants.AttrVersion, PConstants.ServerConfigFileVersion.ToString());
                foreach (GARLETORServerInfo serverInfo in _Servers)
                    serverInfo.Save(writer);
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
            return true;
        }

        public IEnumerator<GARLETORServerInfo> GetEnumerator() { return _Servers.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return _Servers.GetEnumerator(); }
    }
}
