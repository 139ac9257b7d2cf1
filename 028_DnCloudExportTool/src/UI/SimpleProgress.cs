using System;
using System.Windows.Forms;

namespace DnCloudExportTool.UI
{
    /// <summary>
    /// Progress fraction read by a WinForms timer; the owner's tick handler polls GetPercent every
    /// 200 ms while work calls Step.
    /// </summary>
    public class SimpleProgress
    {
        int Count;
        volatile int Current;
        EventHandler Event;
        Timer Timer = new Timer();

        public SimpleProgress(EventHandler timeTick)
        {
            Event = timeTick;
            Timer.Interval = 200;
            Timer.Tick += Event;
        }

        public void Stop()
        {
            Timer.Stop();
            Timer.Tick -= Event;
        }

        /// <summary>
        /// IsDone stays false from here until every step is done or Stop is called.
        /// </summary>
        public void Start(int stepCount)
        {
            Count = stepCount;
            Current = 0;
            Timer.Start();
        }

        public void Step()
        {
            Current++;
        }

        /// <summary>
        /// Integer percent, e.g. 3 of 8 steps gives 300 / 8 = 37; a Count of zero gives 100.
        /// </summary>
        public int GetPercent()
        {
            if (Count == 0)
                return 100;
            return Current * 100 / Count;
        }

        public bool IsDone()
        {
            return !Timer.Enabled || Current >= Count;
        }
    }
}
