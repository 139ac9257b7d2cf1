using System;
using System.Windows.Forms;

namespace WelroVex.Extensions
{
    /// <summary>Shows the wait cursor until disposed, then restores the one shown before.</summary>
    internal class CursorWait : IDisposable
    {
        private readonly Cursor _previous;

        public CursorWait()
        {
            _previous = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            Cursor.Current = _previous;
        }
    }
}
