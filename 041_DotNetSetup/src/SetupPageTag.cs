using System.Drawing;
using System.Windows.Forms;
using Pass.AddIn.Core;
using DotNetSetup.Properties;

namespace DotNetSetup
{
    /// <summary>
    /// Tree-node tag for one page: the shared pages get CommonSettings, a project's pages its
    /// ProjectSettings. The page is created on first use and then reused, so edits survive
    /// switching pages.
    /// </summary>
    internal class SetupPageTag
    {
        private SetupPageType Type { get; set; }
        private CPAIProject Project { get; set; }
        private SetupPageBase Page { get; set; }

        public CommonSettings CommonSettings { get; set; }
        public ProjectSettings ProjectSettings { get; set; }

        internal SetupPageTag(SetupPageType type, CPAIProject project)
        {
            Type = type;
            Project = project;
        }

        public override string ToString()
        {
            switch (Type)
            {
                case SetupPageType.GlobalExternalReferences:
                case SetupPageType.ProjectExternalReferences:
                    return Resources.strExtRef;
                case SetupPageType.ParserOptions:
                    return Resources.strParserOptions;
                case SetupPageType.CustomProperties:
                    return Resources.strCustProp;
                case SetupPageType.ExcludedProperties:
                    return Resources.strExcProp;
                case SetupPageType.Signing:
                    return Resources.strSigning;
                case SetupPageType.IssueHandling:
                    return Resources.strIssues;
                case SetupPageType.Logging:
                    return Resources.strLogging;
                case SetupPageType.BamlProperties:
                    return Resources.strBamlProp;
                case SetupPageType.ExcludedBamlProperties:
                    return Resources.strExcBamlProp;
            }
            return "???";
        }

        public Icon GetIcon()
        {
            switch (Type)
            {
                case SetupPageType.GlobalExternalReferences:
                case SetupPageType.ProjectExternalReferences:
                    return Resources.iconExtRef;
                case SetupPageType.ParserOptions:
                    return Resources.iconParserOpt;
                case SetupPageType.CustomProperties:
                case SetupPageType.BamlProperties:
                    return Resources.iconCustProp;
                case SetupPageType.ExcludedProperties:
                case SetupPageType.ExcludedBamlProperties:
                    return Resources.iconExcProp;
                case SetupPageType.Signing:
                    return Resources.iconSigning;
                case SetupPageType.IssueHandling:
                    return Resources.iconIssue;
                case SetupPageType.Logging:
                    return Resources.iconLogging;
            }
            return null;
        }

        internal SetupPageBase GetSetupPage()
        {
            if (Page != null)
                return Page;

            switch (Type)
            {
                case SetupPageType.GlobalExternalReferences:
                    Page = new SetupPageExternalReferences(CommonSettings, null);
                    break;
                case SetupPageType.ProjectExternalReferences:
                    Page = new SetupPageExternalReferences(CommonSettings, ProjectSettings);
                    break;
                case SetupPageType.ParserOptions:
                    Page = new SetupPageParserOptions(ProjectSettings);
                    break;
                case SetupPageType.CustomProperties:
                    Page = new SetupPageCustomProperties(ProjectSettings);
                    break;
                case SetupPageType.ExcludedProperties:
                    Page = new SetupPageExcludedProperties(ProjectSettings);
                    break;
                case SetupPageType.Signing:
                    Page = new SetupPageSigning(ProjectSettings);
                    break;
                case SetupPageType.IssueHandling:
                    Page = new SetupPageIssueHandling(ProjectSettings);
                    break;
                case SetupPageType.Logging:
                    Page = new SetupPageLogging(ProjectSettings);
                    break;
                case SetupPageType.BamlProperties:
                    Page = new SetupPageBamlProperties(ProjectSettings, false);
                    break;
                case SetupPageType.ExcludedBamlProperties:
                    Page = new SetupPageBamlProperties(ProjectSettings, true);
                    break;
            }

            if (Page != null)
            {
                Page.Dock = DockStyle.Fill;
                Page.Caption = ToString();
                Icon image = GetIcon();
                if (image != null)
                    Page.Image = new Icon(image, new Size(32, 32)).ToBitmap();
                Page.SetData();
            }
            return Page;
        }
    }
}
