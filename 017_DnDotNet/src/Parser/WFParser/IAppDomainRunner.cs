/*
 * Declares an interface with an Invoke step and a GetResults call that takes parse data and an
 * AppDomain.
 */
namespace DnDotNet.Parser.WFParser {
    using System;
    using System.Security.Policy;
    using DnDotNet.ReflectionHelper;

    interface IAppDomainRunner {
        long GetResults(GlobalParseData gp, AppDomain domain);
        void Invoke();
    }
}
