using System.Xml;
using DrameLio.Contracts;

namespace DrameLio.Data
{
    /// <summary>Penalties (in percent points) the TM search applies for formatting and auto-localization differences.</summary>
    public class SetupPenalties : ISetupPenalties
    {
        public int MissingFormatting { get; set; }
        public int DifferentFormatting { get; set; }
        public int MultipleTranslation { get; set; }
        public int AutoLocalization { get; set; }
        public int TextReplacement { get; set; }

        public static bool operator ==(SetupPenalties a, SetupPenalties b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if ((a is null) || (b is null))
                return false;
            return a.MissingFormatting == b.MissingFormatting && a.DifferentFormatting == b.DifferentFormatting &&
                a.MultipleTranslation == b.MultipleTranslation && a.AutoLocalization == b.AutoLocalization && a.TextReplacement == b.TextReplacement;
        }

        public static bool operator !=(SetupPenalties a, SetupPenalties b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is SetupPenalties && this == (SetupPenalties)obj; }
        public override int GetHashCode() { return MissingFormatting ^ DifferentFormatting ^ MultipleTranslation; }

        public bool Load(XmlTextReader xmlTextReader)
        {
            string name = string.Empty;
            while (xmlTextReader.Read())
            {
                if (xmlTextReader.NodeType == XmlNodeType.Element)
                    name = xmlTextReader.Name;
                else if (xmlTextReader.NodeType == XmlNodeType.Text)
                {
                    int value = int.Parse(xmlTextReader.Value);
                    switch (name)
                    {
                        case PConstants.MissingFormatting: MissingFormatting = value; break;
                        case PConstants.DifferentFormatting: DifferentFormatting = value; break;
                        case PConstants.MultipleTranslation: MultipleTranslation = value; break;
                        case PConstants.AutoLocalization: AutoLocalization = value; break;
                        case PConstants.TextReplacement: TextReplacement = value; break;
                    }
                }
                if (xmlTextReader.NodeType == XmlNodeType.EndElement && xmlTextReader.Name.Equals(PConstants.PenaltiesOption))
                    break;
            }
            return true;
        }

        public bool Save(XmlTextWriter xmlTextWriter)
        {
            xmlTextWriter.WriteStartElement(PConstants.PenaltiesOption);
            xmlTextWriter.WriteElementString(PConstants.MissingFormatting, MissingFormatting.ToString());
            xmlTextWriter.WriteElementString(PConstants.DifferentFormatting, DifferentFormatting.ToString());
            xmlTextWriter.WriteElementString(PConstants.MultipleTranslation, MultipleTranslation.ToString());
            xmlTextWriter.WriteElementString(PConstants.AutoLocalization, AutoLocalization.ToString());
            xmlTextWriter.WriteElementString(PConstants.TextReplacement, TextReplacement.ToString());
            xmlTextWriter.WriteEndElement();
            return true;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
