// Stand-in for the office shared automation library (office.dll, namespace Microsoft.Office.Core): the UI language
// the spreadsheet program reports, here the UI culture of the process that runs the replacement.
using System.Globalization;

namespace Microsoft.Office.Core
{
    public enum MsoAppLanguageID
    {
        msoLanguageIDInstall = 1,
        msoLanguageIDUI = 2,
        msoLanguageIDHelp = 3,
    }

    public class LanguageSettings
    {
        public int get_LanguageID(MsoAppLanguageID id)
        {
            return CultureInfo.CurrentUICulture.LCID;
        }
    }
}
