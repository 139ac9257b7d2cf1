using System.Drawing;
using System.Windows.Forms;

namespace WelroVex
{
    /// <summary>
    /// Consent asked before a third-party provider is activated: Yes activates, and "do not ask again"
    /// keeps the answer for later activations.
    /// </summary>
    internal class ThirdPartyPrompt : Form
    {
        internal CheckBox chkNotAgain;

        public ThirdPartyPrompt() : this(Strings.promptThirdParty)
        {
        }

        protected ThirdPartyPrompt(string message)
        {
            Text = Strings.promptTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(420, 170);
            Controls.Add(new Label { Text = message, Location = new Point(12, 12), Size = new Size(396, 80) });
            chkNotAgain = new CheckBox { Text = Strings.promptNotAgain, Location = new Point(12, 98), Size = new Size(396, 24) };
            Controls.Add(chkNotAgain);
            Button yes = new Button { Text = Strings.btnYes, DialogResult = DialogResult.Yes, Location = new Point(252, 132), Size = new Size(75, 26) };
            Button no = new Button { Text = Strings.btnNo, DialogResult = DialogResult.No, Location = new Point(333, 132), Size = new Size(75, 26) };
            Controls.Add(yes);
            Controls.Add(no);
            AcceptButton = yes;
            CancelButton = no;
        }
    }

    /// <summary>The same consent for the Microsoft service, naming its terms.</summary>
    internal class PromptMicrosoftBing : ThirdPartyPrompt
    {
        public PromptMicrosoftBing() : base(Strings.promptMicrosoft)
        {
        }
    }
}
