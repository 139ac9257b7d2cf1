/*
 * Five property attribute kinds: AttrTypeNull is pinned to 0, so an unset value equals it, and the
 * others run 1 through 4.
 */
using System.Windows.Forms;
using System.Windows.Forms.Design;

using System.Drawing.Design;
using System.ComponentModel;

using Microsoft.Win32;

namespace DnDotNet.Editor.WFEditor
{
    public enum PropertyAttrType
    {
        AttrTypeNull = 0,
        AttrTypeString,
        AttrTypeEnum,
        AttrTypeFlags,
        AttrTypeColor
    }
}
