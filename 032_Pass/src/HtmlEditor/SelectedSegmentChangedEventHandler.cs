// Written from its callers (HtmlEditorControl, 029's HtmlView): the selected segment of the preview changed.
namespace Pass.HtmlEditor
{
    public delegate void SelectedSegmentChangedEventHandler(object sender, int selectedIndex);
}
