/*
 * Persists four export and import options in XLIFFSettings.xml in the add-in's data folder. Load
 * keeps the field defaults when the file is missing. If parsing fails, it keeps the values read
 * before the failure and raises no error. Booleans are stored as 0 or 1. Save rewrites the whole
 * file each time, with one Option element per field under a Settings root.
 */
using System;
using System.Text;
using Pass.AddIn.Framework;
using System.IO;
using System.Xml;

namespace AlvoTec
{
	public class AddInSettings
	{
		/// <summary>
		/// ExportWriter uses this as the filtered_strings value when the project carries no
		/// automation data. It defaults to 0.
		/// </summary>
		public int FilterTranslated;
		public bool Exp100MatchAsConfirmed = true;
		public bool UpdateLockedStrings = false;
		public bool UpdateLockedOutsideStrings = false;

		public void Load()
		{
			string cfg_file = get_settings_file();
			if (!File.Exists(cfg_file))
			{
				return;
			}
			try
			{
				XmlDocument xdoc = new XmlDocument();
				xdoc.Load(cfg_file);

				FilterTranslated = ReadInt(xdoc, "FilterTranslated", 0);
				Exp100MatchAsConfirmed = (ReadInt(xdoc, "Exp100MatchAsConfirmed", 1) != 0);
				UpdateLockedStrings = (ReadInt(xdoc, "UpdateLockedStrings", 0) != 0);
				UpdateLockedOutsideStrings = (ReadInt(xdoc, "UpdateLockedOutsideStrings", 0) != 0);
			}
			catch
			{ }
		}

		int ReadInt(XmlDocument xdoc, string name, int defValue = 0)
		{
			// Example: for "UpdateLockedStrings" this matches <Option name="UpdateLockedStrings"
			// value="1"/> under Settings and returns 1. A missing option yields defValue. A
			// non-numeric value throws, and Load catches it.
			XmlNode nd = xdoc.SelectSingleNode("/Settings/Option[@name='" + name + "']/@value");
			if (nd != null)
			{
				return Int32.Parse(nd.Value);
			}
			return defValue;
		}
		public void Save()
		{
			// UTF8Encoding(false) writes the file without a byte-order mark.
			XmlTextWriter writer = new XmlTextWriter(get_settings_file(), new System.Text.UTF8Encoding(false));

			writer.Formatting = Formatting.Indented;
			writer.WriteStartDocument();
			writer.WriteStartElement("Settings");

			WriteInt(writer, "FilterTranslated", FilterTranslated);
			WriteInt(writer, "Exp100MatchAsConfirmed", Exp100MatchAsConfirmed ? 1 : 0);
			WriteInt(writer, "UpdateLockedStrings", UpdateLockedStrings ? 1 : 0);
			WriteInt(writer, "UpdateLockedOutsideStrings", UpdateLockedOutsideStrings ? 1 : 0);

			writer.WriteEndElement();
			writer.Flush();
			writer.Close();
		}

		void WriteInt(XmlTextWriter writer, string name, int value)
		{
			writer.WriteStartElement("Option");
			writer.WriteStartAttribute("name");
			writer.WriteValue(name);
			// Starting the value attribute ends the open name attribute, so only this second
			// attribute needs an explicit end.
			writer.WriteStartAttribute("value");
			writer.WriteValue(value.ToString());
			writer.WriteEndAttribute();
			writer.WriteEndElement();
		}

		private string get_settings_file()
		{
			return Path.Combine(AddInComponent.AddIn.GetDataFolder(), "XLIFFSettings.xml");
		}
	}
}
