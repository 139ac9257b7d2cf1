/*
 * Wraps TMIndexWrapper behind IFuzzyIndexer. It builds or loads index files through the wrapper,
 * and each search turns the wrapper's list of integer hits into Candidate objects sorted by
 * StringIndex. A false result from the wrapper becomes an exception. The wrapper is created with
 * the indexer and released at most once, by Dispose or by the finalizer.
 */
using System;
using System.Collections.Generic;

using TMFramework.Contracts;
using TMFramework.Data;
using TMBusinessLogic;

namespace TMFramework
{
	public class DefaultIndexer : IFuzzyIndexer
	{
		#region Private Variables

		TMIndexWrapper tmWrapper;
        /// <summary>
        /// Set after the first release so the wrapper is disposed at most once.
        /// </summary>
        private bool m_Disposed;
		#endregion

		#region Constructor

		public DefaultIndexer()
		{
			tmWrapper = new TMIndexWrapper();
		}
        ~DefaultIndexer()
        {
            this.Dispose(false);
        }
		#endregion

		#region Private Methods

        /// <summary>
        /// Sorts in place, ascending. List.Sort is not stable, so candidates with equal StringIndex
        /// may come back in any order.
        /// </summary>
        private void SortCandidatesByStringId(List<ICandidate> candidates)
        {
            candidates.Sort(
                delegate(ICandidate a, ICandidate b)
                {
                    return a.StringIndex.CompareTo(b.StringIndex);
                }
            );
        }

		/// <summary>
		/// Returns null, not an empty list, when there are no hits, so callers must check for null.
		/// One candidate is built per hit, duplicates included, and a single hit skips the sort.
		/// </summary>
		private List<ICandidate> GetCandidates(List<int> indexes)
		{
			if (null == indexes || indexes.Count == 0)
				return null;

			List<ICandidate> resultList = new List<ICandidate>(indexes.Count);
			foreach (int index in indexes)
			{
				ICandidate candidate = new Candidate(index);
				resultList.Add(candidate);
			}
            if (resultList.Count > 1)
                SortCandidatesByStringId(resultList);
			return resultList;
		}
		#endregion

		#region IFuzzyIndexer Members

		public void CreateIndexes(string path, string fileName)
		{
			if (!tmWrapper.CreateIndexes(path, fileName))
				throw new Exception("Index creation Error");
		}

		public void Load(string filePath)
		{
            if (!tmWrapper.LoadIndexes(filePath))
                throw new Exception("Index loading Error");
		}

		public List<ICandidate> GetMatchingIndexes(string search)
		{
			return GetCandidates(tmWrapper.GetMatchingResult(search));
		}

		public List<ICandidate> GetMatchingIndexes(string search, int minRate)
		{
			return GetMatchingIndexes(search);
		}

		public List<ICandidate> GetConcordanceIndexes(string search)
		{
			return GetCandidates(tmWrapper.GetConcordanceResult(search));
		}

		public List<ICandidate> GetTerminologyIndexes(string search)
		{
			return GetCandidates(tmWrapper.GetTerminologyResult(search));
		}
		#endregion

        /// <summary>
        /// The disposing flag is not consulted, so the wrapper is released on both the Dispose path
        /// and the finalizer path.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.m_Disposed)
            {
                if (null != tmWrapper)
                    tmWrapper.Dispose();
                this.m_Disposed = true;
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            // After an explicit release the finalizer has nothing left to do.
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
