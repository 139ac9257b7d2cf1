/*
 * Pairs a byte payload with the enmBinaryType that classifies it.
 */
using DnDotNet.ReflectionHelper;

namespace DnDotNet.WFControlModel
{
    public class BinaryData
    {
        public enmBinaryType DataType;
        public byte[] Data;
    }
}
