using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using DrameLio.Contracts;
using DrameLio.Data;
using DrameLio.Tools;

namespace DrameLio
{
    /// <summary>
    /// The add-in's settings (the .xfg file): options, the TMs for all language pairs and the
    /// language pairs with their TMs, in the order they were added.
    /// </summary>
    public class AddinSetup : IAddinSetup
    {
        private List<ISetupLanguagePair> _LanguagePairs = new List<ISetupLanguagePair>();

        public AddinSetup()
        {
            ReadFileVersion = PConstants.SettingsFileVersion;
            Options = new SetupOptions();
            AllLanguagePair = new SetupAllLanguagePair();
        }

        public int ReadFileVersion { get; set; }
        public ISetupOptions Options { get; set; }
        public ISetupAllLanguagePair AllLanguagePair { get; set; }

        public void ClearSettings()
        {
            _LanguagePairs.Clear();
            AllLanguagePair.ClearLanguagePair();
        }

        public int GetLanguagePairCount()
        {
            return _LanguagePairs.Count;
        }

        /// <summary>All TMs of all language pairs, counted one by one in pair order.</summary>
        public int GetTranslationMemoryCount()
        {
            int count = 0;
            foreach (ISetupLanguagePair pair in _LanguagePairs)
                count += pair.GetTranslationMemoryCount();
            return count;
        }

        public bool IsAllLanguagePairExist()
        {
            return AllLanguagePair.GetTranslationMemoryCount() > 0;
        }

        public bool IsLanguagePairExist(string languageDirection)
        {
            return GetLanguagePairIndex(languageDirection) >= 0;
        }

        public int GetLanguagePairIndex(string languageDirection)
        {
            return _LanguagePairs.FindIndex(p => p.GetLanguageDirection() == languageDirection);
        }

        public ISetupLanguagePair GetLanguagePair(int index)
        {
            return (index >= 0 && index < _LanguagePairs.Count) ? _LanguagePairs[index] : null;
        }

        public ISetupLanguagePair GetLanguagePair(string languageDirection)
        {
            return GetLanguagePair(GetLanguagePairIndex(languageDirection));
        }

        /// <summary>Pairs that allow base-language checking and whose neutral languages match the given ones.</summary>
        public List<ISetupLanguagePair> GetMatchingLanguagePair(int sourceLanguage, int targetLanguage)
        {
            CultureInfo source = PTools.GetNeutralCulture(new CultureInfo(sourceLanguage));
            CultureInfo target = PTools.GetNeutralCulture(new CultureInfo(targetLanguage));
            List<ISetupLanguagePair> pairs = new List<ISetupLanguagePair>();
            foreach (ISetupLanguagePair pair in _LanguagePairs)
            {
                if (pair.AllowLanguageBaseChecking &&
                    PTools.GetNeutralCulture(pair.SourceLanguage).Equals(source) &&
                    PTools.GetNeutralCulture(pair.TargetLanguage).Equals(target))
                    pairs.Add(pair);
            }
            return pairs;
        }

        private ISetupLanguagePair FindTMIndex(int index, out int tmIndex)
        {
            tmIndex = index;
            if (index < 0)
                return null;
            foreach (ISetupLanguagePair pair in _LanguagePairs)
            {
                int count = pair.GetTranslationMemoryCount();
                if (tmIndex < count)
                    return pair;
                tmIndex -= count;
            }
            return null;
        }

        public ISetupTranslationMemory GetTranslationMemoryFromLanguagePairs(int index)
        {
            int tmIndex;
            ISetupLanguagePair pair = FindTMIndex(index, out tmIndex);
            return pair == null ? null : pair.GetTranslationMemory(tmIndex);
        }

        public ISetupLanguagePair GetLanguagePairForTMIndex(int index)
        {
            int tmIndex;
            return FindTMIndex(index, out tmIndex);
        }

        public bool AddLangaugePair(ISetupLanguagePair languagePair)
        {
            if (IsLanguagePairExist(languagePair.GetLanguageDirection()))
                return false;
            _LanguagePairs.Add(languagePair);
            return true;
        }

        public bool RemoveLanguagePair(string languageDirection)
        {
            int index = GetLanguagePairIndex(languageDirection);
            if (index < 0)
                return false;
            _LanguagePairs.RemoveAt(index);
            return true;
        }

        public ISetupTranslationMemory GetTranslationMemoryFromAllLanguagePair(string id)
        {
            return AllLanguagePair.GetTranslationMemory(id);
        }

        public void RemoveTranslationMemoryFromAllLanguagePair(string id)
        {
            AllLanguagePair.TranslationMemories.RemoveTranslationMemory(id);
        }

        public bool Load(string filePath)
        {
            ClearSettings();
            if (!File.Exists(filePath))
                return false;

            using (XmlTextReader reader = new XmlTextReader(filePath))
            {
                while (reader.Read())
                {
                    if (reader.NodeType != XmlNodeType.Element)
                        continue;
                    switch (reader.Name)
                    {
                        case PConstants.DrarovexStudioConfig:
                            int version;
                            if (int.TryParse(reader.GetAttribute(PConstants.AttrVersion), out version))
                                ReadFileVersion = version;
                            break;
                        case PConstants.SetupOptions:
                            Options.Load(reader);
                            break;
                        case PConstants.AllLanguagePair:
                            AllLanguagePair.Load(reader, ReadFileVersion);
                            break;
                        case PConstants.LanguagePair:
                            ISetupLanguagePair pair = new SetupLanguagePair(
                                new CultureInfo(reader.GetAttribute(PConstants.AttrSourceLanguage)),
                                new CultureInfo(reader.GetAttribute(PConstants.AttrTargetLanguage)));
                            pair.Load(reader, ReadFileVersion);
                            AddLangaugePair(pair);
                            break;
                    }
                }
            }
            return true;
        }

        public bool Save(string filePath)
        {
            return Save(filePath, 0);
        }

        public bool Save(string filePath, int options)
        {
            using (XmlTextWriter writer = new XmlTextWriter(filePath, Encoding.UTF8))
            {
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();
                writer.WriteStartElement(PConstants.DrarovexStudioConfig);
                writer.WriteAttributeString(PConstants.AttrVersion, PConstants.SettingsFileVersion.ToString());
                Options.Save(writer);
                AllLanguagePair.Save(writer);
                writer.WriteStartElement(PConstants.LanguagePairs);
                foreach (ISetupLanguagePair pair in _LanguagePairs)
                    pair.Save(writer);
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
            return true;
        }

        public object Clone()
        {
            AddinSetup copy = new AddinSetup();
            copy.ReadFileVersion = ReadFileVersion;
            copy.Options = (ISetupOptions)Options.Clone();
            copy.AllLanguagePair = (ISetupAllLanguagePair)AllLanguagePair.Clone();
            foreach (ISetupLanguagePair pair in _LanguagePairs)
                copy._LanguagePairs.Add((ISetupLanguagePair)pair.Clone());
            return copy;
        }
    }
}
