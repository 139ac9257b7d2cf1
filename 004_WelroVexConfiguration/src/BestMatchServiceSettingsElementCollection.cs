/*
 * Keyed collection of name/value settings, used for the tracking and auth0 groups of the service
 * settings section. Entries are read from "setting" elements and keyed by their name, and the
 * string indexer and AddSetting replace an existing entry with the same name rather than adding a
 * second one.
 */
using System.Configuration;

namespace WelroVex.Configuration
{
    public class BestMatchServiceSettingsElementCollection : ConfigurationElementCollection
    {
        public BestMatchServiceSettingsElementCollection()
        {
            AddElementName = "setting";      
        }
     
        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                // AddRemoveClearMap lets the file use add, remove and clear directives, with add
                // renamed to "setting" in the constructor.
                return ConfigurationElementCollectionType.AddRemoveClearMap;
            }
        }

        public BestMatchServiceSettingsElement this[int index]
        {
            get
            {
                return (BestMatchServiceSettingsElement)BaseGet(index);
            }
            set
            {
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }
                BaseAdd(index, value);
            }
        }

        /// <summary>
        /// The getter returns null when no entry has the key, which
        /// BestMatchServiceSettings.GetValue relies on.
        /// </summary>
        new public BestMatchServiceSettingsElement this[string key]
        {
            get
            {
                return (BestMatchServiceSettingsElement)BaseGet(key);
            }
            set
            {
                if (BaseGet(key) != null)
                {
                    BaseRemove(key);
                }
                BaseAdd(value);
            }
        }

        /// <summary>
        /// Returning false allows AddSetting and the indexer setters to change a collection that
        /// was loaded from a file.
        /// </summary>
        public override bool IsReadOnly()
        {
            return false;
        }

        public void AddSetting(string name, string value)
        {
            var element = CreateNewElement() as BestMatchServiceSettingsElement;
            element.Name = name;
            element.Value = value;
            this[name] = element;
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new BestMatchServiceSettingsElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((BestMatchServiceSettingsElement)element).Name;
        }
    }
}
