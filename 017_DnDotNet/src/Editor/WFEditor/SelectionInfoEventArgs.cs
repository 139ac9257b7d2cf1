/*
 * Carries a selection type and a selection count, both fixed by the constructor, as event data.
 */
using System;

namespace DnDotNet.Editor.WFEditor
{
internal class SelectionInfoEventArgs : EventArgs
{
    public SelectionInfoEventArgs(Pass.AddIn.Core.PropSelectionType selType, int selCount)
    {
        SelectionType = selType;
        SelectionCount = selCount;
    }

    public int SelectionCount { get; private set; }
    public Pass.AddIn.Core.PropSelectionType SelectionType { get; private set; }
}
}
