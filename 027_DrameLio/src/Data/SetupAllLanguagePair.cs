/*
 * Holds the settings shared by all language pairs: an active flag, a runtime state, the
 * translation memory list and the search, penalty, filter and update option groups. Most query
 * methods forward to the translation memory collection. Comparison, XML loading and saving, and
 * cloning each delegate to the same five option groups in turn, with Active handled here. State
 * takes part in none of them, so a cloned instance starts at Init.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using DrameLio.Contracts;
using DrameLio.Properties;
using DrameLio.Resources;
using Garletor.LanguagePlatform.Core;
using Garletor.LanguagePlatform.TranslationMemory;

namespace DrameLio.Data
{
    /// <summary>
    /// Represents all Language Pairs Settings Data.
    /// </summary>
    public class SetupAllLanguagePair : ISetupAllLanguagePair
    {
        /// <summary>
        /// Every option group starts as a new instance, so the forwarding methods below can use it
        /// without null checks. The pair starts out active.
        /// </summary>
        public SetupAllLanguagePair()
        {
            Active = true;
            State = PETMState.Init;
            TranslationMemories = new SetupTranslationMemories();
            Search = new SetupSearch();
            Penalties = new SetupPenalties();
            Filters = new SetupFilters();
            Update = new SetupUpdate();
        }
        #region Compare
        /// <summary>
        /// Compares Active, then each option group, stopping at the first difference. Each group is
        /// cast to its concrete class so that the class's == overload, where one is defined, is
        /// used instead of comparing interface references. A null on either side gives false.
        /// </summary>
        protected static bool IsEqual(SetupAllLanguagePair a, SetupAllLanguagePair b)
        {
            if ((null == a) || (null == b))
                return false;
            if (a.Active != b.Active)
                return false;
            var tma = a.TranslationMemories as SetupTranslationMemories;
            var tmb = b.TranslationMemories as SetupTranslationMemories;
            if (tma != tmb)
                return false;
            var sa = a.Search as SetupSearch;
            var sb = b.Search as SetupSearch;
            if (sa != sb)
                return false;
            var pa = a.Penalties as SetupPenalties;
            var pb = b.Penalties as SetupPenalties;
            if (pa != pb)
                return false;
            var fa = a.Filters as SetupFilters;
            var fb = b.Filters as SetupFilters;
            if (fa != fb)
                return false;
            var ua = a.Update as SetupUpdate;
            var ub = b.Update as SetupUpdate;
            if (ua != ub)
                return false;
            return true;
        }
        /// <summary>
        /// Identical references, including two nulls, are equal before IsEqual is reached.
        /// </summary>
        public static bool operator ==(SetupAllLanguagePair a, SetupAllLanguagePair b)
        {
            if (ReferenceEquals(a, b))
                return true;
            return IsEqual(a, b);
        }
        public static bool operator !=(SetupAllLanguagePair a, SetupAllLanguagePair b)
        {
            return !(a == b);
        }
        /// <summary>
        /// The same comparison as the static form, without null checks; Equals has already ruled
        /// out a null p.
        /// </summary>
        protected bool IsEqual(SetupAllLanguagePair p)
        {
            var tma = TranslationMemories as SetupTranslationMemories;
            var tmb = p.TranslationMemories as SetupTranslationMemories;
            var sa = Search as SetupSearch;
            var sb = p.Search as SetupSearch;
            var pa = Penalties as SetupPenalties;
            var pb = p.Penalties as SetupPenalties;
            var fa = Filters as SetupFilters;
            var fb = p.Filters as SetupFilters;
            var ua = Update as SetupUpdate;
            var ub = p.Update as SetupUpdate;
            return (Active == p.Active) &&
                (tma == tmb) &&
                (sa == sb) &&
                (pa == pb) &&
                (fa == fb) &&
                (ua == ub);
        }
        /// <summary>
        /// Requires the exact same runtime type, so a derived instance never equals a base
        /// instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (GetType() != obj.GetType())
                return false;
            var p = obj as SetupAllLanguagePair;
            if ((object)p == null)
                return false;
            return IsEqual(p);
        }
        #endregion

        #region Properties
        public bool Active { get; set; }
        public PETMState State { get; set; }

        public ISetupTranslationMemories TranslationMemories { get; set; }

        public ISetupSearch Search { get; set; }

        public ISetupPenalties Penalties { get; set; }

        public ISetupFilters Filters { get; set; }

        public ISetupUpdate Update { get; set; }

        /// <summary>
        /// Fixed label returned where a source-target direction would be.
        /// </summary>
        public string GetLanguageDirection()
        {
            return "All Language Pair";
        }

        public bool IsTranslationMemoryExist(string id)
        {
            return TranslationMemories.IsTranslationMemoryExist(id);
        }

        /// <summary>
        /// True when the collection's lookup returns any memory rather than null.
        /// </summary>
        public bool IsAnyTMForUpdate()
        {
            return (null != TranslationMemories.IsAnyTranslationMemoryForUpdate());
        }

        public bool IsMatchesOnlyFromFirstTM()
        {
            return Search.SearchMode == PESearchMode.MatchesFromFirst;
        }

        public int GetTranslationMemoryCount()
        {
            return TranslationMemories.GetTranslationMemoryCount();
        }

        public ISetupTranslationMemory GetTranslationMemory(string id)
        {
            return TranslationMemories.GetTranslationMemory(id);
        }

        public ISetupTranslationMemory GetTranslationMemory(int index)
        {
            return TranslationMemories.GetTranslationMemory(index);
        }

        /// <summary>
        /// Throws when a memory with the same Id is already present, so Ids stay unique in the
        /// list.
        /// </summary>
        public void AddTranslationMemory(ISetupTranslationMemory transMemory)
        {
            if (IsTranslationMemoryExist(transMemory.Id))
                throw new Exception("AddTranslationMemory: Already exists");
            TranslationMemories.AddTranslationMemory(transMemory);
        }

        /// <summary>
        /// Empties the memory list, the filter penalties and the update field values. Active and
        /// the search and penalty options keep their values.
        /// </summary>
        public void ClearLanguagePair()
        {
            // clear TM
            TranslationMemories.RemoveAllTranslationMemories();
            // clear Penalty settings
            Filters.ClearPenalties();
            // clear Field Values settings
            Update.ClearFieldValues();
        }
        #endregion

        #region Load/Save
        /// <summary>
        /// Handles the single element the reader is on, chosen by its name; unknown names are
        /// ignored. fileVersion is passed only to the translation memory loader.
        /// </summary>
        public void LoadSettings(XmlTextReader xmlTextReader, int fileVersion)
        {
            string name = xmlTextReader.Name;
            switch (name)
            {
                case "Active":
                    // Moves from the Active start tag to its text node; "1" means active and any
                    // other text means inactive.
                    xmlTextReader.Read();
                    Active = (xmlTextReader.Value == "1") ? true : false;
                    break;
                case "TranslationMemories":
                    // An empty element has no end tag for the nested loader to stop at, so the
                    // loader is not called and the list keeps its contents.
                    if (!xmlTextReader.IsEmptyElement)
                    {
                        TranslationMemories.Load(xmlTextReader, fileVersion);
                    }
                    break;
                case "SearchOption":
                    Search.Load(xmlTextReader);
                    break;
                case "PenaltiesOption":
                    Penalties.Load(xmlTextReader);
                    break;
                case "FiltersOption":
                    Filters.Load(xmlTextReader);
                    break;
                case "UpdateOptions":
                    Update.Load(xmlTextReader);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Reads from the AllLanguagePair start until its closing tag and hands each start element
        /// to LoadSettings. Returns true in every case.
        /// </summary>
        public bool Load(XmlTextReader xmlTextReader, int fileVersion)
        {
            bool noError = true;

            while (xmlTextReader.Read())
            {
                if (xmlTextReader.NodeType == XmlNodeType.Element)
                    LoadSettings(xmlTextReader, fileVersion);
                if (xmlTextReader.NodeType == XmlNodeType.EndElement &&
                        xmlTextReader.Name.Equals("AllLanguagePair"))
                    break;
            }
            return noError;
        }

        /// <summary>
        /// Writes Active, then the five groups, in a fixed order. LoadSettings dispatches by
        /// element name, so reading does not depend on this order.
        /// </summary>
        protected void SaveSettings(XmlTextWriter xmlTextWriter)
        {
            xmlTextWriter.WriteElementString("Active", (Active ? "1" : "0"));
            TranslationMemories.Save(xmlTextWriter);
            Search.Save(xmlTextWriter);
            Penalties.Save(xmlTextWriter);
            Filters.Save(xmlTextWriter);
            Update.Save(xmlTextWriter);
        }

        /// <summary>
        /// Writes nothing when there are no memories, so such settings are not stored; otherwise
        /// wraps the settings in an AllLanguagePair element.
        /// </summary>
        public bool Save(XmlTextWriter xmlTextWriter)
        {
            bool noError = true;
            var tmCount = TranslationMemories.GetTranslationMemoryCount();
            if (0 == tmCount)
                return noError;
            xmlTextWriter.WriteStartElement("AllLanguagePair");
            SaveSettings(xmlTextWriter);
            xmlTextWriter.WriteEndElement();
            return noError;
        }
        #endregion

        #region Clone
        /// <summary>
        /// Each group is copied through its own Clone and cast back to its interface.
        /// </summary>
        protected void CloneSettings(ISetupAllLanguagePair copy)
        {
            copy.Active = Active;
            copy.TranslationMemories = (ISetupTranslationMemories) TranslationMemories.Clone();
            copy.Search = (ISetupSearch) Search.Clone();
            copy.Penalties = (ISetupPenalties) Penalties.Clone();
            copy.Filters = (ISetupFilters) Filters.Clone();
            copy.Update = (ISetupUpdate) Update.Clone();
        }

        /// <summary>
        /// The new instance supplies the starting State, Init, and is then filled by CloneSettings.
        /// </summary>
        public object Clone()
        {
            ISetupAllLanguagePair copy = new SetupAllLanguagePair();
            CloneSettings(copy);
            return copy;
        }
        #endregion
    }
}
