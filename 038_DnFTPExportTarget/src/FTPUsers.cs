/*
 * Keeps a list of FTP user records and saves it as indented XML, with one user element per record
 * under a single root element. Load passes each user element to FTPUser.ReadData and keeps only
 * new records, renaming a clashing name with a numeric suffix. FindBestMatch chooses a user for a
 * language code: first a user named explicitly, then a user with a compatible language, then a
 * user with no languages. Load sets Path, and Save uses Path when it is given null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace DnFTPExportTarget
{
	public class FTPUser
	{
		public string Name { get; set; }
		public string EMail { get; set; }
		public string Connection { get; set; }
		public StartupScriptMode StartupScriptMode { get; set; }
		public List<int> LanguageIDs { get; set; }

		public FTPUser()
		{
			Name = "";
			EMail = "";
			Connection = "";
			LanguageIDs = new List<int>();
			StartupScriptMode = StartupScriptMode.WriteToProjectFolder;
		}

		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// The target's language list is cleared before copying, so its old entries are replaced
		/// rather than added to.
		/// </summary>
		public void CopyTo(FTPUser user)
		{
			user.Name = Name;
			user.EMail = EMail;
			user.Connection = Connection;
			user.LanguageIDs.Clear();
			foreach (var id in LanguageIDs)
			{
				user.LanguageIDs.Add(id);
			}
		}

		internal bool IsMatchingLanguage(int lcid)
		{
			foreach (var id in LanguageIDs)
			{
				if (QuarovioLanguage.IsCompatible(id, lcid))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Expects the reader to be on a user start element. Returns true at the matching end
		/// element, or false if the input ends first.
		/// </summary>
		public bool ReadData(XmlReader reader)
		{
			string node = null;
			while (reader.Read())
			{
				switch (reader.NodeType)
				{
				case XmlNodeType.Element:
					// Remembers the current child element so that the next text node is assigned
					// to that field.
					if (reader.Name != "user")
					{
						node = reader.Name;
					}
					break;
				case XmlNodeType.Text:
					if (!string.IsNullOrEmpty(node))
					{
						switch (node)
						{
						case "name":
							Name = reader.Value;
							break;
						case "e-mail":
							EMail = reader.Value;
							break;
						case "connection":
							Connection = reader.Value;
							break;
						case "language":
							int lcid = -1;
							// Text that is not a number is skipped. Each language element adds one
							// ID.
							if (int.TryParse(reader.Value, out lcid))
							{
								LanguageIDs.Add(lcid);
							}
							break;
						case "startupscriptmode":
							int value = -1;
							// Only 0, 1 and 2 are accepted. A value such as "5" leaves the mode
							// unchanged.
							if (int.TryParse(reader.Value, out value) && value >= 0 && value < 3)
							{
								StartupScriptMode = (StartupScriptMode)value;
							}
							break;
						default:
							break;
						}
					}
					break;
				case XmlNodeType.EndElement:
					// Resetting the name here means text outside a child element is ignored.
					node = null;
					if (reader.Name == "user")
					{
						return true;
					}
					break;
				}
			}
			return false;
		}
	}

	public class FTPUsers : List<FTPUser>
	{
		public string Path { get; private set; }

		internal void Save(string path)
		{
			// A null argument falls back to the Path set by Load. If both are null, nothing is
			// written.
			path = (path ?? Path);
			if (path == null)
			{
				return;
			}
			var settings = new XmlWriterSettings();
			settings.Indent = true;
			using (var writer = XmlWriter.Create(path, settings))
			{
				writer.WriteStartDocument();
				writer.WriteStartElement("quarovio_ftp_users");
				foreach (FTPUser user in this)
				{
					writer.WriteStartElement("user");
					writer.WriteElementString("name", user.Name);
					writer.WriteElementString("e-mail", user.EMail);
					writer.WriteElementString("connection", user.Connection);
					foreach (var id in user.LanguageIDs)
					{
						writer.WriteElementString("language", id.ToString());
					}
					// The mode is written as an integer so that ReadData's range check can read it
					// back.
					writer.WriteElementString("startupscriptmode", ((int)user.StartupScriptMode).ToString());
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
				writer.WriteEndDocument();
				writer.Close();
			}
		}

		internal void Load(string path, bool clear = true)
		{
			if (clear)
			{
				Clear();
			}
			if (path == null || !File.Exists(path))
			{
				return;
			}
			Path = path;
			if (!File.Exists(path))
			{
				return;
			}
			var root = false;
			// DTDs are ignored and no resolver is set, so external resources are not loaded.
			using (XmlReader reader = new XmlTextReader(path) { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null })
			{
				FTPUser user = null;
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
					case XmlNodeType.Element:
						// User elements count only after the root element has been seen.
						if (reader.Name == "quarovio_ftp_users")
						{
							root = true;
						}
						else if (root && reader.Name == "user")
						{
							user = new FTPUser();
							if (user.ReadData(reader))
							{
								// Records equal in name, e-mail, connection and mode are dropped.
								// Language IDs are not compared.
								if (Find(n => n.Name == user.Name && n.EMail == user.EMail && n.Connection == user.Connection && n.StartupScriptMode == user.StartupScriptMode) == null)
								{
									if (Find(n => n.Name == user.Name) != null)
									{
										user.Name = GetUserName(user.Name);
									}
									Add(user);
								}
							}
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// With "bob" and "bob_1" taken, this returns "bob_2".
		/// </summary>
		private string GetUserName(string p)
		{
			if (Find(p) == null)
			{
				return p;
			}
			var i = 1;
			for (; ; )
			{
				if (Find(p + "_" + i) == null)
				{
					return p + "_" + i;
				}
				i++;
			}
		}

		internal FTPUser Find(string name)
		{
			foreach (FTPUser user in this)
			{
				if (user.Name == name)
				{
					return user;
				}
			}
			return null;
		}

		/// <summary>
		/// index selects the index-th candidate in list order. If index is past the end, the first
		/// candidate is returned. For example, with compatible users A and B, index 1 gives B and
		/// index 5 gives A. If no user matches at any step, the method returns null.
		/// </summary>
		internal FTPUser FindBestMatch(int lcid, string def, int index)
		{
			FTPUser user;
			if (!string.IsNullOrEmpty(def))
			{
				user = Find(def);
				if (user != null)
				{
					return user;
				}
			}
			user = null;
			foreach (FTPUser test in this)
			{
				if (test.IsMatchingLanguage(lcid))
				{
					if (user == null)
					{
						user = test;
					}
					if (index == 0)
					{
						return test;
					}
					index--;
				}
			}
			if (user != null)
			{
				return user;
			}
			foreach (FTPUser test in this)
			{
				if (test.LanguageIDs.Count <= 0)
				{
					if (user == null)
					{
						user = test;
					}
					if (index == 0)
					{
						return test;
					}
					index--;
				}
			}
			if (user != null)
			{
				return user;
			}
			return null;
		}
	}
}
