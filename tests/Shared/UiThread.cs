using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

// One UI thread for every window, as in the host: Mono's WinForms keeps its synchronization context on the
// first thread that used it. Shared by the test projects that open windows.
static class UiThread
{
    static Control Invoker;

    public static void Run(Action action)
    {
        lock (typeof(UiThread))
            if (Invoker == null)
            {
                var ready = new ManualResetEvent(false);
                var t = new Thread(() =>
                {
                    Invoker = new Control();
                    Invoker.CreateControl();
                    ready.Set();
                    Application.Run();
                }) { IsBackground = true };
                t.SetApartmentState(ApartmentState.STA);
                t.Start();
                ready.WaitOne();
            }
        Invoker.Invoke(action);
    }

    /// <summary>Calls step on the UI thread every 100 ms until it returns true (or 10 s passed).</summary>
    public static void Every(Func<bool> step)
    {
        var timer = new System.Windows.Forms.Timer { Interval = 100 };
        int ticks = 0;
        timer.Tick += (s, e) =>
        {
            if (step() || ++ticks > 100)
                timer.Stop();
        };
        timer.Start();
    }

    /// <summary>Runs the call that opens a modal window; handle(form) is called every 100 ms until it returns true.</summary>
    public static void Modal(string formType, Func<Form, bool> handle, Action open)
    {
        Run(() =>
        {
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            DateTime end = DateTime.Now.AddSeconds(20);
            timer.Tick += (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == formType);
                if (form != null && (handle(form) || DateTime.Now > end))
                {
                    timer.Stop();
                    form.Close();
                }
            };
            timer.Start();
            open();
            timer.Stop();
        });
    }
}
