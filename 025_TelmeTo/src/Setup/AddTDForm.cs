/*
 * Lists the terminology databases of one WorldServer account for the shared add dialog.
 * CollectItems reaches them through the account's context and TD manager, and wraps each one in a
 * TDSettings bound to that account. SelectedTD casts the base form's selection back to that type.
 * Cancellation is checked after each remote step and before each item, and a cancelled run returns
 * null rather than a partial list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Com.Idiominc.Webservices.Client;
using Com.Idiominc.Webservices.Client.Tm;
using TelmeTo.Data;
using Com.Idiominc.Webservices.Client.Td;

namespace TelmeTo.Setup
{
    public partial class AddTDForm : AddForm
    {
        public TDSettings SelectedTD
        {
            // Null when nothing is selected or when the selection is not a TDSettings, because an
            // as-cast yields null in both cases.
            get { return this.SelectedItem as TDSettings; }
        }

        public AddTDForm(WorldServerAccounts accounts)
            : base(accounts)
        {
            InitializeComponent();
        }

        protected override object CollectItems(AccountSettings account, BackgroundWorker worker)
        {
            WSContext ctx = account.GetContext();
            
            if (worker.CancellationPending)
                return null;

            WSTdManager tdmgr = ctx.getTdManager();
            
            if (worker.CancellationPending)
                return null;

            WSTd[] tds = tdmgr.getTds();
            
            if (worker.CancellationPending)
                return null;

            // Each TDSettings is stored as a ProviderSettings, so the list has the same element
            // type as the one the TM dialog returns.
            System.Collections.Generic.List<ProviderSettings> tempTds = new System.Collections.Generic.List<ProviderSettings>();

            foreach (WSTd td in tds)
            {
                if (worker.CancellationPending)
                    return null;

                tempTds.Add(new TDSettings(account, td));
            }

            return tempTds;
        }
    }
}
