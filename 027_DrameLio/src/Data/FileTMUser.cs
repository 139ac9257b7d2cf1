/*
 * Holds the access mode, password and remember-password flag for a translation memory file user,
 * and moves them to and from a TMUser XML element. Load reads the element's children back by name,
 * Save writes them in the same shape, and Clone copies all three settings into a new instance.
 */
using DrameLio.Contracts;
using System;
using System.Xml;

namespace DrameLio.Data
{
    public class FileTMUser : IBaseSetupVersion, ICloneable
    {
        public FileTMUser() {}

        public PETranslationMemoryFileAccessMode AccessMode { get; set; }
        public string Password { get; set; }
        
        public bool RememberPassword { get; set; }

        /// <summary>
        /// Reads forward, remembering the most recent element name so the next text node goes to
        /// the matching property. Unknown names are skipped, and the loop stops at the closing
        /// TMUser tag or at the end of input. An empty element yields no text node, so its property
        /// keeps its prior value. The result is always true.
        /// </summary>
        public bool Load(XmlTextReader xmlTextReader, int fileVersion)
        {
            bool result = true;
            string name = string.Empty;
            while (xmlTextReader.Read())
            {
                switch (xmlTextReader.NodeType)
                {
                    case XmlNodeType.Element:
                        name = xmlTextReader.Name;
                        break;

                    case XmlNodeType.Text:
                        switch (name)
                        {
                            case "AccessMode":
                                // Enum.Parse throws on text that is not a defined member name.
                                AccessMode = (PETranslationMemoryFileAccessMode)Enum.Parse(typeof(PETranslationMemoryFileAccessMode), xmlTextReader.Value);
                                break;

                            case "Password":
                                // The file version picks the decryption variant, while Save always
                                // encrypts with true.
                                Password = DataProtector.DecryptData(xmlTextReader.Value, PConstants.UseNewPassword(fileVersion));
                                break;

                            case "RememberPassword":
                                RememberPassword = xmlTextReader.Value == "1" ? true : false;
                                break;
                        }
                        break;
                }

                if (xmlTextReader.NodeType == XmlNodeType.EndElement && xmlTextReader.Name.Equals("TMUser"))
                {
                    break;
                }
            }
            return result;
        }

        public bool Save(XmlTextWriter xmlTextWriter)
        {
            xmlTextWriter.WriteStartElement("TMUser");
            xmlTextWriter.WriteElementString("AccessMode", Enum.GetName(typeof(PETranslationMemoryFileAccessMode), AccessMode));
            xmlTextWriter.WriteElementString("Password", DataProtector.EncryptData(Password, true));
            xmlTextWriter.WriteElementString("RememberPassword", RememberPassword ? "1" : "0");
            xmlTextWriter.WriteEndElement();
            return true;
        }
        public object Clone()
        {
            FileTMUser user = new FileTMUser();

            user.AccessMode = AccessMode;
            user.Password = Password;
            user.RememberPassword = RememberPassword;
            return user;
        }
    }
}
