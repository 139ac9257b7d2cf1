/*
 * Ordered list of lookup sources handed to search jobs. Callers read it by index and can test
 * whether a given ProviderType is present.
 */
using System;
using System.Collections.Generic;

using Pass.AddIn.Core;

using VelnoBex.Data;
using VelnoBex.Interfaces;
using VelnoBex.TMInternals;

namespace VelnoBex.Data
{
    public class TranslationProviders : ITranslationProviders
    {
        private List<ITranslationProvider> m_TransProviders;

        public TranslationProviders()
        {
            m_TransProviders = new List<ITranslationProvider>();
        }

        public void AddTranslationProvider(ITranslationProvider provider)
        {
            if (provider == null)
                throw new ArgumentNullException();

            m_TransProviders.Add(provider);
        }

        /// <summary>
        /// An index outside 0 to Count minus 1 returns null instead of throwing; with 2 providers,
        /// index 2 gives null.
        /// </summary>
        public ITranslationProvider GetTranslationProvider(int index)
        {
            lock (m_TransProviders)
            {
                ITranslationProvider provider = null;
                if (index >= 0 && index < m_TransProviders.Count)
                {
                    provider = m_TransProviders[index];
                }

                return provider;
            }
        }

        public int GetCount()
        {
            return m_TransProviders.Count;
        }

        /// <summary>
        /// Linear search that returns true as soon as one provider has the requested type, and
        /// false for an empty list.
        /// </summary>
        public bool IsProviderTypeExist(ProviderType type)
        {
            lock (m_TransProviders)
            {
                bool isTypeExist = false;
                foreach (ITranslationProvider provider in m_TransProviders)
                {
                    if (provider.Type == type)
                    {
                        isTypeExist = true;
                        break;
                    }
                }

                return isTypeExist;
            }
        }
    }
}
