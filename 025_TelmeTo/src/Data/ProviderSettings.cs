using Com.Idiominc.Webservices.Client.Td;
using Com.Idiominc.Webservices.Client.Tm;

namespace TelmeTo.Data
{
    /// <summary>
    ///     A TM or term database chosen on a server account, with what it is used for.
    /// </summary>
    public class ProviderSettings : IXMLSerialize
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public AccountSettings Account { get; set; }
        /// <summary>
        ///     The account's ID as read, until the settings find the account.
        /// </summary>
        public string AccountID { get; set; }
        public bool IsGroup { get; set; }
        public bool Enable { get; set; }
        public bool UseForUpdate { get; set; }

        protected ProviderSettings()
        {
            Name = "";
            Description = "";
            Enable = true;
        }

        protected ProviderSettings(AccountSettings account, string name, string description) : this()
        {
            Account = account;
            AccountID = account.ID;
            Name = name;
            Description = description;
        }

        public virtual void SerializeAttributes(XMLArchive ar)
        {
            Name = ar.SerializeAttributeR(Name, "name");
            Description = ar.SerializeAttributeR(Description, "description");
            AccountID = ar.SerializeAttributeR(Account != null ? Account.ID : AccountID, "account");
            Enable = ar.SerializeAttributeR(Enable, "enable");
            UseForUpdate = ar.SerializeAttributeR(UseForUpdate, "update");
        }

        public void SerializeData(XMLArchive ar) {}

        public bool ReadXmlChildElement(string name, XMLArchive ar)
        {
            return false;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    ///     A translation memory and its use for pre-translation, fuzzy matches, concordance and update.
    /// </summary>
    public class TMSettings : ProviderSettings
    {
        public bool UseForPreTranslation { get; set; }
        public bool UseForFuzzy { get; set; }
        public bool UseForConcordance { get; set; }
        /// <summary>
        ///     Subtracted from each fuzzy score.
        /// </summary>
        public int Penalty { get; set; }

        public TMSettings()
        {
            UseForPreTranslation = UseForFuzzy = UseForConcordance = true;
        }

        public TMSettings(AccountSettings account, WSTm tm) : base(account, tm.getName, tm.getDescription)
        {
            UseForPreTranslation = UseForFuzzy = UseForConcordance = true;
        }

        public override void SerializeAttributes(XMLArchive ar)
        {
            base.SerializeAttributes(ar);
            UseForPreTranslation = ar.SerializeAttributeR(UseForPreTranslation, "pretranslation");
            UseForFuzzy = ar.SerializeAttributeR(UseForFuzzy, "fuzzy");
            UseForConcordance = ar.SerializeAttributeR(UseForConcordance, "concordance");
            Penalty = ar.SerializeAttributeR(Penalty, "penalty");
        }
    }

    /// <summary>
    ///     A term database and its use for terminology lookups and update.
    /// </summary>
    public class TDSettings : ProviderSettings
    {
        public bool UseForTerminology { get; set; }

        public TDSettings()
        {
            UseForTerminology = true;
        }

        public TDSettings(AccountSettings account, WSTd td) : base(account, td.getName, td.getDescription)
        {
            UseForTerminology = true;
        }

        public override void SerializeAttributes(XMLArchive ar)
        {
            base.SerializeAttributes(ar);
            UseForTerminology = ar.SerializeAttributeR(UseForTerminology, "terminology");
        }
    }
}
