using System.Windows.Forms;
using Pass.AddIn.Core;
using PassLib;
using TelmeTo.Data;

namespace TelmeTo.Setup
{
   /// <summary>
   /// Shows a TM's name, description and server account.
   /// </summary>
   public class TMPropertyForm : PlForm
   {
      public TMPropertyForm(CPAIApplicationTools apptools, ProviderSettings settings)
      {
         Text = settings.Name;
         ClientSize = new System.Drawing.Size(400, 150);
         var text = new Label
         {
            Name = "lblProperties", Dock = DockStyle.Fill, Padding = new Padding(8),
            Text = string.Format("{0}\n{1}\n{2}", settings.Name, settings.Description, settings.Account)
         };
         var ok = new Button { Name = "btnOK", Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
         Controls.Add(text);
         Controls.Add(ok);
         AcceptButton = ok;
      }
   }
}
