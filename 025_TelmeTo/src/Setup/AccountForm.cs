/*
 * Edits one AccountSettings object in a modal dialog. The constructor copies its server URI, user
 * name and password into the text boxes. OK writes them back and closes with DialogResult.OK only
 * when all three are filled in and the server text parses as a URI. Cancel leaves the object
 * unchanged.
 */
using System;
using System.Windows.Forms;
using TelmeTo.Data;
using TelmeTo.Properties;

namespace TelmeTo.Setup
{
   public partial class AccountForm : PassLib.PlForm
   {
      AccountSettings _Account;

      public AccountForm(AccountSettings account)
      {
         InitializeComponent();
         _Account = account;
         SetData();
      }

      private void btnOK_Click(object sender, EventArgs e)
      {
         // When validation fails, DialogResult is left unchanged, so the dialog stays open for
         // correction.
         if (!GetData())
         {
            return;
         }

         DialogResult = DialogResult.OK;
      }

      private void SetData()
      {
         txtServer.Text = (_Account.ServerURI == null) ? "" : _Account.ServerURI.ToString();
         txtLogin.Text = _Account.UserName;
         txtPassword.Text = _Account.Password;
      }

      private bool GetData()
      {
         if (string.IsNullOrWhiteSpace(txtServer.Text)
             || string.IsNullOrWhiteSpace(txtLogin.Text)
             || string.IsNullOrWhiteSpace(txtPassword.Text))
         {
            MessageBox.Show(Resources.strAccountEnterData);
            return false;
         }

         try
         {
            // The Uri is built before any field is assigned, so a malformed server text throws
            // before anything changes.
            _Account.ServerURI = new Uri(txtServer.Text);
            _Account.UserName = txtLogin.Text;
            _Account.Password = txtPassword.Text;
         }
         catch (UriFormatException)
         {
            MessageBox.Show(string.Format(Resources.strAccountInvalidURI, txtServer.Text));
            return false;
         }
         catch (Exception exc)
         {
            MessageBox.Show(exc.Message);
            return false;
         }

         return true;
      }
   }
}
