/*
 * Lists every translation memory of one WorldServer account for the shared add dialog.
 * CollectItems fetches them with getAllTms through the account's context and TM manager, and wraps
 * each one in a TMSettings bound to that account. SelectedTM casts the selection back to that
 * type. Cancellation is checked between remote calls and before each item, and a cancelled run
 * returns null rather than a partial list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Com.Idiominc.Webservices.Client;
using Com.Idiominc.Webservices.Client.Tm;
using TelmeTo.Data;

namespace TelmeTo.Setup
{
    public partial class AddTMForm : AddForm
    {
        public TMSettings SelectedTM
        {
            // Null when nothing is selected or when the selection is not a TMSettings.
            get { return this.SelectedItem as TMSettings; }
        }

        public AddTMForm(WorldServerAccounts accounts)
            : base(accounts)
        {
            InitializeComponent();         
        }

        protected override object CollectItems(AccountSettings account, BackgroundWorker worker)
        {
            WSContext ctx = account.GetContext();
            
            if (worker.CancellationPending)
                return null;

            WSTmManager tmmgr = ctx.getTmManager();
            
            if (worker.CancellationPending)
                return null;

            WSTm[] tms = tmmgr.getAllTms();

            if (worker.CancellationPending)
                return null;

            // Each TMSettings is held as a ProviderSettings, the element type that the TD dialog
            // also returns.
            System.Collections.Generic.List<ProviderSettings> tempTms = new System.Collections.Generic.List<ProviderSettings>();

            foreach (WSTm tm in tms)
            {
                if (worker.CancellationPending)
                    return null;

                tempTms.Add(new TMSettings(account, tm));
            }

            return tempTms;
        }
    }
}
