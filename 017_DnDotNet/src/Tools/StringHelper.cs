/*
 * Returns the last count characters of a string.
 */
namespace DnDotNet.Tools
{
    class StringHelper
    {
        /// <summary>
        /// A null string or non-positive count gives an empty string, and a count at or above the
        /// length gives the whole string. Right("abcdef", 2) starts at 4 and gives ef.
        /// </summary>
        public static string Right(string s, int count)
        {
            string result = string.Empty;

            if (s != null && count > 0)
            {
                int start = s.Length - count;

                if (start > 0)
                {
                    result = s.Substring(start, count);
                }
                else
                {
                    result = s;
                }
            }

            return result;
        }
    }
}
