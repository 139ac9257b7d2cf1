using System;

namespace DnDotNet.Parser.WFParser
{
    /// <summary>
    /// Holds an application domain that is kept alive across uses.
    /// </summary>
    class SingletonData
    {
        /////////////////////////////////////////////////
        ///             Data                          ///
        /////////////////////////////////////////////////
        public AppDomain PersistantAppDomain;
    }
}
