using System.Collections.Generic;
using System.IO;

namespace TelmeTo.Data
{
    /// <summary>
    ///     The chosen TMs in the order they are searched.
    /// </summary>
    public class WorldServerTMs : List<TMSettings>, IXMLSerialize
    {
        public void SerializeAttributes(XMLArchive ar) {}

        public void SerializeData(XMLArchive ar)
        {
            if (ar.IsStoring())
                foreach (var tm in this)
                    ar.WriteObject(tm, "tm");
            else
                ar.ReadChildElements(this);
        }

        public bool ReadXmlChildElement(string name, XMLArchive ar)
        {
            if (name != "tm")
                return false;
            var tm = new TMSettings();
            ar.ReadObject(tm);
            Add(tm);
            return true;
        }
    }

    /// <summary>
    ///     The chosen term databases in the order they are searched.
    /// </summary>
    public class WorldServerTDs : List<TDSettings>, IXMLSerialize
    {
        public void SerializeAttributes(XMLArchive ar) {}

        public void SerializeData(XMLArchive ar)
        {
            if (ar.IsStoring())
                foreach (var td in this)
                    ar.WriteObject(td, "td");
            else
                ar.ReadChildElements(this);
        }

        public bool ReadXmlChildElement(string name, XMLArchive ar)
        {
            if (name != "td")
                return false;
            var td = new TDSettings();
            ar.ReadObject(td);
            Add(td);
            return true;
        }
    }

    /// <summary>
    ///     The add-in's settings: server accounts, TMs and term databases (connections.xml).
    /// </summary>
    public class WorldServerSettings : IXMLSerialize
    {
        public WorldServerAccounts Accounts { get; } = new WorldServerAccounts();
        public WorldServerTMs TMs { get; } = new WorldServerTMs();
        public WorldServerTDs TDs { get; } = new WorldServerTDs();

        /// <summary>
        ///     Replaces the settings by those of the file; a missing file gives empty settings.
        /// </summary>
        public void LoadSettings(string path)
        {
            Accounts.Clear();
            TMs.Clear();
            TDs.Clear();
            if (File.Exists(path))
                XMLArchive.Load(path, this);

            var providers = new List<ProviderSettings>(TMs);
            providers.AddRange(TDs);
            foreach (var provider in providers)
                provider.Account = Accounts.FindAccountByID(provider.AccountID);
        }

        public void SaveSettings(string path)
        {
            XMLArchive.Save(path, this, "connections");
        }

        /// <summary>
        ///     Changes with any setting, so cached connections are rebuilt when the settings change.
        /// </summary>
        public override int GetHashCode()
        {
            return XMLArchive.Write(this, "connections").OuterXml.GetHashCode();
        }

        public void SerializeAttributes(XMLArchive ar) {}

        public void SerializeData(XMLArchive ar)
        {
            if (ar.IsStoring())
            {
                ar.WriteObject(Accounts, "servers");
                ar.WriteObject(TMs, "tms");
                ar.WriteObject(TDs, "tds");
            }
            else
            {
                ar.ReadChildElements(this);
            }
        }

        public bool ReadXmlChildElement(string name, XMLArchive ar)
        {
            switch (name)
            {
                case "servers":
                    ar.ReadObject(Accounts);
                    return true;
                case "tms":
                    ar.ReadObject(TMs);
                    return true;
                case "tds":
                    ar.ReadObject(TDs);
                    return true;
            }
            return false;
        }
    }
}
