/*
 * Gathers checked, filtered source and target pairs from one or more string lists into a single
 * StringContainer. The first Write call creates the container, and that list's first language
 * becomes the source column. Close then writes every row to a UTF-16 glossary file through
 * GlossaryCreator, logs the row count and drops the container.
 */
using System;
using System.Text;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using System.Globalization;

namespace DnGloExport
{
    class CExportWriter : IPAINetExportWriter
    {
        private StringContainer m_Container;
        private CPAIApplicationTools m_apptools;

        public CExportWriter(CPAIApplicationTools apptools)
        {
            m_apptools = apptools;
        }

        public int Close(string filename)
        {
            // No Write call has created a container, so there is nothing to export.
            if (m_Container == null)
                return 1;

            CultureInfo[] langs = m_Container.GetLanguages();
            GlossaryCreator gc = new GlossaryCreator(filename, langs, Encoding.Unicode);

            int count = 0;

            foreach (string[] items in m_Container)
            {
                gc.WriteItem(items);
                count++;
            }

            gc.Close();
            // Dropping the container means the next Write starts a new glossary with its own
            // source language.
            m_Container = null;
            m_apptools.WriteLog(String.Format(Strings.StringsExported, count, filename), ATLogType.ATL_INFO);

            return 0;
        }

        public int Destroy()
        {
            return 0;
        }

        public int Open(string filename)
        {
            return 0;
        }

        public int Write(string filename, CPAIStringList stringlist, CPAIExportOptions expoptions)
        {
            // Export package

            // get CultureInfo for language 1 and 2
            CPAIListInfo listinfo = stringlist.GetListInfo();
            // A list without both languages set has no column to go into, so it is rejected.
            if (listinfo.Lang1 == 0 || listinfo.Lang2 == 0)
            {
                return 1;
            }

            CultureInfo lang2;

            try
            {
                // Only the first list sets the source language; the Lang1 of later lists is not
                // compared with it.
                if (m_Container == null)
                    m_Container = new StringContainer(CultureInfoLcidConversion.ConvertLcidToCultureInfo(AddInComponent.StaticAppTools, (int)listinfo.Lang1, null));

                lang2 = CultureInfoLcidConversion.ConvertLcidToCultureInfo(AddInComponent.StaticAppTools, (int)listinfo.Lang2, null);
            }
            catch (Exception)
            {
                // If either language cannot be converted, the whole list is rejected before any
                // token is read.
                return 1;
            }

            int count = stringlist.GetTokenCount();

            for (int i = 0; i < count; i++)
            {
                if (!expoptions.TokenInFilter(i))
                    continue;

                CPAIToken token = stringlist.GetToken(i, false);
                // Unchecked tokens are left out of the glossary.
                if ((int)(token.GetProperty(enmTokenProperties.TPROP_CHECKED)) == 0)
                    continue;

                string source = token.GetProperty(enmTokenProperties.TPROP_TEXT, PropSelectionType.PROP_ORIGINAL).ToString();
                string target = token.GetProperty(enmTokenProperties.TPROP_TEXT, PropSelectionType.PROP_TARGET).ToString();

                // A pair adds nothing only when both texts are empty; a source with an empty
                // target still adds its source row.
                if (!(source.Length == 0 && target.Length == 0))
                {
                    if (!(source == string.Empty && target == string.Empty))
                    {
                        m_Container.AddString(source, target, lang2);
                    }
                }
            }

            return 0;
        }

        int IPAINetExportWriter.Write(string filename, CPAIStringList stringlist, CPAIExportOptions expoptions)
        {
            return Write(filename, stringlist, expoptions);
        }

        int IPAINetExportWriter.Open(string filename)
        {
            return Open(filename);
        }

        int IPAINetExportWriter.Close(string filename)
        {
            return Close(filename);
        }

        int IPAINetExportWriter.Destroy()
        {
            return Destroy();
        }
    }
}
