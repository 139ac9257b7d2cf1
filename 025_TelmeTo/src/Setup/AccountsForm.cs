using System;
using System.Windows.Forms;
using PassLib;
using TelmeTo.Data;

namespace TelmeTo.Setup
{
   /// <summary>
   /// Lists the server accounts; accounts are added, edited (AccountForm), removed and tested in place.
   /// </summary>
   public class AccountsForm : PlForm
   {
      WorldServerAccounts _Accounts;
      ListView listAccounts = new ListView { Name = "listAccounts", Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false };
      FlowLayoutPanel panelButtons = new FlowLayoutPanel { Dock = DockStyle.Right, FlowDirection = FlowDirection.TopDown, Width = 100 };

      public AccountsForm(WorldServerAccounts accounts)
      {
         _Accounts = accounts;
         Text = "Server Accounts";
         ClientSize = new System.Drawing.Size(520, 240);
         listAccounts.Columns.Add("Server", 280);
         listAccounts.Columns.Add("User", 130);
         Controls.Add(listAccounts);
         Controls.Add(panelButtons);
         AddButton("btnAdd", "Add...", btnAdd_Click);
         AddButton("btnEdit", "Edit...", btnEdit_Click);
         AddButton("btnRemove", "Remove", btnRemove_Click);
         AddButton("btnTest", "Test", btnTest_Click);
         AcceptButton = AddButton("btnOK", "OK", (s, e) => DialogResult = DialogResult.OK);
         SetData();
      }

      Button AddButton(string name, string text, EventHandler click)
      {
         var button = new Button { Name = name, Text = text, Width = 90 };
         button.Click += click;
         panelButtons.Controls.Add(button);
         return button;
      }

      void SetData()
      {
         listAccounts.Items.Clear();
         foreach (AccountSettings account in _Accounts)
         {
            ListViewItem item = listAccounts.Items.Add(account.ServerURI == null ? "" : account.ToString());
            item.SubItems.Add(account.UserName);
            item.Tag = account;
         }
      }

      AccountSettings Selected
      {
         get { return listAccounts.SelectedItems.Count == 1 ? listAccounts.SelectedItems[0].Tag as AccountSettings : null; }
      }

      private void btnAdd_Click(object sender, EventArgs e)
      {
         AccountSettings account = AccountSettings.CreateNewAccount();
         using (var form = new AccountForm(account))
         {
            if (form.ShowDialog() != DialogResult.OK)
               return;
         }
         _Accounts.Add(account);
         SetData();
      }

      private void btnEdit_Click(object sender, EventArgs e)
      {
         if (Selected == null)
            return;
         using (var form = new AccountForm(Selected))
            form.ShowDialog();
         SetData();
      }

      private void btnRemove_Click(object sender, EventArgs e)
      {
         if (Selected == null)
            return;
         _Accounts.Remove(Selected);
         SetData();
      }

      private void btnTest_Click(object sender, EventArgs e)
      {
         if (Selected == null)
            return;
         Exception exc = Selected.CheckConnectionStatus();
         MessageBox.Show(exc == null ? Selected.ConnectionStatus.ToString() : exc.Message, Text);
      }
   }
}
