namespace DotNetCoreSupport.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;

    // This hash function is a simple UTF8 variant that does not allocate memory or involve finalizable types.
    // It's important to do this here because we must guarantee no reentrancy from this hash function to arbitrary
    // user code, and we need hash codes to be generated in deterministic ways that can be persisted into resource
    // files.
    internal sealed class FastResourceComparer : IComparer, IEqualityComparer, IComparer<string>, IEqualityComparer<string>
    {
        internal static readonly FastResourceComparer Default = new FastResourceComparer();
        public int GetHashCode(object key) => HashFunction((string)key);
        public int GetHashCode(string key) => HashFunction(key);
        internal static int HashFunction(string key)
        {
            // Starting at 5381, each char c gives h = h * 33 ^ c. For example, "A" (65) gives 5381
            // * 33 = 177573, and 177573 ^ 65 = 177636. Any change to this formula changes the
            // stored hashes.
            uint hashcode = 5381;
            // Use unchecked here because overflow here is acceptable.
            unchecked
            {
                for (var i = 0; i < key.Length; i++)
                    hashcode = ((hashcode << 5) + hashcode) ^ key[i];
            }
            return (int)hashcode;
        }
        public int Compare(object a, object b)
        {
            // Reference equality short-circuits identical instances, including two nulls, before
            // the casts.
            if (a == b)
            {
                return 0;
            }
            
            var strA = (string)a;
            var strB = (string)b;
            return string.CompareOrdinal(strA, strB);
        }
        public int Compare(string a, string b) => string.CompareOrdinal(a, b);
        public bool Equals(string a, string b) => string.Equals(a, b);
        public bool Equals(object a, object b)
        {
            if (a == b)
            {
                return true;
            }
            
            var strA = (string)a;
            var strB = (string)b;
            return string.Equals(strA, strB);
        }

        // Performs a case-sensitive comparison, char by char, of a string against
        // UTF-16 little-endian bytes.
        public static unsafe int CompareOrdinal(string a, byte[] bytes, int bCharLength)
        {
            var aCharLen = a.Length;
            var i = 0;
            var r = 0;
            
            var charsToCompare = Math.Min(aCharLen, bCharLength);
            
            // An empty byte side equals an empty string and sorts before any non-empty one.
            if (bCharLength == 0)
            {
                return a.Length == 0 ? 0 : -1;
            }
            
            fixed (byte* b = bytes)
            {
                var ptr = b;
                while (i < charsToCompare && r == 0)
                {
                    // Rebuilds each UTF-16 code unit from two little-endian bytes, low byte first.
                    var bChar = (char)((ptr[0]) | (ptr[1] << 8));
                    r = a[i++] - bChar;
                    
                    ptr += 2;
                }
            }
            
            // When the shared prefix matches, the shorter side sorts first.
            return r != 0 ? r : a.Length - bCharLength;
        }

        // Perform comparison with Ordinal rules.
        // Compare this byte[]'s contents to a string, doing a case-sensitive ordinal comparison.
        public static int CompareOrdinal(byte[] bytes, int aCharLength, string b) => -CompareOrdinal(b, bytes, aCharLength);
        internal static unsafe int CompareOrdinal(byte* a, int byteLen, string b)
        {
            // byteLen counts bytes, so the char loop ignores any odd trailing byte.
            var charLength = byteLen >> 1;
            var r = 0;
            var i = 0;
            
            if (charLength > b.Length)
            {
                charLength = b.Length;
            }
            
            while (i < charLength && r == 0)
            {
                r = (*a++ | (*a++ << 8)) - b[i++];
            }
            
            return r != 0 ? r : byteLen - b.Length * 2;
        }
    }

    internal static class HashHelpers2
    {
        // Combines two hash codes, for example, to create a hash code for a multi-field type
        public static int Combine(int h1, int h2) => ((int)(((uint)h1 << 5) | ((uint)h1 >> 27)) + h1) ^ h2;
    }
