/*
 * Offers three ways to test two byte arrays for equal content: a manual loop, LINQ SequenceEqual,
 * and the C runtime memcmp through P/Invoke.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace DnDotNet.Tools
{
    class ByteArrayComparer
    {
        /// <summary>
        /// Two nulls count as equal and one null as unequal. Otherwise the lengths must match and
        /// every byte is compared, returning at the first difference.
        /// </summary>
        public static bool SafeCompare(byte[] array1, byte[] array2)
        {

            // handle the case of null
            if (array1 == null && array2 == null)
            {
                return true;
            }
            else if (array1 == null || array2 == null)
            {
                return false;
            }

            if (array1.Length != array2.Length)
            {
                return false;
            }

            // compare remaining elements
            for (int ix = 0; ix < array1.Length; ++ix)
            {
                // compare the next two elements
                if (array1[ix] != array2[ix])
                {
                    return false;
                }
            }

            return true;
        }

        public static bool LinqCompare(byte[] array1, byte[] array2)
        {
            // SequenceEqual throws ArgumentNullException when either array is null, unlike
            // SafeCompare.
            return array1.SequenceEqual(array2);
        }

        // A sample compare helper function to compare two arrays using P/Invoke
        // to msvcrt compiled code.
        [DllImport("msvcrt.dll", EntryPoint = "memcmp")]
        static extern int memcmp(byte[] arr1, byte[] arr2, int cnt);

        public static bool MemoryCompare(byte[] array1, byte[] array2)
        {
            // Nulls and length mismatches go to SafeCompare, so memcmp only sees two non-null
            // arrays of equal length. Two empty arrays pass a count of zero and compare equal.
            if (array1 == null || array2 == null || array1.Length != array2.Length)
            {
                return SafeCompare(array1, array2);
            }
            return memcmp(array1, array2, array1.Length) == 0;
        }
    }
}
