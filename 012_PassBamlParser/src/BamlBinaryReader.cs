/*
 * Extends BinaryReader with BAML's compact number forms and can copy the raw bytes it reads to a
 * writer.
 */
using System;
using System.IO;

namespace Pass.BamlParser
{
    internal class BamlBinaryReader : BinaryReader
    {
        #region Constructor
        public BamlBinaryReader(Stream stream) : base(stream)
        {

        }
        #endregion

        #region Instance Methods
        /// <summary>
        /// A flag byte picks the encoding: 2 means 1, 3 means -1, 4 means a 32-bit integer scaled
        /// by 0.000001, 5 means a full double, and anything else means 0. Example: flag 4 with
        /// integer 1500000 gives 1.5. A writer that is not null receives the flag and any payload
        /// unchanged.
        /// </summary>
        public virtual Double ReadCompressedDouble(BinaryWriter writer)
        {
            bool willCopy = writer != null;
            byte optimizeFlag = this.ReadByte();
            if (willCopy)
            {
                writer.Write(optimizeFlag);
            }

            switch (optimizeFlag)
            {
                case 2:
                    return 1;
                case 3:
                    return -1;
                case 4:
                    int value = this.ReadInt32();
                    if (willCopy)
                    {
                        writer.Write(value);
                    }
                    return (double)value * 0.000001;
                case 5:
                    double number = this.ReadDouble();
                    if (willCopy)
                    {
                        writer.Write(number);
                    }
                    return number;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Uses BinaryReader's 7-bit encoding: each byte gives 7 bits, low bits first, and a set
        /// high bit means another byte follows, so 0x96 0x01 reads as 150.
        /// </summary>
        public int ReadCompressedInt32()
        {
            return this.Read7BitEncodedInt();
        }
        #endregion
    }
}
