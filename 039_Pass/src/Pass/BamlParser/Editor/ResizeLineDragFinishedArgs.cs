/*
 * Empty args preset to the ResizeLineDragFinished event so RaiseEvent can route them.
 */
using System.Windows;

namespace Pass.BamlParser.Editor
{
    public class ResizeLineDragFinishedArgs : RoutedEventArgs
    {
        public ResizeLineDragFinishedArgs()
        {
            this.RoutedEvent = ResizeLine.ResizeLineDragFinishedEvent;
        }
    }
}
