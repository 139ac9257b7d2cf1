/*
 * XML load and save, where loading also receives the stored file version.
 */
using System.Xml;

namespace DrameLio.Contracts
{
    public interface IBaseSetupVersion
    {
        bool Load(System.Xml.XmlTextReader xmlTextReader, int fileVersion);
        bool Save(System.Xml.XmlTextWriter xmlTextWriter);
    }
}
