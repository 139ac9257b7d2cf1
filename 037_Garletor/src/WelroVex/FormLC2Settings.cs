using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WelroVex.LC.Translation;

namespace WelroVex
{
    /// <summary>
    /// Engine choice for the cloud provider: the account's engines grouped by language pair; a checked
    /// group uses the engine chosen in its list. OK replaces the selected engines.
    /// </summary>
    internal class FormLC2Settings : Form
    {
        private readonly LC.LCMain _lc;
        private readonly List<EngineGroup> _groups = new List<EngineGroup>();

        internal FormLC2Settings(LC.LCMain lc)
        {
            _lc = lc;
            Text = Strings.lc2SettingsTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;

            var selected = lc.Translation.GetSelectedEngines().Select(d => new TranslationEngineInfo(d).Id).ToList();
            List<LC.LCTranslationEngine> engines = new List<LC.LCTranslationEngine>();
            try
            {
                engines = lc.GetEngines();
            }
            catch (System.Exception ex)
            {
                lc.LastError = ex;
            }
            foreach (var byPair in engines.GroupBy(e => e.GetLanguageGrouping()))
            {
                EngineGroup group = new EngineGroup();
                group.Engines.AddRange(byPair);
                group.SelectedEngine = group.Engines.FirstOrDefault(e => selected.Contains(e.EngineId));
                group.Enabled = group.SelectedEngine != null;
                _groups.Add(group);
            }

            int y = 12;
            foreach (EngineGroup group in _groups)
            {
                CheckBox use = new CheckBox { Text = group.SourceLanguage + " > " + group.TargetLanguage, Checked = group.Enabled, Location = new Point(12, y), Size = new Size(220, 24) };
                ComboBox list = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "DisplayText", Location = new Point(236, y), Size = new Size(220, 24) };
                list.Items.AddRange(group.Engines.ToArray());
                list.SelectedItem = group.Engines.First(e => e.EngineId == group.SelectedEngineId);
                use.CheckedChanged += (s, e) => group.Enabled = use.Checked;
                list.SelectedIndexChanged += (s, e) => group.SelectedEngine = (LC.LCTranslationEngine)list.SelectedItem;
                Controls.Add(use);
                Controls.Add(list);
                y += 30;
            }
            if (_groups.Count == 0)
            {
                Controls.Add(new Label { Text = lc.GetLastError() ?? Strings.noEngines, Location = new Point(12, y), Size = new Size(444, 40) });
                y += 44;
            }
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(300, y + 8), Size = new Size(75, 26) };
            Button cancel = new Button { Text = Strings.btnCancel, DialogResult = DialogResult.Cancel, Location = new Point(381, y + 8), Size = new Size(75, 26) };
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(468, y + 46);
            FormClosed += (s, e) =>
            {
                if (DialogResult == DialogResult.OK)
                    ApplySelection();
            };
        }

        /// <summary>The engines of the checked groups become the selection.</summary>
        internal void ApplySelection()
        {
            _lc.Translation.SetSelectedEngines(_groups.Where(g => g.Enabled)
                .Select(g => new TranslationEngineInfo(g.Engines.First(e => e.EngineId == g.SelectedEngineId)).GetDefinition()).ToList());
        }
    }
}
