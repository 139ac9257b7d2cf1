/*
 * Names the ten setup pages, from global and project external references through signing, issue
 * handling, logging and BAML properties.
 */
using Pass.AddIn;
using System.Windows.Forms;

namespace DotNetSetup
{
    internal enum SetupPageType
    {
        GlobalExternalReferences,
        ProjectExternalReferences,
        ParserOptions,
        CustomProperties,
        ExcludedProperties,
        Signing,
        IssueHandling,
        Logging,
        BamlProperties,
        ExcludedBamlProperties
    };
}
