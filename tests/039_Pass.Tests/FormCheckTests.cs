using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DotNetCoreSupport;
using DotNetCoreSupport.Common;
using Xunit;

// WinForms and GDI+ under Mono are not safe to use from parallel test threads
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Pass.Tests
{
    /// <summary>
    /// The WinForms layout check the host runs on a translated form.
    /// </summary>
    public class FormCheckTests
    {
        private class Options : ICheckOptions
        {
            public bool CheckControlSize => true;
            public bool CheckControlOverlap => true;
            public bool CheckControlOutside => true;
            public bool CheckMnemonic => true;
            public bool CheckSource => true;
        }

        /// <summary>
        /// The host's side of the editor: every control has a resource.
        /// </summary>
        private class ControllerHost : IDotNetEditorControllerVirt
        {
            public string GetControlResourceName(string controlName) => controlName;
            public bool GetTokenPropertyValue(string propName, string propAssemblyQualifiedName, ref DotNetObjectValue value) => false;
            public bool ResourceExists(string controlName) => true;
            public IDotNetObject ExternalReference(string reference) => null;
        }

        /// <summary>
        /// A button of fixed size, or (no size) one that sizes itself to its text. A fixed size
        /// that fits the text would reach the final GDI DrawText check, which needs Windows.
        /// </summary>
        private static void Add(Form form, string name, string text, int x, int y, int width = 0, int height = 0)
        {
            var button = new Button { Name = name, Text = text, Location = new Point(x, y), AutoSize = width == 0 };
            if (width != 0)
                button.Size = new Size(width, height);
            form.Controls.Add(button);
        }

        private static Dictionary<string, List<EIssueType>> Check(System.Action<Form> fillSource, System.Action<Form> fillTarget)
        {
            IDotNetEditorController controller = new DotNetCoreSupportServer8().CreateDotNetEditorController(new ControllerHost());
            IDotNetCheckForm check = controller.CreateFormChecker(new Options(), true);
            var source = (Form)DotNetType.GetObject(check.GetForm(true));
            var target = (Form)DotNetType.GetObject(check.GetForm(false));
            foreach (Form form in new[] { source, target })
            {
                form.Size = new Size(300, 200);
            }
            fillSource(source);
            fillTarget(target);

            check.PerformCheck();

            var issues = new Dictionary<string, List<EIssueType>>();
            string name = null;
            ICheckIssues controlIssues;
            for (int i = 0; (controlIssues = check.GetIssues(i, ref name)) != null; i++)
            {
                var types = new List<EIssueType>();
                ICheckIssue issue;
                for (int j = 0; (issue = controlIssues.GetIssue(j)) != null; j++)
                    types.Add(issue.Type);
                issues[name] = types;
            }
            check.Dispose();
            return issues;
        }

        [Fact]
        public void FormChecker_ReportsLayoutIssuesOfTheTranslation()
        {
            Dictionary<string, List<EIssueType>> issues = Check(form => { }, form =>
            {
                Add(form, "longText", "A translated caption much longer than its button", 10, 10, 40, 20);
                Add(form, "save", "&Save", 10, 60);
                Add(form, "send", "&Send", 20, 65);
                Add(form, "exit", "Exit", 280, 150);
                // inside the form's outer size, but below its client area
                Add(form, "help", "Help", 100, 170);
            });

            Assert.Equal(new[] { EIssueType.TextFitsSize }, issues["longText"].ToArray());
            Assert.Contains(EIssueType.Overlapped, issues["save"]);
            Assert.Contains(EIssueType.Mnemonic, issues["send"]);
            Assert.Equal(new[] { EIssueType.OutsideParent }, issues["exit"].ToArray());
            Assert.Equal(new[] { EIssueType.OutsideParent }, issues["help"].ToArray());
        }

        [Fact]
        public void FormChecker_LayoutIssuesAlsoInTheSourceAreDropped()
        {
            System.Action<Form> fill = form =>
            {
                Add(form, "save", "&Save", 10, 60);
                Add(form, "send", "&Send", 20, 65);
                Add(form, "exit", "Exit", 280, 150);
            };

            Dictionary<string, List<EIssueType>> issues = Check(fill, fill);

            Assert.Empty(issues["save"]);
            Assert.Empty(issues["exit"]);
            Assert.Equal(new[] { EIssueType.Mnemonic }, issues["send"].ToArray());
        }
    }
}
