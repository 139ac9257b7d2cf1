/*
 * Keeps an id-keyed list of translation memory settings in which the position of each entry
 * matters. Equality compares entries pairwise by index, the move methods reorder them, and Save
 * writes them in list order. Entries are reached by id or by index, ids must be non-empty, and
 * adding an id that is already present is ignored. Each entry reads and writes its own contents.
 * This class only writes the TranslationMemories wrapper and, on load, creates one
 * SetupTranslationMemory per named TranslationMemory element.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using DrameLio.Contracts;
using DrameLio.Tools;

namespace DrameLio.Data
{
    public class SetupTranslationMemories : ISetupTranslationMemories
    {
        /// <summary>
        /// Backing store that supports both key lookup and positional access. Entries added through
        /// AddTranslationMemory are stored under their own Id.
        /// </summary>
        private KeyedList<string, ISetupTranslationMemory> _translationMemories;

        public SetupTranslationMemories()
        {
            _translationMemories = new KeyedList<string, ISetupTranslationMemory>();
        }

        /// <summary>
        /// Two lists are equal only with the same count and, index by index, entries that are equal
        /// under SetupTranslationMemory's == operator. The same memories in a different order are
        /// therefore unequal.
        /// </summary>
        public static bool operator ==(SetupTranslationMemories a, SetupTranslationMemories b)
        {
            if (ReferenceEquals(a, b))
                return true;

            if ((object)a == null || (object)b == null)
                return false;

            if (a.GetTranslationMemoryCount() != b.GetTranslationMemoryCount())
                return false;

            for (int i = 0; i < a.GetTranslationMemoryCount(); i++)
            {
                SetupTranslationMemory tma = a.GetTranslationMemory(i) as SetupTranslationMemory;
                SetupTranslationMemory tmb = b.GetTranslationMemory(i) as SetupTranslationMemory;
                if (tma != tmb)
                    return false;
            }
            return true;
        }

        public static bool operator !=(SetupTranslationMemories a, SetupTranslationMemories b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Uses the same pairwise, order-sensitive check as operator ==, after requiring an
        /// identical runtime type.
        /// </summary>
        public override bool Equals(System.Object obj)
        {
            if (obj == null)
                return false;

            if (GetType() != obj.GetType())
                return false;

            var pos = obj as SetupTranslationMemories;
            if ((object)pos == null)
                return false;

            if (GetTranslationMemoryCount() != pos.GetTranslationMemoryCount())
                return false;

            for (int i = 0; i < GetTranslationMemoryCount(); i++)
            {
                SetupTranslationMemory tma = GetTranslationMemory(i) as SetupTranslationMemory;
                SetupTranslationMemory tmb = pos.GetTranslationMemory(i) as SetupTranslationMemory;
                if (tma != tmb)
                    return false;
            }
            return true;
        }

        public int GetTranslationMemoryCount()
        {
            return _translationMemories.Count;
        }

        public bool IsTranslationMemoryExist(string id)
        {
            // A null or empty id throws ArgumentNullException here and in the other id-based
            // members, rather than returning false.
            if (string.IsNullOrEmpty(id))
                throw new ArgumentNullException();

            return _translationMemories.ContainsKey(id);
        }

        /// <summary>
        /// Returns the first entry in list order that is enabled and reports IsForUpdate, or null
        /// when none does. An update memory that is disabled is skipped.
        /// </summary>
        public ISetupTranslationMemory IsAnyTranslationMemoryForUpdate()
        {
            foreach (var translationMemory in _translationMemories)
            {
                if (translationMemory.Value.IsForUpdate() && translationMemory.Value.Enable)
                    return translationMemory.Value;
            }

            return null;
        }
        public void AddTranslationMemory(ISetupTranslationMemory translationMemory)
        {
            if (translationMemory == null || string.IsNullOrEmpty(translationMemory.Id))
                throw new ArgumentNullException();

            // An entry whose Id is already present is dropped silently, so the first one added is
            // kept and the count does not change.
            if (!_translationMemories.ContainsKey(translationMemory.Id))
                _translationMemories.Add(translationMemory.Id, translationMemory);
        }

        public ISetupTranslationMemory GetTranslationMemory(string id)
        {
            if (string.IsNullOrEmpty(id))
                throw new ArgumentNullException();

            ISetupTranslationMemory translationMemory = null;
            // An unknown id yields null instead of an exception.
            if (_translationMemories.ContainsKey(id))
                _translationMemories.TryGetValue(id, out translationMemory);

            return translationMemory;
        }

        public ISetupTranslationMemory GetTranslationMemory(int index)
        {
            // Throws IndexOutOfRangeException for any index outside 0 to count - 1.
            if (index < 0 || index >= GetTranslationMemoryCount())
                throw new IndexOutOfRangeException();

            return _translationMemories.GetValue(index);
        }

        public void RemoveTranslationMemory(int index)
        {
            if (index < 0 || index >= GetTranslationMemoryCount())
                throw new IndexOutOfRangeException();
            _translationMemories.RemoveAt(index);
        }

        public void RemoveTranslationMemory(string id)
        {
            if (string.IsNullOrEmpty(id))
                throw new ArgumentNullException();

            // Removing an id that is not present does nothing.
            if (_translationMemories.ContainsKey(id))
                _translationMemories.Remove(id);
        }

        public void RemoveAllTranslationMemories()
        {
            _translationMemories.Clear();
        }

        public bool MoveUpTranslationMemory(int index)
        {
            // Index 0 cannot move up, and a single entry has nowhere to go, so both cases return
            // false. For [A, B, C], MoveUpTranslationMemory(2) takes C out and reinserts it at 1,
            // giving [A, C, B].
            if (index < 1 || GetTranslationMemoryCount() == 1)
                return false;

            var item = _translationMemories[index];
            _translationMemories.RemoveAt(index);
            _translationMemories.Insert(index - 1, item);
            return true;
        }

        public bool MoveDownTranslationMemory(int index)
        {
            int count = GetTranslationMemoryCount();
            // The last index cannot move down. For [A, B, C], MoveDownTranslationMemory(0) takes A
            // out and reinserts it at 1, giving [B, A, C].
            if (index == (count - 1) || index < 0 || count == 1)
                return false;

            var item = _translationMemories[index];
            _translationMemories.RemoveAt(index);
            _translationMemories.Insert(index + 1, item);
            return true;
        }

        /// <summary>
        /// Appends copies of every entry in copy whose Id is not present yet, in copy's order,
        /// building each with the SetupTranslationMemory copy constructor. Existing entries are
        /// left as they are rather than overwritten.
        /// </summary>
        public void MergeTranslationMemoryList(ISetupTranslationMemories copy)
        {
            for (int i = 0; i < copy.GetTranslationMemoryCount(); i++)
            {
                ISetupTranslationMemory tm = copy.GetTranslationMemory(i);
                if (!_translationMemories.ContainsKey(tm.Id))
                {
                    AddTranslationMemory(new SetupTranslationMemory(tm));
                }
            }
        }

        public bool Load(XmlTextReader xmlTextReader, int fileVersion)
        {
            bool result = true;

            while (xmlTextReader.Read())
            {
                // Each TranslationMemory element with a non-empty name attribute becomes a new
                // entry, whose own Load reads its contents with fileVersion passed through.
                // Elements without a name are skipped.
                if (xmlTextReader.NodeType == XmlNodeType.Element && xmlTextReader.Name == "TranslationMemory")
                {
                    string id = xmlTextReader.GetAttribute("name");
                    if (!string.IsNullOrEmpty(id))
                    {
                        ISetupTranslationMemory translationMemory = new SetupTranslationMemory(id);
                        translationMemory.Load(xmlTextReader, fileVersion);
                        // Adds straight to the store, bypassing the duplicate check in
                        // AddTranslationMemory.
                        _translationMemories.Add(translationMemory.Id, translationMemory);
                    }
                }

                // The loop ends at the closing TranslationMemories tag that Save writes.
                if ((xmlTextReader.NodeType == XmlNodeType.EndElement) && xmlTextReader.Name.Equals("TranslationMemories"))
                    break;
            }

            return result;
        }

        public bool Save(XmlTextWriter xmlTextWriter)
        {
            bool result = true;

            xmlTextWriter.WriteStartElement("TranslationMemories");
            foreach (KeyValuePair<string, ISetupTranslationMemory> translationMemory in _translationMemories)
            {
                translationMemory.Value.Save(xmlTextWriter);
            }

            xmlTextWriter.WriteEndElement();

            return result;
        }
        /// <summary>
        /// Each entry is copied through its own Clone and added in iteration order, so later adds,
        /// removals or moves on the copy's list do not change this list.
        /// </summary>
        public object Clone()
        {
            ISetupTranslationMemories copy = new SetupTranslationMemories();
            foreach (KeyValuePair<string, ISetupTranslationMemory> tm in _translationMemories)
            {
                copy.AddTranslationMemory((ISetupTranslationMemory)tm.Value.Clone());
            }
            return copy;
        }
    }
}
