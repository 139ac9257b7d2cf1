namespace Garletor.BestMatchService.Contracts.Translation.V2
{
    /// <summary>Define a language and locale pair.</summary>
    public class LanguagePairContract
    {
        /// <summary>The source language and locale.</summary>
        public string Source { get; set; }

        /// <summary>The target language and locale.</summary>
        public string Target { get; set; }
    }
}
