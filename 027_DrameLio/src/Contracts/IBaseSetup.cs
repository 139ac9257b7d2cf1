/*
 * Reads and writes a settings object through XML text readers and writers.
 */
using System.Xml;

namespace DrameLio.Contracts
{
    public interface IBaseSetup
    {
        bool Load(XmlTextReader xmlTextReader);
        bool Save(XmlTextWriter xmlTextWriter);
    }
}
