/*
 * Checks a single WPF resource. It reads the check options and returns at once when no layout or
 * mnemonic check is enabled or the resource has no WPF root type. Otherwise it runs
 * CheckWPFElement on the resource's original or translation side. A failed load is reported once
 * as a form-load error on the first token, naming the resource id, and the method returns 0 on
 * every path.
 */
using Pass.AddIn.Core;
using DnDotNet.Checks.WFChecks;
using DnDotNet.Checks.WPFChecks;
using DotNetCoreSupport;
using DotNetCoreSupport.Common;

namespace DnDotNet.Checks.WPFChecks
{
    class CheckWpfResource
    {
        internal static uint CheckBamlResource(CPAIResource resource, CPAITokenCheck checker)
        {
            var options = new CheckOptions(checker);
            if (!options.IsPerformCheck)
                return 0;

            var type = resource.GetProperty(3840);
            // This is the same key 3840 value that InitWPFEditor turns into a root type; a missing
            // value or None means the resource is skipped.
            if (type == null || (ElementRootType)type == ElementRootType.None)
                return 0;

            // The using block disposes the element checker even if CheckElement throws.
            using (var chk = new CheckWPFElement(resource, checker, options))
            {
                if (!chk.CheckElement(resource.IsTranslation()))
                {
                    var token = resource.GetToken(0, false);
                    var name = resource.GetProperty(enmDefaultResourceProperties.RES_ID) as string;
                    checker.ErrorOutput(token, string.Format(Messages.ChkMsgFailedFormLoad, name));
                }
            }
            return 0;
        }     
    }
}
