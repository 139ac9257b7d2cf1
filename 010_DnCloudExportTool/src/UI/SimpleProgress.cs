/*
 * Counts completed steps toward a known total while a WinForms timer calls the given handler every
 * 200 ms, letting a UI poll GetPercent and IsDone.
 */
using System;
using System.Windows.Forms;

namespace DnCloudExportTool.UI
{
    public class SimpleProgress
    {
        private int Count;
        private volatile int Current;
        private Timer Timer = new Timer();
        private EventHandler Event;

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

        public void Start(int stepCount)
        {
            Count = stepCount;
            Current = 0;
            Timer.Start();
        }

        public void Step()
        {
            ++Current;
        }

        public int GetPercent()
        {
            // Integer percent: 3 of 8 steps gives 300 / 8 = 37, and zero steps report 100.
            int p = Current * 100;
            if (Count == 0)
                return 100;
            return p / Count;
        }

        public bool IsDone()
        {
            // Done once stopped or all steps are counted.
            return !Timer.Enabled || Current >= Count;
        }
    }
}
