using System.Drawing;
using System.Windows.Forms;

namespace WelroVex
{
    /// <summary>
    /// Settings of the other providers: activation (asking each provider's consent first) and API keys.
    /// OK saves every provider's settings.
    /// </summary>
    internal class FormSetup : Form
    {
        private readonly AutoTranslator _autoTranslator;

        internal FormSetup(AutoTranslator autoTranslator)
        {
            _autoTranslator = autoTranslator;
            Text = Strings.setupTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            int y = 12;
            for (int i = 0; i < autoTranslator.ProviderCount; i++)
            {
                ATProvider provider = autoTranslator.GetProvider(i);
                if (provider.Deprecated || provider is ATProviderLC2)
                    continue;
                CheckBox active = new CheckBox { Text = provider.ProviderName, Checked = provider.Activated, Location = new Point(12, y), Size = new Size(300, 24), Tag = provider };
                active.CheckedChanged += (s, e) => OnActivate(active);
                Controls.Add(active);
                y += 26;
                if (provider is ATProviderGoogle2 || provider is ATProviderMicrosoft || provider is ATProviderMSTranslatorHubAzure)
                {
                    Controls.Add(new Label { Text = Strings.lblApiKey, Location = new Point(30, y + 3), Size = new Size(80, 20) });
                    TextBox key = new TextBox { Text = GetKey(provider), Location = new Point(112, y), Size = new Size(260, 22) };
                    key.TextChanged += (s, e) => SetKey(provider, key.Text);
                    Controls.Add(key);
                    y += 30;
                }
            }
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(216, y + 8), Size = new Size(75, 26) };
            Button cancel = new Button { Text = Strings.btnCancel, DialogResult = DialogResult.Cancel, Location = new Point(297, y + 8), Size = new Size(75, 26) };
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(384, y + 46);
            FormClosed += (s, e) =>
            {
                if (DialogResult == DialogResult.OK)
                    _autoTranslator.SaveSettings();
            };
        }

        private static void OnActivate(CheckBox box)
        {
            ATProvider provider = (ATProvider)box.Tag;
            if (box.Checked && !provider.Activated && !provider.CanActivate())
            {
                box.Checked = false;
                return;
            }
            provider.Activated = box.Checked;
        }

        private static string GetKey(ATProvider provider)
        {
            if (provider is ATProviderGoogle2) return ((ATProviderGoogle2)provider).APIKey;
            if (provider is ATProviderMicrosoft) return ((ATProviderMicrosoft)provider).APIKey;
            return ((ATProviderMSTranslatorHubAzure)provider).APIKey;
        }

        private static void SetKey(ATProvider provider, string key)
        {
            if (provider is ATProviderGoogle2) ((ATProviderGoogle2)provider).APIKey = key;
            else if (provider is ATProviderMicrosoft) ((ATProviderMicrosoft)provider).APIKey = key;
            else ((ATProviderMSTranslatorHubAzure)provider).APIKey = key;
        }
    }
}
