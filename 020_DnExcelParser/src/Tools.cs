using System;
using System.Windows.Forms;

using Pass.AddIn.Core;
using static DnExcelParser.AddInComponent;
using DnExcelParser.Properties;

namespace DnExcelParser
{
    /// <summary>
    /// These are static helpers. IsValidExcelColumn reports failures in a message box itself.
    /// </summary>
    class Tools
    {

        /// <summary>
        /// Converts the column attributes to int.
        /// <remarks>using http://support.microsoft.com/kb/833358</remarks>
        /// To convert Excel columns or rows from letters and numbers to numbers that the macro can use, use the following sub procedure:
        /// This conversion supports all columns from A (column number = 1) to IV (column number = 256).
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        public static int ConvertExcelColumnToInt(string column)
        {
            
            // Empty input skips the loop and returns 0.
            int Number = 0; 
            // Upper-casing lets lowercase input convert. Letters are read right to left as base-26
            // digits with A=1 to Z=26 and no zero digit. "AB" = 1*26 + 2 = 28, and "IV" = 9*26 +
            // 22 = 256.
            string col = column.ToUpper();

            // Loop through string
            for (int index = col.Length - 1; index >= 0; index--)
            {
                // Get the byte value of the letter
                char letter = col[index];
   
                int arithmetic = 0;

                arithmetic = letter - 64;
               
                // By convention, there are only letters A-Z
                if (arithmetic < 0)
                {
                    // A character below '@', such as a digit, ';' or a space, makes the whole
                    // result 0. Callers treat 0 as invalid.
                    return 0; 
                }

                Number += arithmetic * (int)Math.Pow(26, col.Length - (index + 1));

            }
            
            return Number; // return the column number
          
        }

        /// <summary>
        /// Is the column-indicator an Excel column?
        /// </summary>
        /// <param name="column"></param>
        /// <param name="emptyallowed"></param>
        /// <param name="multicolallowed"></param>
        /// <returns></returns>
        public static bool IsValidExcelColumn(string column, bool emptyallowed, bool multicolallowed)
        {
            // if empty is allowed (this is used for the optional columns)
            if (emptyallowed && column.Length == 0)
            {
                return true;
            }

            // if multi-column string is not allowed
            if (!multicolallowed)
            {
                // Empty text converts to 0 and fails here. At most three letters are allowed, so
                // "ZZZ" = 18278 is the highest number accepted.
                if (ConvertExcelColumnToInt(column) < 1 || column.Length > 3)
                {

                    MessageBox.Show(string.Format(Resources.NoValidExcelColumn, column), Resources.ErrorTitle);
                    return false;
                }
                return true;
            }

            // if it is a multi column string
            string[] cols = column.Split(new char[]{';'});
            for (int i = 0; i <= cols.GetUpperBound(0); i++)
            {
                if (ConvertExcelColumnToInt(cols[i]) < 1 || cols[i].Length > 3)
                {
                    MessageBox.Show(string.Format(Resources.NoValidExcelColumn, cols[i]), Resources.ErrorTitle);
                    return false;
                }
            }
            return true;

        }

        /// <summary>
        /// Converts string to int if string is non-empty, else returns 0
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static int ConvertToInt(string str, string cell)
        {
            // An empty string gives 0 without logging.
            if (str.Length == 0)
            { 
                return 0; 
            }
            int ret = 0;
            try
            {
                ret = Convert.ToInt32(str);
            }
            catch (FormatException)
            {
                // A non-numeric value is logged with its cell and also returns 0, so callers
                // cannot tell it from an empty cell.
                StaticApplicationTools.WriteLog((string.Format(Resources.InvalidNumberInCell, str, cell)), ATLogType.error);
            }
            catch (OverflowException)
            {
                StaticApplicationTools.WriteLog((string.Format(Resources.InvalidNumberInCell, str, cell)), ATLogType.error);
            }
            return ret;
        }

        /// <summary>
        /// Converts \n to new lines
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string MapLineBreaks(string str)
        {
            // This turns the two-character sequence backslash-n into a line feed, so typed "a\nb"
            // becomes two lines.
            str = str.Replace("\\n", "\n");
            return str;
        }
        
        /// <summary>
        /// Converts new lines to \n
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string UnmapLineBreaks(string str, int numbreaks)
        {
            // This is the inverse of MapLineBreaks. Only the line feed is replaced, so "\r\n"
            // becomes a carriage return followed by backslash-n.
            str = str.Replace("\n", "\\n");
            return str;
        }

    }
}
