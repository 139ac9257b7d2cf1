using System.Windows.Forms;

namespace DrameLio.Forms
{
    /// <summary>
    /// A page of the setup dialog that edits one part of a language pair's settings: SetData hands
    /// it the object to edit (SetAdditionalSetup first, when the page needs more), GetData writes
    /// the edits back.
    /// </summary>
    public class BaseSubForm : UserControl
    {
        public virtual bool SetAdditionalSetup(object obj)
        {
            return true;
        }

        public virtual bool SetData(object obj)
        {
            return true;
        }

        public virtual bool GetData()
        {
            return true;
        }
    }
}
