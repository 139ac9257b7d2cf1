/*
 * Pairs a language pair with its domain code and description.
 */
using Newtonsoft.Json;
using System;

namespace WelroVex.Models
{
    public class Vertical
    {
        [JsonProperty( PropertyName = "languagePair" )]
        public LanguagePair LanguagePair { get; set; }

        private String domainCode;

        /// <summary>
        /// While LanguagePair is set, the value is read from and written to it. Otherwise the value
        /// lives in the backing field. A value set before LanguagePair is assigned is therefore
        /// hidden once it is assigned.
        /// </summary>
        public string DomainCode
        {
            get
            {
                if ( LanguagePair != null )
                    return LanguagePair.DomainCode;
                return domainCode;
            }
            set
            {
                if ( LanguagePair != null )
                    LanguagePair.DomainCode = value;
                else
                    domainCode = value;
            }
        }

        private String domainDescription;

        public string DomainDescription
        {
            get
            {
                if ( LanguagePair != null )
                    return LanguagePair.DomainDescription;
                return domainDescription;
            }
            set
            {
                if ( LanguagePair != null )
                    LanguagePair.DomainDescription = value;
                else
                    domainDescription = value;
            }
        }
    }
}
