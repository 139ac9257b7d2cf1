/*
 * Holds a table with one column per language: column 0 holds the source text, the later columns
 * hold targets, and all columns are padded to the same row count. AddString finds a row by its
 * exact source text and adds rows and target columns as needed. GetLanguages returns the languages
 * in column order. The container is its own enumerator and yields each row as a new string array.
 * GetEnumerator does not reset the position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Globalization;

namespace DnGloExport
{
    public class StringContainer : IEnumerator, IEnumerable
    {
        private List<List<string>> m_Strings = new List<List<string>>();
        private List<CultureInfo> m_Langs = new List<CultureInfo>();

        private int m_EnumCounter = -1;

        public StringContainer(CultureInfo sourceCi)
        {
            m_Langs.Add(sourceCi);
            m_Strings.Add(new List<string>());
        }

        public void AddString(string source, string target, CultureInfo targetCi)
        {
            bool found = false;
            int index = 0;

            // A linear search where the first equal source wins, so a repeated source never gets a
            // second row.
            for (; index < m_Strings[0].Count; index++)
            {
                if (source == m_Strings[0][index])
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                int col = GetCol(targetCi);
                int srcIndex = AddSourceString(source);
                // A new row takes the target even when it is empty.
                m_Strings[col][srcIndex] = target;
            }
            else
                // previous value may be overwritten
                SetTarget(target, targetCi, index);
        }

        public CultureInfo[] GetLanguages()
        {
            return m_Langs.ToArray();
        }

        private int AddSourceString(string source)
        {
            m_Strings[0].Add(source);

            // Every target column is padded with empty strings up to the new row count, so
            // m_Strings[col][row] is valid for every row.
            for (int i = 1; i < m_Strings.Count; i++)
            {
                while (m_Strings[0].Count > m_Strings[i].Count)
                {
                    m_Strings[i].Add(string.Empty);
                }
            }

            return m_Strings[0].Count -1;
        }

        private void SetTarget(string target, CultureInfo targetCi, int index)
        {
            int col = GetCol(targetCi);

            // An empty target never clears an existing translation, so later lists can only fill
            // in or replace values.
            if (target != string.Empty)
            {
                m_Strings[col][index] = target;
            }
        }

        private int AddTargetLang(CultureInfo inf)
        {
            m_Langs.Add(inf);
            m_Strings.Add(new List<string>());

            for (int i = 1; i < m_Strings.Count; i++)
            {
                while (m_Strings[0].Count > m_Strings[i].Count)
                {
                    m_Strings[i].Add(string.Empty);
                }
            }

            return m_Langs.Count -1;
        }

        private int GetCol(CultureInfo inf)
        {
            // Languages are matched by CultureInfo equality. An unknown language becomes a new
            // column at the end; the first target gets column 1.
            if (m_Langs.Contains(inf))
            {
                return m_Langs.IndexOf(inf);
            }
            else
            {
                return AddTargetLang(inf);
            }

        }

        public object Current
        {
            get
            {
                // Before the first MoveNext and after the last row there is no current row, so
                // null is returned.
                if (m_EnumCounter < 0 || m_EnumCounter >= m_Strings[0].Count)
                    return null;

                string[] items = new string[m_Strings.Count];

                for (int i = 0; i < m_Strings.Count; i++)
                {
                    items[i] = m_Strings[i][m_EnumCounter];
                }

                return items;
            }
        }
        public bool MoveNext()
        {
            m_EnumCounter++;
            return m_EnumCounter < m_Strings[0].Count;
        }
        public void Reset()
        {
            m_EnumCounter = -1;
        }
        public IEnumerator GetEnumerator()
        {
            return this;
        }
    }
}
