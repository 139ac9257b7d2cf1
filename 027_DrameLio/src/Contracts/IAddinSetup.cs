/*
 * Describes a cloneable setup that holds options, a list of language pairs and one shared
 * all-language-pair entry, with translation memories reached through those pairs. Pairs are found
 * by index, by language-direction string, or by numeric source and target languages. Translation
 * memories are found by index or by id. The whole setup loads from and saves to a file path, and
 * ReadFileVersion holds a version number.
 */
using System;
using System.Collections.Generic;

namespace DrameLio.Contracts
{
    public interface IAddinSetup :ICloneable
    {
        int ReadFileVersion { get; set; }
        ISetupOptions Options { get; set; }
        ISetupAllLanguagePair AllLanguagePair { get; set; }
        void ClearSettings();

        int GetLanguagePairCount();
        int GetTranslationMemoryCount();
        bool IsAllLanguagePairExist();
        bool IsLanguagePairExist(string languageDirection);
        int GetLanguagePairIndex(string languageDirection);
        ISetupLanguagePair GetLanguagePair(int index);
        ISetupLanguagePair GetLanguagePair(string languageDirection);
        /// <summary>
        /// Returns a list, so several pairs can match one source and target language.
        /// </summary>
        List<ISetupLanguagePair> GetMatchingLanguagePair(int sourceLanguage, int targetLanguage);
        ISetupTranslationMemory GetTranslationMemoryFromLanguagePairs(int index);
        bool AddLangaugePair(ISetupLanguagePair languagePair);
        bool RemoveLanguagePair(string languageDirection);
        ISetupTranslationMemory GetTranslationMemoryFromAllLanguagePair(string id);
        void RemoveTranslationMemoryFromAllLanguagePair(string id);
        ISetupLanguagePair GetLanguagePairForTMIndex(int index);
        bool Load(string filePath);
        bool Save(string filePath);
        bool Save(string filePath, int options);
    }
}
