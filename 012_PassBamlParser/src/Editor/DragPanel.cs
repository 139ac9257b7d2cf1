/*
 * A DockPanel subclass that adds nothing beyond a parameterless constructor.
 */
using System.Windows;
using System.Windows.Controls;
using DotNetCoreSupport.Common;
using System.Windows.Automation.Peers;
using System.ComponentModel;

namespace Pass.BamlParser.Editor
{
  public class DragPanel : DockPanel
  {
    public DragPanel()
    {
    }
  }
}
