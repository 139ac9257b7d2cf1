using System.Xml;
using DrameLio.Contracts;

namespace DrameLio.Data
{
    /// <summary>One named filter: a penalty applied to matches that meet its conditions.</summary>
    public class SetupFilterPenalty : ISetupFilterPenalty
    {
        public SetupFilterPenalty()
        {
            Conditions = new SetupFilterConditions();
            Reset();
        }

        public string Name { get; set; }
        public int Penalty { get; set; }
        public bool UseParentheses { get; set; }
        public SetupFilterConditions Conditions { get; private set; }

        public void Reset()
        {
            Name = string.Empty;
            Penalty = 0;
            UseParentheses = false;
            Conditions.Clear();
        }

        public static bool operator ==(SetupFilterPenalty a, SetupFilterPenalty b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if ((a is null) || (b is null))
                return false;
            return a.Name == b.Name && a.Penalty == b.Penalty && a.UseParentheses == b.UseParentheses && a.Conditions == b.Conditions;
        }

        public static bool operator !=(SetupFilterPenalty a, SetupFilterPenalty b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is SetupFilterPenalty && this == (SetupFilterPenalty)obj; }
        public override int GetHashCode() { return Penalty; }

        public bool Load(XmlTextReader xmlTextReader)
        {
            string element = xmlTextReader.Name;
            string name = string.Empty;
            if (xmlTextReader.IsEmptyElement)
                return true;
            while (xmlTextReader.Read())
            {
                if (xmlTextReader.NodeType == XmlNodeType.Element)
                {
                    name = xmlTextReader.Name;
                    if (name == PConstants.FilterConditions && !xmlTextReader.IsEmptyElement)
                        Conditions.Load(xmlTextReader);
                }
                else if (xmlTextReader.NodeType == XmlNodeType.Text)
                {
                    switch (name)
                    {
                        case "Name": Name = xmlTextReader.Value; break;
                        case PConstants.Penalty: Penalty = int.Parse(xmlTextReader.Value); break;
                        case PConstants.UseParentheses: UseParentheses = xmlTextReader.Value == "1"; break;
                    }
                }
                if (xmlTextReader.NodeType == XmlNodeType.EndElement && xmlTextReader.Name.Equals(element))
                    break;
            }
            return true;
        }

        public bool Save(XmlTextWriter xmlTextWriter)
        {
            return Save(xmlTextWriter, PConstants.FilterPenalty);
        }

        public bool Save(XmlTextWriter xmlTextWriter, string element)
        {
            xmlTextWriter.WriteStartElement(element);
            xmlTextWriter.WriteElementString("Name", Name);
            xmlTextWriter.WriteElementString(PConstants.Penalty, Penalty.ToString());
            xmlTextWriter.WriteElementString(PConstants.UseParentheses, UseParentheses ? "1" : "0");
            xmlTextWriter.WriteStartElement(PConstants.FilterConditions);
            Conditions.Save(xmlTextWriter);
            xmlTextWriter.WriteEndElement();
            xmlTextWriter.WriteEndElement();
            return true;
        }

        public object Clone()
        {
            SetupFilterPenalty copy = new SetupFilterPenalty();
            copy.Name = Name;
            copy.Penalty = Penalty;
            copy.UseParentheses = UseParentheses;
            foreach (ISetupFilterCondition condition in Conditions)
                copy.Conditions.Add((ISetupFilterCondition)condition.Clone());
            return copy;
        }
    }

    /// <summary>The filters of a language pair: the hard filter (matches failing it are dropped) and the filter penalties.</summary>
    public class SetupFilters : ISetupFilters
    {
        private SetupFilterPenalties _Penalties = new SetupFilterPenalties();

        public SetupFilters()
        {
            HardFilter = new SetupFilterPenalty();
        }

        public ISetupFilterPenalty HardFilter { get; set; }

        public static bool operator ==(SetupFilters a, SetupFilters b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if ((a is null) || (b is null))
                return false;
            return (a.HardFilter as SetupFilterPenalty) == (b.HardFilter as SetupFilterPenalty) && a._Penalties == b._Penalties;
        }

        public static bool operator !=(SetupFilters a, SetupFilters b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is SetupFilters && this == (SetupFilters)obj; }
        public override int GetHashCode() { return _Penalties.Count; }

        public int GetPenaltyCount() { return _Penalties.Count; }
        public void AddFilterPenalty(ISetupFilterPenalty penalty) { _Penalties.Add(penalty); }
        public ISetupFilterPenalty GetFilterPenalty(int index) { return _Penalties[index]; }
        public void RemovePenaltyAt(int index) { _Penalties.RemoveAt(index); }
        public void ClearPenalties() { _Penalties.Clear(); }

        public bool Load(XmlTextReader xmlTextReader)
        {
            if (xmlTextReader.IsEmptyElement)
                return true;
            while (xmlTextReader.Read())
            {
                if (xmlTextReader.NodeType == XmlNodeType.Element)
                {
                    if (xmlTextReader.Name == PConstants.HardFilterPenalty)
                        HardFilter.Load(xmlTextReader);
                    else if (xmlTextReader.Name == PConstants.FilterPenalties && !xmlTextReader.IsEmptyElement)
                        _Penalties.Load(xmlTextReader);
                }
                if (xmlTextReader.NodeType == XmlNodeType.EndElement && xmlTextReader.Name.Equals(PConstants.FiltersOption))
                    break;
            }
            return true;
        }

        public bool Save(XmlTextWriter xmlTextWriter)
        {
            xmlTextWriter.WriteStartElement(PConstants.FiltersOption);
            ((SetupFilterPenalty)HardFilter).Save(xmlTextWriter, PConstants.HardFilterPenalty);
            xmlTextWriter.WriteStartElement(PConstants.FilterPenalties);
            _Penalties.Save(xmlTextWriter);
            xmlTextWriter.WriteEndElement();
            xmlTextWriter.WriteEndElement();
            return true;
        }

        public object Clone()
        {
            SetupFilters copy = new SetupFilters();
            copy.HardFilter = (ISetupFilterPenalty)HardFilter.Clone();
            copy._Penalties = (SetupFilterPenalties)_Penalties.Clone();
            return copy;
        }
    }
}
