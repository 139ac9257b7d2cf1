using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace DnFTPExportTarget
{
	/// <summary>
	/// One server the files go to: address and login, the folder on the server, the protocol and an
	/// optional HTTP proxy. ToString gives the name, which users refer to.
	/// </summary>
	public class FTPConnection
	{
		public string Name { get; set; }
		public FTPType Type { get; set; }
		public FTPCredential Login { get; set; }
		public string RemoteFolder { get; set; }
		public bool AnonymousConnection { get; set; }
		public bool ExplicitFTPS { get; set; }
		public bool ProxyConnection { get; set; }
		public FTPCredential Proxy { get; set; }

		public FTPConnection()
		{
			Name = "";
			Type = FTPType.FTP;
			Login = new FTPCredential();
			RemoteFolder = "";
			Proxy = new FTPCredential();
		}

		public override string ToString()
		{
			return Name;
		}

		public void CopyTo(FTPConnection connection)
		{
			connection.Name = Name;
			connection.Type = Type;
			Login.CopyTo(connection.Login);
			connection.RemoteFolder = RemoteFolder;
			connection.AnonymousConnection = AnonymousConnection;
			connection.ExplicitFTPS = ExplicitFTPS;
			connection.ProxyConnection = ProxyConnection;
			Proxy.CopyTo(connection.Proxy);
		}

		/// <summary>
		/// The path of a file of this name in the connection's remote folder.
		/// </summary>
		internal string GetRemotePath(string fileName)
		{
			if (string.IsNullOrEmpty(RemoteFolder))
				return fileName;
			return RemoteFolder.TrimEnd('/') + "/" + fileName;
		}

		/// <summary>
		/// The transfer engine for the connection's protocol.
		/// </summary>
		internal IFtp CreateFtp(Action<object, System.ComponentModel.ProgressChangedEventArgs> progressChanged,
			Action<object, System.ComponentModel.RunWorkerCompletedEventArgs> uploadCompleted,
			Action<object, System.ComponentModel.RunWorkerCompletedEventArgs> downloadCompleted)
		{
			if (Type == FTPType.SFTP)
				return new SFTPChilKat(progressChanged, uploadCompleted, downloadCompleted);
			return new FTPChilKat(progressChanged, uploadCompleted, downloadCompleted);
		}

		public void WriteData(XmlWriter writer)
		{
			writer.WriteStartElement("connection");
			writer.WriteElementString("name", Name);
			writer.WriteElementString("type", ((int)Type).ToString());
			writer.WriteElementString("address", Login.Address);
			writer.WriteElementString("port", Login.Port.ToString());
			writer.WriteElementString("user", Login.User);
			writer.WriteElementString("enpassword", Login.enPassword ? "true" : "false");
			writer.WriteElementString("password", Login.EncryptedPassword);
			writer.WriteElementString("enprivatekey", Login.enPrivateKey ? "true" : "false");
			writer.WriteElementString("privatekey", Login.PrivateKey);
			writer.WriteElementString("privatekeypassword", Login.PrivateKeyEncPassword);
			writer.WriteElementString("remotefolder", RemoteFolder);
			writer.WriteElementString("anonymous", AnonymousConnection ? "true" : "false");
			writer.WriteElementString("explicitftps", ExplicitFTPS ? "true" : "false");
			writer.WriteElementString("proxy", ProxyConnection ? "true" : "false");
			writer.WriteElementString("proxyaddress", Proxy.Address);
			writer.WriteElementString("proxyport", Proxy.Port.ToString());
			writer.WriteElementString("proxyuser", Proxy.User);
			writer.WriteElementString("proxypassword", Proxy.EncryptedPassword);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Reads up to the end tag of a "connection" element (true), or to the end of the document
		/// (false); the reader may stand before or on the element.
		/// </summary>
		public bool ReadData(XmlReader reader)
		{
			string node = null;
			while (reader.Read())
			{
				switch (reader.NodeType)
				{
				case XmlNodeType.Element:
					if (reader.Name != "connection")
						node = reader.Name;
					break;
				case XmlNodeType.Text:
					if (string.IsNullOrEmpty(node))
						break;
					string value = reader.Value;
					int number;
					switch (node)
					{
					case "name": Name = value; break;
					case "type":
						if (int.TryParse(value, out number) && number >= 0 && number <= (int)FTPType.SFTP)
							Type = (FTPType)number;
						break;
					case "address": Login.Address = value; break;
					case "port": if (int.TryParse(value, out number)) Login.Port = number; break;
					case "user": Login.User = value; break;
					case "enpassword": Login.enPassword = value == "true"; break;
					case "password": Login.EncryptedPassword = value; break;
					case "enprivatekey": Login.enPrivateKey = value == "true"; break;
					case "privatekey": Login.PrivateKey = value; break;
					case "privatekeypassword": Login.PrivateKeyEncPassword = value; break;
					case "remotefolder": RemoteFolder = value; break;
					case "anonymous": AnonymousConnection = value == "true"; break;
					case "explicitftps": ExplicitFTPS = value == "true"; break;
					case "proxy": ProxyConnection = value == "true"; break;
					case "proxyaddress": Proxy.Address = value; break;
					case "proxyport": if (int.TryParse(value, out number)) Proxy.Port = number; break;
					case "proxyuser": Proxy.User = value; break;
					case "proxypassword": Proxy.EncryptedPassword = value; break;
					}
					break;
				case XmlNodeType.EndElement:
					node = null;
					if (reader.Name == "connection")
						return true;
					break;
				}
			}
			return false;
		}
	}

	public class FTPConnections : List<FTPConnection>
	{
		public string Path { get; private set; }

		internal void Save(string path)
		{
			path = (path ?? Path);
			if (path == null)
				return;
			var settings = new XmlWriterSettings();
			settings.Indent = true;
			using (var writer = XmlWriter.Create(path, settings))
			{
				writer.WriteStartDocument();
				writer.WriteStartElement("quarovio_ftp_connections");
				foreach (FTPConnection connection in this)
					connection.WriteData(writer);
				writer.WriteEndElement();
				writer.WriteEndDocument();
			}
		}

		/// <summary>
		/// Adds the connections of the file; one whose name is taken gets a suffix, one equal in
		/// name and address is skipped.
		/// </summary>
		internal void Load(string path, bool clear = true)
		{
			if (clear)
				Clear();
			if (path == null || !File.Exists(path))
				return;
			Path = path;
			using (XmlReader reader = new XmlTextReader(path) { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null })
			{
				bool root = false;
				while (reader.Read())
				{
					if (reader.NodeType != XmlNodeType.Element)
						continue;
					if (reader.Name == "quarovio_ftp_connections")
						root = true;
					else if (root && reader.Name == "connection")
					{
						FTPConnection connection = new FTPConnection();
						if (!connection.ReadData(reader))
							continue;
						FTPConnection same = Find(connection.Name);
						if (same != null && same.Login.Address == connection.Login.Address)
							continue;
						if (same != null)
							connection.Name = GetConnectionName(connection.Name);
						Add(connection);
					}
				}
			}
		}

		private string GetConnectionName(string name)
		{
			for (int i = 1; ; i++)
			{
				if (Find(name + "_" + i) == null)
					return name + "_" + i;
			}
		}

		internal FTPConnection Find(string name)
		{
			foreach (FTPConnection connection in this)
			{
				if (connection != null && connection.Name == name)
					return connection;
			}
			return null;
		}
	}
}
