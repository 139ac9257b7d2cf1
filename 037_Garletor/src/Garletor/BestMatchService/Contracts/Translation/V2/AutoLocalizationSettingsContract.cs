/*
 * Gathers auto-localization options as strings: long and short date and time patterns, unit
 * separation mode and separator, the parameters source and disabled recognizers.
 */
namespace Garletor.BestMatchService.Contracts.Translation.V2
{
    public class AutoLocalizationSettingsContract
    {
        public string LongDatePattern { get; set; }
        public string ShortDatePattern { get; set; }
        public string LongTimePattern { get; set; }
        public string UnitSeparationMode { get; set; }
        public string UnitSeparator { get; set; }
        public string ShortTimePattern { get; set; }
        public string LocalizationParametersSource { get; set; }
        public string DisabledRecognizers { get; set; }
    }
}
