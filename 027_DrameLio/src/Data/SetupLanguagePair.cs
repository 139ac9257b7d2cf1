using System.Globalization;
using System.Xml;
using DrameLio.Contracts;
using DrameLio.Tools;

namespace DrameLio.Data
{
    /// <summary>The settings of one language pair: its TMs, search, penalties, filters and update options.</summary>
    public class SetupLanguagePair : SetupAllLanguagePair, ISetupLanguagePair
    {
        public SetupLanguagePair(CultureInfo sourceLanguage, CultureInfo targetLanguage)
        {
            SourceLanguage = sourceLanguage;
            TargetLanguage = targetLanguage;
        }

        public bool AllowLanguageBaseChecking { get; set; }
        public bool ShowSystemFields { get; set; }
        public CultureInfo SourceLanguage { get; private set; }
        public CultureInfo TargetLanguage { get; private set; }

        public new string GetLanguageDirection()
        {
            return PTools.GetLanguageDirection(SourceLanguage, TargetLanguage);
        }

        public new bool Load(XmlTextReader xmlTextReader, int fileVersion)
        {
            AllowLanguageBaseChecking = xmlTextReader.GetAttribute(PConstants.AttrAllowLanguageBaseChecking) == "1";
            ShowSystemFields = xmlTextReader.GetAttribute(PConstants.AttrShowSystemFields) == "1";
            while (xmlTextReader.Read())
            {
                if (xmlTextReader.NodeType == XmlNodeType.Element)
                    LoadSettings(xmlTextReader, fileVersion);
                if (xmlTextReader.NodeType == XmlNodeType.EndElement && xmlTextReader.Name.Equals(PConstants.LanguagePair))
                    break;
            }
            return true;
        }

        public new bool Save(XmlTextWriter xmlTextWriter)
        {
            xmlTextWriter.WriteStartElement(PConstants.LanguagePair);
            xmlTextWriter.WriteAttributeString(PConstants.AttrSourceLanguage, SourceLanguage.Name);
            xmlTextWriter.WriteAttributeString(PConstants.AttrTargetLanguage, TargetLanguage.Name);
            xmlTextWriter.WriteAttributeString(PConstants.AttrAllowLanguageBaseChecking, AllowLanguageBaseChecking ? "1" : "0");
            xmlTextWriter.WriteAttributeString(PConstants.AttrShowSystemFields, ShowSystemFields ? "1" : "0");
            SaveSettings(xmlTextWriter);
            xmlTextWriter.WriteEndElement();
            return true;
        }

        public new object Clone()
        {
            SetupLanguagePair copy = new SetupLanguagePair(SourceLanguage, TargetLanguage);
            copy.AllowLanguageBaseChecking = AllowLanguageBaseChecking;
            copy.ShowSystemFields = ShowSystemFields;
            CloneSettings(copy);
            return copy;
        }
    }

    /// <summary>Options of the whole add-in (none are kept yet beyond the element itself).</summary>
    public class SetupOptions : ISetupOptions
    {
        public bool Load(XmlTextReader xmlTextReader)
        {
            return true;
        }

        public bool Save(XmlTextWriter xmlTextWriter)
        {
            xmlTextWriter.WriteStartElement(PConstants.SetupOptions);
            xmlTextWriter.WriteEndElement();
            return true;
        }

        public object Clone()
        {
            return new SetupOptions();
        }
    }
}
