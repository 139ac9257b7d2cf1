using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Pass.AddIn.Core;
using PassHost;
using Xunit;

namespace BriteTia.Tests
{
    public class OptionsTests
    {
        readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        static Host Host => HtmlParserTests.Host;
        static LoadedAddIn AddIn => HtmlParserTests.AddIn;

        /// <summary>Works the dialog that the next host call opens, as a user would.</summary>
        static void OnDialog(Action<Form> work)
        {
            EventHandler idle = null;
            idle = (sender, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible);
                if (form == null)
                    return;
                Application.Idle -= idle;
                work(form);
            };
            Application.Idle += idle;
        }

        static T Control<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        string File(string name)
        {
            string path = Path.Combine(_dir, name);
            System.IO.File.WriteAllText(path, "<html></html>");
            return path;
        }

        [Fact]
        public void SourceOptions_KeepTheSettingsChosen()
        {
            OnDialog(form =>
            {
                Assert.Equal("SourceOptionsForm", form.Name);
                Control<CheckBox>(form, "chkIgnoreComments").Checked = true;
                Control<CheckBox>(form, "chkExtractMetaData").Checked = true;
                Control<Button>(form, "btnOK").PerformClick();
            });

            string page = File("page.htm");
            Assert.Equal(0, Host.EditFileOptions(AddIn, page, 1));

            CPAIFileOptions options = PassHost.Host.ReadFileOptions(page)[0];
            Assert.Equal(1, options.GetProperty("IgnoreComments"));
            Assert.Equal(1, options.GetProperty("ExtractMetaData"));
        }

        [Fact]
        public void HtmlTargetOptions_KeepTheEncodingChosen()
        {
            OnDialog(form =>
            {
                Assert.Equal("HTML Options", Control<TabControl>(form, "tabControl").TabPages[0].Text);
                Layout.Check(form);
                Control<CheckBox>(form, "sourceEncodingCheckbox").Checked = false;
                ComboBox encodings = Control<ComboBox>(form, "encodingComboBox");
                encodings.SelectedItem = encodings.Items.Cast<string>().First(n => n == "utf-8");
                Control<Button>(form, "btnOK").PerformClick();
            });

            string page = File("page.htm");
            Host.EditFileOptions(AddIn, page, 2);

            Assert.Equal("Encoding=utf-8\n", PassHost.Host.ReadFileOptions(page)[1].GetProperty("HTMLOptions"));
        }

        [Fact]
        public void ChmTargetOptions_KeepTheSettingsChosen_CancelKeepsNone()
        {
            OnDialog(form =>
            {
                Assert.Equal("CHM Options", Control<TabControl>(form, "tabControl").TabPages[0].Text);
                Control<CheckBox>(form, "chkUseSourceOptions").Checked = false;
                Control<CheckBox>(form, "chkCompileCHM").Checked = false;
                Control<ComboBox>(form, "cmbTargetFileMode").SelectedIndex = 2;
                Control<TextBox>(form, "txtTargetFileFolder").Text = "html";
                Control<Button>(form, "btnOK").PerformClick();
            });
            string help = File("help.chm");
            Host.EditFileOptions(AddIn, help, 2);
            Assert.Equal("TargetFileMode=2\nTargetFileFolder=html\nCompileCHM=0\n", PassHost.Host.ReadFileOptions(help)[1].GetProperty("CHMOptions"));

            OnDialog(form => Control<Button>(form, "btnCancel").PerformClick());
            string other = File("other.chm");
            Host.EditFileOptions(AddIn, other, 2);
            Assert.Null(PassHost.Host.ReadFileOptions(other)[1].GetProperty("CHMOptions"));
        }
    }
}
