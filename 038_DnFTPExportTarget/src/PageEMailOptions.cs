/*
 * User control that edits the e-mail settings of an FTPOptions object. SetData copies the options
 * into the controls, and GetData validates the input and writes it back. The subject and body
 * boxes show either the export texts or the update texts, depending on which of rbExport and
 * rbUpdate is checked. SetData must run before any event handler here, because the handlers write
 * straight into the stored options.
 */
namespace DnFTPExportTarget
{
    using System;
    using System.Windows.Forms;
    using System.Net.Mail;
    using static AddInComponent;
    using PassLib;

    public partial class PageEMailOptions : UserControl
    {
        private PlDataExchange _dx;
        /// <summary>
        /// Options are edited in place: SetData reads this reference, and GetData and the radio and
        /// checkbox handlers write to it.
        /// </summary>
        private FTPOptions _Options;
        /// <summary>
        /// Any value above zero makes DataChanged skip its panel update.
        /// </summary>
        private int _IgnoreNotificationCounter;

        public PageEMailOptions()
      {
            this.InitializeComponent();
        }

        internal void SetData(FTPOptions options)
        {
            this._Options = options;
            this.txtFrom.Text = this._Options.EMailFrom;

            // Only the text pair of the checked mode is loaded; the other pair stays in the
            // options until the user switches modes.
            if (this.rbExport.Checked == true)
            {
                this.txtSubject.Text = this._Options.EMailSubjectExport;
              this.txtBody.Text = this._Options.EMailBodyExport;
            }
            else if (this.rbUpdate.Checked == true)
            {
                this.txtSubject.Text = this._Options.EMailSubjectUpdate;
              this.txtBody.Text = this._Options.EMailBodyUpdate;
            }
         
            // Setting a radio raises DataChanged, which enables the matching panel; any EMailMode
            // other than SMTP or MAPI leaves both radios unchanged.
            if (this._Options.EMailMode == EMailMode.SMTP)
            {
              this.radioSMTP.Checked = true;
            }
            else if (this._Options.EMailMode == EMailMode.MAPI)
            {
              this.radioMapi.Checked = true;
            }
         this.txtSMTPHost.Text = this._Options.SMTPHost;
         this.txtSMTPPort.Text = this._Options.SMTPPort.ToString();
         this.txtSMTPLogin.Text = this._Options.SMTPLogin;
         this.txtSMTPPassword.Text = this._Options.SMTPPassword;
            this.chkEnableSsl.Checked = this._Options.EnableSsl;
            this.chkMapiDialog.Checked = this._Options.MAPIDialog;
            this.cbSendUpdateEmail.Checked = this._Options.SendEmailOnUpdate;
         
            this._IgnoreNotificationCounter++;
            this._IgnoreNotificationCounter--;
            // Called directly so the panels also match when no radio changed state above.
            this.UpdateControls();
      }

      private void UpdateControls()
      {
         this.panelSMTP.Enabled = this.radioSMTP.Checked;
         this.panelMapi.Enabled = this.radioMapi.Checked;
      }

      /// <summary>
      /// Returns false and writes nothing when the sender is blank or the port is not
      /// a valid whole number.
      /// </summary>
      internal bool GetData()
      {
         if (string.IsNullOrWhiteSpace(this.txtFrom.Text) == true)
         {
             MessageBox.Show("Please enter a sender address.");
             this.txtFrom.Focus();
             return false;
         }

         // Example: "587" stores 587, while "abc" shows a message and returns false before
         // anything is written. A blank box skips parsing and stores 0 further down.
         int port = 0;
         if (string.IsNullOrWhiteSpace(this.txtSMTPPort.Text) == false
             && int.TryParse(this.txtSMTPPort.Text, out port) == false)
         {
             MessageBox.Show("Please enter a valid SMTP port.");
             this.txtSMTPPort.Focus();
             return false;
         }

         this._Options.EMailFrom = this.txtFrom.Text;

         // Writes the boxes into the pair of the checked mode; the other pair was already saved by
         // rbExport_CheckedChanged when the user switched.
         if (this.rbExport.Checked == true)
         {
             this._Options.EMailSubjectExport = this.txtSubject.Text;
             this._Options.EMailBodyExport = this.txtBody.Text;
         }
         else if (this.rbUpdate.Checked == true)
         {
             this._Options.EMailSubjectUpdate = this.txtSubject.Text;
             this._Options.EMailBodyUpdate = this.txtBody.Text;
         }
         
         if (this.radioSMTP.Checked == true)
         {
            this._Options.EMailMode = EMailMode.SMTP;
         }
         else if (this.radioMapi.Checked == true)
         {
            this._Options.EMailMode = EMailMode.MAPI;
         }
            
         this._Options.SMTPHost = this.txtSMTPHost.Text;

         if (string.IsNullOrWhiteSpace(this.txtSMTPPort.Text) == false)
         {
            this._Options.SMTPPort = port;
         }
         else
         {
            this._Options.SMTPPort = 0;
         }

         this._Options.SMTPLogin = this.txtSMTPLogin.Text;
         this._Options.SMTPPassword = this.txtSMTPPassword.Text;
            this._Options.EnableSsl = this.chkEnableSsl.Checked;
            this._Options.MAPIDialog = this.chkMapiDialog.Checked;
            this._Options.SendEmailOnUpdate = this.cbSendUpdateEmail.Checked;
         
         return true;
      }

      private void DataChanged(object sender, EventArgs e)
      {
         if (this._IgnoreNotificationCounter > 0)
         {
            return;
         }
         this.UpdateControls();
      }

      /// <summary>
      /// Raised both when rbExport is checked and when it is unchecked, so switching to rbUpdate
      /// also lands here. The current boxes are first saved into the mode being left, then the
      /// other mode's texts are loaded.
      /// </summary>
      private void rbExport_CheckedChanged(object sender, EventArgs e)
      {
          if (this.rbExport.Checked == true)
          {
              this._Options.EMailBodyUpdate = this.txtBody.Text;
              this._Options.EMailSubjectUpdate = this.txtSubject.Text;
              
              this.txtSubject.Text = this._Options.EMailSubjectExport;
              this.txtBody.Text = this._Options.EMailBodyExport;
          }
          else
          {
              this._Options.EMailBodyExport = this.txtBody.Text;
              this._Options.EMailSubjectExport = this.txtSubject.Text;
              
              this.txtSubject.Text = this._Options.EMailSubjectUpdate;
              this.txtBody.Text = this._Options.EMailBodyUpdate;
          }
      }

      /// <summary>
      /// Writes straight into the options, so this setting changes even if GetData later returns
      /// false.
      /// </summary>
      private void cbSendUpdateEmail_CheckedChanged(object sender, EventArgs e)
      {
          this._Options.SendEmailOnUpdate = this.cbSendUpdateEmail.Checked;
      }
    }
}
