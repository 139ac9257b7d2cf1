/*
 * An owner-drawn, sorted list box of languages identified by integer ids, each painted as a flag
 * through the host application tools. Add skips any id already listed, while FillAll rebuilds the
 * list from the host's language enumeration, filtered by a substring of the English language code.
 * QuarovioLanguage pairs an id with that English code, which is also its sort key. Its static
 * helpers split ids into low and high bit fields to decide whether two ids are compatible.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Pass.AddIn.Core;
using System.Drawing;

namespace DnFTPExportTarget
{
    class QuarovioLanguageListBox : ListBox
    {
        CPAIApplicationTools _AppTools;

        /// <summary>
        /// The fixed owner-draw mode means OnDrawItem paints every row. The height is raised to at
        /// least 17 pixels, and Sorted orders items by ToString, i.e. the English code.
        /// </summary>
        public QuarovioLanguageListBox()
        {
            _AppTools = AddInComponent.AppTools;

            DrawMode = DrawMode.OwnerDrawFixed;

            if (this.ItemHeight < 17)
            {
                this.ItemHeight = 17;
            }

            Sorted = true;
        }
        

        public void Add(int langid)
        {
            QuarovioLanguage lang = new QuarovioLanguage(langid);
            Add(lang);
        }



        /// <summary>
        /// Duplicates are matched on LangID with a linear scan, so adding n languages through
        /// AddRange costs about n squared comparisons.
        /// </summary>
        public void Add(QuarovioLanguage lang)
        {
            if (GetItemIndex(lang) >= 0)
            {
                return;
            }

            Items.Add(lang);
        }

        private int GetItemIndex(QuarovioLanguage lang0)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                QuarovioLanguage lang1 = Items[i] as QuarovioLanguage;
                if (lang1 != null && lang1.LangID == lang0.LangID)
                {
                    return i;
                }
            }
            return -1;
        }

        public void AddRange(List<QuarovioLanguage> items)
        {
            foreach (QuarovioLanguage lang in items)
            {
                Add(lang);
            }
        }

        public void FillAll()
        {
            FillAll("");
        }

        /// <summary>
        /// Clears the list and then adds every valid language whose English code contains the
        /// filter, ignoring case. An empty filter matches all, because IndexOf with an empty string
        /// returns 0. No duplicate check is made here, and a null filter throws at ToLower.
        /// </summary>
        public void FillAll(string filter)
        {
            Items.Clear();

            string f = filter.ToLower();

            // Enumeration indices 0 to 999 are all probed; an invalid index is skipped rather than
            // ending the loop.
            for (int i = 0; i < 1000; i++)
            {
                int langid = -1;
                bool bValid = AddInComponent.AppTools.EnumLanguages(i, ref langid);
                if ((bValid) && (AddInComponent.AppTools.GetLangCode(langid, LanguageCodeTypes.lctEnglish).ToLower().IndexOf(f) >= 0))
                {
                    QuarovioLanguage lang = new QuarovioLanguage(langid);
                    Items.Add(lang);
                }
            }
            
        }

        public List<QuarovioLanguage> GetSelection()
        {
            List<QuarovioLanguage> langs = new List<QuarovioLanguage>();
            foreach (object o in SelectedItems)
            {
                QuarovioLanguage item = o as QuarovioLanguage;
                if (item != null)
                {
                    langs.Add(item);
                }
            }
            return langs;
        }

        /// <summary>
        /// The index is guarded because the control can request drawing with index -1, e.g. for an
        /// empty list. Selected rows get a light blue background, and then the host draws the flag
        /// into the row bounds.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (e.Index < 0 || e.Index >= Items.Count)
            {
                return;
            }

            QuarovioLanguage lang = Items[e.Index] as QuarovioLanguage;
            if (lang == null) { return; }

            #region background

            Color bkColor = this.BackColor;
            if ((e.State & DrawItemState.Selected) != 0)
            {
                bkColor = Color.FromArgb(196, 221, 252);
            }

            e.Graphics.FillRectangle(new SolidBrush(bkColor), e.Bounds);
            #endregion


            // The HDC must be released in finally, because the Graphics object cannot be used
            // again while its HDC is held.
            IntPtr hdc = e.Graphics.GetHdc();
            try
            {
                _AppTools.DrawLanguageFlag(hdc, e.Bounds, lang.LangID, true);
            }
            finally
            {
                e.Graphics.ReleaseHdc(hdc);
            }
        }
    }

    public class QuarovioLanguage
    {
        public QuarovioLanguage(int langid)
        {
            LangID = langid;
            Name = AddInComponent.AppTools.GetLangCode(LangID, LanguageCodeTypes.lctEnglish);
        }

        public override string ToString()
        {
            return Name;
        }



        public int LangID { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Draws the languageflag of this language.
        /// </summary>
        /// <param name="bounds">Surrounding box.</param>
        private bool Draw(Graphics g, Rectangle bounds)
        {
            return AddInComponent.AppTools.DrawLanguageFlag(g.GetHdc(), bounds, LangID, true);
        }



        public static int PrimaryLangID(int langid)
        {
            // Example: 1031 & 0x3ff gives 7.
            return langid & 0x3ff;  // Primary language is lower 10 bits.
        }

        public static int SubLangID(int langid)
        {
            // Example: 1031 >> 10 gives 1, and 2055 >> 10 gives 2.
            return langid >> 10;    // Sub language is upper 6 bits.
        }

        /// <summary>
        /// Equal ids are always compatible. Ids with different primary parts, or with primary part
        /// 4, never are. Otherwise the pair matches only when either sub part is 0. Example: 7 and
        /// 1031 share primary 7 and 7 has sub 0, so true; 1031 and 2055 share primary 7 but have
        /// subs 1 and 2, so false.
        /// </summary>
        public static bool IsCompatible(int langid1, int langid2)
        {
            if (langid1 == langid2)
            {
                return true;
            }

            if (PrimaryLangID(langid1) != PrimaryLangID(langid2))
            {
                return false;
            }

            if (PrimaryLangID(langid1) == 4) //chinese
            {
                return false;
            }

            if ((SubLangID(langid1) == 0) || (SubLangID(langid2) == 0))
            {
                return true;
            }

            return false;
        }
    }
}
