/*
 * Base class for translation and terminology components, built the same way as Parser. Explicit
 * interface members forward to public virtual methods, and each default returns 0, false or
 * nothing. ComponentLoader scans these public methods, so only the overrides in the add-in's
 * subclass are reported as implemented, and the host can skip the rest.
 */
using Pass.AddIn.Core;
using System.Windows.Forms;

namespace Pass.AddIn.Framework
{
	public abstract class Translations : AddInComponentWithInstance, IPAINetTranslations
	{
		/// <summary>
		/// The default reports no concordance results; minmatch and maxcount only matter to
		/// overrides.
		/// </summary>
		public virtual uint GetConcordances(string str, int minmatch, int maxcount, CPAITranslations trans)
		{
			return (0);
		}

		public virtual uint GetTerminology(string str, CPAITranslations trans, long cookie, int minMatch, int maxDepth)
		{
			return (0);
		}

        public virtual uint SearchTerminology(string term, CPAITranslations trans)
		{
			return (0);
		}

		public virtual uint GetSyncTerminology(string str, CPAITranslations trans)
		{
			return (0);
		}


		public virtual uint GetTranslateData (CPAITranslateData transData)
		{
			return (0);
		}

		public virtual uint LookupTerminology (string str, int lang1, int lang2)
		{
			return (0);
		}

		public virtual uint StoreTerminology (string srcstr, string trnstr, int lang1, int lang2)
		{
			return (0);
		}

		public virtual uint StoreTranslation (string srcstr, string trnstr, int lang1, int lang2, int cat, CPAIToken crtToken)
		{
			return (0);
		}

		public virtual uint Translate(string str, int minmatch, int maxcount, CPAITranslations trans)
		{
			return (0);
		}

		/// <summary>
		/// The default reports that no connection exists at the given index.
		/// </summary>
		public virtual bool GetTransConnection (int inx, CPAITransConnection connection)
		{
			return (false);
		}

		/// <summary>
		/// The default ignores the request.
		/// </summary>
		public virtual void ActivateTransConnection (string id, TranslationType type, bool bActive)
		{
			// default implementation without returning
			return;
		}

		public virtual uint SetHitlist ()
		{
			return (0);
		}

		public virtual uint UpdateExistingTranslations (int updateMode)
		{
			return (0);
		}


		/// <summary>
		/// Some virtual methods here, such as SearchTerminology, SetHitlist and
		/// UpdateExistingTranslations, have no explicit forwarder. If the interface declares them,
		/// the public virtual method with the same signature implements it, so an override still
		/// takes effect.
		/// </summary>
		uint IPAINetTranslations.Translate(string str, int minmatch, int maxcount, CPAITranslations trans)
		{
			return (Translate(str, minmatch, maxcount, trans));
		}
	
		uint IPAINetTranslations.GetTerminology(string str, CPAITranslations trans, long cookie, int minMatch, int maxDepth)
		{
			return (GetTerminology(str, trans, cookie, minMatch, maxDepth));
		}

		uint IPAINetTranslations.GetSyncTerminology(string str, CPAITranslations trans)
		{
			return (GetSyncTerminology(str, trans));
		}

		uint IPAINetTranslations.GetConcordances(string str, int minmatch, int maxcount, CPAITranslations trans)
		{
			return (GetConcordances(str, minmatch, maxcount, trans));
		}

		uint IPAINetTranslations.StoreTranslation (string srcstr, string trnstr, int lang1, int lang2, int cat, CPAIToken crtToken)
		{
			return (StoreTranslation(srcstr, trnstr, lang1, lang2, cat, crtToken));
		}




		uint IPAINetTranslations.GetTranslateData (CPAITranslateData transData)
		{
			return (GetTranslateData(transData));
		}


		uint IPAINetTranslations.LookupTerminology (string str, int lang1, int lang2)
		{
			return (LookupTerminology(str, lang1, lang2));
		}


		uint IPAINetTranslations.StoreTerminology (string srcstr, string trnstr, int lang1, int lang2)
		{
			return (StoreTerminology(srcstr, trnstr, lang1, lang2));
		}
	}
}
