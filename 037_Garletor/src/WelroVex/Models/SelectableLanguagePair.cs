using System.Collections.Generic;

namespace WelroVex.Models
{
    /// <summary>A row of the engine grid: a language pair, whether it is used and the engine (vertical) chosen for it.</summary>
    public class SelectableLanguagePair : LanguagePair
    {
        public SelectableLanguagePair(LanguagePair languagePair)
        {
            From = languagePair.From;
            To = languagePair.To;
            DomainCode = languagePair.DomainCode;
            DomainDescription = languagePair.DomainDescription;
            Selected = true;
        }

        public string DisplayName
        {
            get { return (From?.Name ?? From?.Code) + " > " + (To?.Name ?? To?.Code); }
        }

        public bool Selected { get; set; }
        public List<Vertical> AvailableVerticals { get; } = new List<Vertical>();
        public Vertical SelectedVertical { get; set; }
    }
}
