/*
 * Holds one piece of tag information whose type is fixed at construction, while its content may be
 * set at any time; PTXInfoArray is a plain list of such entries.
 */
using System.Collections.Generic;

namespace DrameLio.Tagging
{
    /// <summary>
    /// PTXInfo
    /// </summary>
    public class PTXInfo
    {
        private readonly PTXInfoType _type;
        /// <summary>
        /// PTXInfo
        /// </summary>
        /// <param name="type"></param>
        public PTXInfo(PTXInfoType type)
        {
            _type = type;
        }
        public PTXInfoType Type
        {
            get { return _type; }
        }
        public string Content { get; set; }
    }

    public class PTXInfoArray : List<PTXInfo>
    {
        public PTXInfoArray()
        {
        }
    }
}
