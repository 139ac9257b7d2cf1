/*
 * Event data that carries a single Grid, passed in at construction and exposed read-only as
 * RootGrid.
 */
using System;
using System.ComponentModel;
using DotNetCoreSupport.Common;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Controls;

namespace Pass.BamlParser.Editor
{
  public class LoadCompletedEventArgs : EventArgs
  {
    private Grid _root;

    public LoadCompletedEventArgs(Grid root)
    {
      _root = root;
    }

    public Grid RootGrid => _root;
  }
}
