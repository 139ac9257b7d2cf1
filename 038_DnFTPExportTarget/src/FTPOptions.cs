/*
 * Holds the add-in's FTP export settings, mainly e-mail text and SMTP or MAPI delivery options,
 * and stores them as XML in options.dat in the add-in's data folder. Load first applies
 * SetDefaults and then overwrites each property whose element appears in the file, so any setting
 * the file lacks keeps its default. Save writes every property back under the same element names
 * Load matches, so a rename in one method must be made in the other. The SMTP password exists only
 * in encrypted form in memory and on disk, and is decrypted only when SMTPPassword is read.
 */
using System.IO;
using System.Xml;

namespace DnFTPExportTarget
{
    public class FTPOptions
    {
        public string ImportTargetFolder { get; set; }

        public string EMailFrom { get; set; }
        public string EMailSubjectExport { get; set; }
        public string EMailBodyExport { get; set; }
        public string EMailSubjectUpdate { get; set; }
        public string EMailBodyUpdate { get; set; }
        public EMailMode EMailMode { get; set; }
        public string SMTPHost { get; set; }
        public int SMTPPort { get; set; }
        public bool EnableSsl { get; set; }
        public string SMTPLogin { get; set; }
        public string SMTPEncryptedPassword { get; set; }

        /// <summary>
        /// Both accessors call Encryption with the same constant, so a value set here can be read
        /// back; Save and Load move only SMTPEncryptedPassword, and the plain text is never
        /// written.
        /// </summary>
        public string SMTPPassword
        {
            get { return Encryption.DecryptString(this.SMTPEncryptedPassword, "quarovio11"); }
            set { this.SMTPEncryptedPassword = Encryption.EncryptString(value, "quarovio11"); }
        }

        public bool MAPIDialog { get; set; }
        public bool SendEmailOnUpdate { get; set; }

        /// <summary>
        /// Private and called only at the start of Load, so a freshly constructed instance has none
        /// of these values until Load runs.
        /// </summary>
        private void SetDefaults()
        {
            // The as cast yields null if the application property is not a string.
            this.ImportTargetFolder = AddInComponent.AppTools.GetProperty(Pass.AddIn.Core.ATProperties.ImportFilesPath) as string;

            this.EMailSubjectExport = "Translating with Passolo";
            // The body text carries literal <UserName> and <BundleNames> markers, and the export
            // and update bodies are built in two steps with +=.
            this.EMailBodyExport = "Hello <UserName>\r\n\r\nAttached is one or more Passolo script files for translation of\r\n\r\n";
            this.EMailBodyExport += "<BundleNames>\r\nOpen the script file with Passolo to download the translation bundle.";

            this.EMailSubjectUpdate = "Translating with Passolo (Bundle Update)";
            this.EMailBodyUpdate = "Hello <UserName>\r\n\r\nThe project has been updated.\r\n\r\n";
            this.EMailBodyUpdate += "<BundleNames>\r\nPerform a \"Synchronize Exports\" or read updates using \"Export Manager\"";

            this.SMTPPort = 25;
            this.EnableSsl = false;
            this.EMailMode = EMailMode.MAPI;
            this.MAPIDialog = true;
            this.SendEmailOnUpdate = true;
        }

        /// <summary>
        /// Save the settings to file
        /// </summary>
        internal void Save()
        {
            // The path must match the one in Load; the file holds XML despite its .dat extension.
            string settingsFile = AddInComponent.AddIn.GetDataFolder() + @"\options.dat";

            var XMLSettings = new XmlWriterSettings();
            XMLSettings.Indent = true;
            using (var writer = XmlWriter.Create(settingsFile, XMLSettings))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("quarovio_ftp_options");
                writer.WriteElementString("targetfolder", this.ImportTargetFolder);
                writer.WriteElementString("EMailFrom", this.EMailFrom);
                writer.WriteElementString("EMailSubjectExport", this.EMailSubjectExport);
                writer.WriteElementString("EMailBodyExport", this.EMailBodyExport);
                writer.WriteElementString("EMailSubjectUpdate", this.EMailSubjectUpdate);
                writer.WriteElementString("EMailBodyUpdate", this.EMailBodyUpdate);
                // The enum is stored as its integer value, which Load parses back with
                // int.TryParse.
                writer.WriteElementString("EMailMode", ((int)this.EMailMode).ToString());
                writer.WriteElementString("SMTPHost", this.SMTPHost);
                writer.WriteElementString("SMTPPort", this.SMTPPort.ToString());
                // Booleans are written as lowercase "true"/"false" because Load treats only the
                // exact text "true" as true.
                writer.WriteElementString("SMTPEnableSsl", this.EnableSsl ? "true" : "false");
                writer.WriteElementString("SMTPLogin", this.SMTPLogin);
                writer.WriteElementString("SMTPPassword", this.SMTPEncryptedPassword);
                writer.WriteElementString("MAPIDialog", this.MAPIDialog ? "true" : "false");
                writer.WriteElementString("SendEmailOnUpdate", this.SendEmailOnUpdate ? "true" : "false");
                writer.WriteEndElement();
                writer.WriteEndDocument();
                // The using block also disposes the writer, so this explicit Close only ends the
                // output sooner.
                writer.Close();
            }
        }

        /// <summary>
        /// Load the settings from file
        /// </summary>
        internal void Load()
        {
            // Defaults are set before the existence check, so a missing file still leaves a fully
            // initialised object.
            this.SetDefaults();
            string settingsFile = AddInComponent.AddIn.GetDataFolder() + @"\options.dat";
            if (!File.Exists(settingsFile)) return;

            // Child elements count only after the root element has been seen; elements before it
            // are ignored.
            bool bOptions = false;
            // DTDs are skipped and no external resources are resolved while reading.
            using (System.Xml.XmlReader reader = new System.Xml.XmlTextReader(settingsFile) { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null })
            {
                string currentName = null;
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (reader.Name == "quarovio_ftp_options")
                            {
                                // <quarovio_ftp_options>
                                bOptions = true;
                            }
                            else if (bOptions)
                            {
                                // The element name is remembered so the Text node that follows can
                                // be routed to the matching property.
                                currentName = reader.Name;
                            }
                            break;
                        case XmlNodeType.Text:
                            // An element with no text produces no Text node, so its property keeps
                            // the default; whitespace from indentation arrives as a Whitespace
                            // node, not Text, and is ignored.
                            if (!string.IsNullOrEmpty(currentName))
                            {
                                switch (currentName)
                                {
                                    case "targetfolder":
                                        this.ImportTargetFolder = reader.Value;
                                        break;
                                    case "EMailFrom":
                                        this.EMailFrom = reader.Value;
                                        break;
                                    // Either element name fills the export subject, and likewise
                                    // for the body below; if both appear, the later one in the
                                    // file wins.
                                    case "EMailSubject":
                                    case "EMailSubjectExport":
                                        this.EMailSubjectExport = reader.Value;
                                        break;
                                    case "EMailBody":
                                    case "EMailBodyExport":
                                        this.EMailBodyExport = reader.Value;
                                        break;
                                    case "EMailSubjectUpdate":
                                        this.EMailSubjectUpdate = reader.Value;
                                        break;
                                    case "EMailBodyUpdate":
                                        this.EMailBodyUpdate = reader.Value;
                                        break;
                                    case "EMailMode":
                                        int mode = -1;
                                        // Any integer text is cast straight to EMailMode;
                                        // non-numeric text leaves the default MAPI mode.
                                        if (int.TryParse(reader.Value, out mode))
                                            this.EMailMode = (EMailMode)mode;
                                        break;
                                    case "SMTPHost":
                                        this.SMTPHost = reader.Value;
                                        break;
                                    case "SMTPPort":
                                        int port = -1;
                                        // Non-numeric text leaves the default port 25; for example
                                        // "587" sets 587.
                                        if (int.TryParse(reader.Value, out port))
                                            this.SMTPPort = port;
                                        break;
                                    case "SMTPEnableSsl":
                                        // Any text other than exactly "true", such as "True" or
                                        // "1", gives false.
                                        this.EnableSsl = (reader.Value == "true");
                                        break;
                                    case "SMTPLogin":
                                        this.SMTPLogin = reader.Value;
                                        break;
                                    case "SMTPPassword":
                                        // The stored ciphertext is taken as is; it is decrypted
                                        // only when SMTPPassword is read.
                                        this.SMTPEncryptedPassword = reader.Value;
                                        break;
                                    case "MAPIDialog":
                                        this.MAPIDialog = (reader.Value == "true");
                                        break;
                                    case "SendEmailOnUpdate":
                                        this.SendEmailOnUpdate = (reader.Value == "true");
                                        break;
                                }
                            }
                            break;
                        case XmlNodeType.EndElement:
                            // Clearing the name stops text that follows a closing tag from being
                            // assigned to the element just closed.
                            currentName = null;
                            break;
                    }
                }
            }
        }

    }
}
