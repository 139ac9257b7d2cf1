/*
 * Presents a designer verb as a tool strip menu item. The text and enabled state are copied from
 * the verb at construction, and a click invokes the verb.
 */
using System;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Windows.Forms;

namespace TelneRo.Editor.WFEditor
{
    class MCSVerbMenuItem : ToolStripMenuItem
    {
        DesignerVerb verb;

        public MCSVerbMenuItem(DesignerVerb verb)
            : base(verb.Text)
        {
            this.verb = verb;
            // A snapshot only: later changes to the verb's Enabled do not update this item.
            this.Enabled = verb.Enabled;
            this.Click += new EventHandler(InvokeCommand);
        }

        void InvokeCommand(object sender, EventArgs e)
        {
            // Any exception from the verb is written to trace output rather than leaving the click
            // handler.
            try
            {
                verb.Invoke();
            }
            catch (Exception ex)
            {
                Trace.Write("MenuCommandServiceImpl: " + ex.ToString());
            }
        }
    }
}
