/*
 * Base dialog for picking one provider from an account. Choosing an account starts a
 * BackgroundWorker that calls the overridable CollectItems, and the returned ProviderSettings fill
 * the list view, each row's Tag holding its item. Only one load runs at a time: a selection made
 * during a load is queued and started when the load completes. Cancel or closing during a load is
 * deferred until the worker finishes. OK returns the selected row's Tag as SelectedItem.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using PassLib;
using TelmeTo.Data;
using TelmeTo.Properties;

namespace TelmeTo.Setup
{
   public partial class AddForm : PlForm
   {
      WorldServerAccounts _Accounts;

      public object SelectedItem { get; private set; }
      /// <summary>
      /// Set by DelayCloseForm; once set, the next completion closes the dialog instead of showing
      /// results.
      /// </summary>
      private bool _CloseFormOnRunWorkerCompleted = false;
      /// <summary>
      /// Account selected while a load was running. Its load starts once the running one completes.
      /// </summary>
      private AccountSettings _PendingAccount = null;

      public AddForm()
      {
         InitializeComponent();
      }

      protected AddForm(WorldServerAccounts accounts)
      {
         InitializeComponent();
         _Accounts = accounts;
         InitializeAccountsCombo();
         UpdateControls();
      }

      private void InitializeAccountsCombo()
      {
         cmbAccounts.Items.Clear();
         foreach (AccountSettings a in _Accounts)
         {
            cmbAccounts.Items.Add(a);
         }
      }

      private void btnAccounts_Click(object sender, EventArgs e)
      {
         using (AccountsForm form = new AccountsForm(_Accounts))
         {
            if (form.ShowDialog() == DialogResult.OK)
            {
               InitializeAccountsCombo();
            }
         }
      }

      private void UpdateControls()
      {
         // A failed load adds its message row without calling this method, so OK stays disabled
         // after an error.
         btnOK.Enabled = listTranslationMemories.Items.Count > 0;
      }

      private void btnOK_Click(object sender, EventArgs e)
      {
         if (backgroundWorker.IsBusy) return;

         ListView.SelectedListViewItemCollection items = listTranslationMemories.SelectedItems;
         if (items.Count != 1)
         {
            return;
         }

         // Error rows have no Tag, so selecting one leaves the dialog open.
         SelectedItem = items[0].Tag;
         if (SelectedItem == null)
         {
            return;
         }
         DialogResult = DialogResult.OK;
      }

      private void cmbAccounts_SelectedIndexChanged(object sender, EventArgs e)
      {
         listTranslationMemories.Items.Clear();
         UpdateControls();

         int i = cmbAccounts.SelectedIndex;
         if ((i < 0) || (i >= _Accounts.Count))
         {
            return;
         }

         // A running load is asked to stop. The load for this selection starts once it reports
         // completion.
         if (backgroundWorker.IsBusy)
         {
            // A later selection overwrites an earlier pending one, so only the latest selection is
            // loaded.
            _PendingAccount = _Accounts[i];
            backgroundWorker.CancelAsync();
            return;
         }

         imageWait.Visible = true;
         backgroundWorker.RunWorkerAsync(_Accounts[i]);
      }

      // CollectItems (Template method pattern)
      private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
      {
         BackgroundWorker worker = sender as BackgroundWorker;
         try
         {
            AccountSettings account = e.Argument as AccountSettings;
            if (account == null)
            {
               return;
            }

            // CollectItems gets the worker so it can poll CancellationPending; a run whose cancel
            // was requested is flagged as cancelled and its result is ignored.
            e.Result = CollectItems(account, worker);
            if (worker.CancellationPending)
            {
               e.Cancel = true;
            }
         }
         catch (Exception exc)
         {
            if (worker.CancellationPending)
            {
               return;
            }
            // An error becomes a string result, shown as a single row; exceptions after a cancel
            // request are dropped.
            e.Result = exc.Message;
         }
      }

      /// <summary>
      /// Must return a List&lt;ProviderSettings&gt; to fill the list; any other value, including
      /// this null default, leaves it empty.
      /// </summary>
      protected virtual object CollectItems(AccountSettings account, BackgroundWorker worker)
      {
         return null;
      }

      private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
      {
         imageWait.Visible = false;

         // Order matters: a pending close wins over a pending account, and both win over the
         // finished run's results. Cancelled is checked before Result is read, since
         // BackgroundWorker throws when Result is read on a cancelled run.
         if (_CloseFormOnRunWorkerCompleted)
         {
            DialogResult = DialogResult.Cancel;
            return;
         }

         if (_PendingAccount != null)
         {
            AccountSettings next = _PendingAccount;
            _PendingAccount = null;
            imageWait.Visible = true;
            backgroundWorker.RunWorkerAsync(next);
            return;
         }

         if (e.Cancelled)
         {
            return;
         }

         if (e.Result is string)
         {
            listTranslationMemories.Items.Add(e.Result as string);
            return;
         }

         List<ProviderSettings> TMs = e.Result as List<ProviderSettings>;
         if (TMs == null)
         {
            return;
         }

         foreach (ProviderSettings TM in TMs)
         {
            ListViewItem item = listTranslationMemories.Items.Add(TM.Name);
            item.SubItems.Add(TM.Description);
            item.Tag = TM;
         }

         UpdateControls();
      }

      private void btnCancel_Click(object sender, EventArgs e)
      {
         if (backgroundWorker.IsBusy)
         {
            DelayCloseForm();
            // The button's DialogResult.Cancel would close the form at once; None keeps it open
            // until the worker finishes.
            DialogResult = DialogResult.None;
            return;
         }

         DialogResult = DialogResult.Cancel;
      }

      private void SelectTMForm_FormClosing(object sender, FormClosingEventArgs e)
      {
         if (backgroundWorker.IsBusy)
         {
            DelayCloseForm();
            // Closing is refused while loading; the completion handler later sets
            // DialogResult.Cancel, which closes the form once the worker is no longer busy.
            e.Cancel = true;
            return;
         }
      }

      private void DelayCloseForm()
      {
         _CloseFormOnRunWorkerCompleted = true;
         backgroundWorker.CancelAsync();

         cmbAccounts.Enabled = false;
         btnAccounts.Enabled = false;
         btnOK.Enabled = false;
         btnCancel.Enabled = false;
         btnCancel.Text = "Wait...";
      }
   }
}
