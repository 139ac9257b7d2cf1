using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Interop;
using DotNetCoreSupport.Common;
using Pass.BamlParser.App;
using Pass.BamlParser.Editor;

namespace Pass.BamlParser
{
  /// <summary>
  /// The WPF preview of one BAML resource inside the host's editor window: a child window
  /// hosting the WpfEditor of the cached resource.
  /// </summary>
  public class DotNetBamlView : IBamlView
  {
    private const int WS_CHILD = 0x40000000;
    private const int WS_VISIBLE = 0x10000000;

    private readonly IBamlViewVirt _parent;
    private HwndSource _source;
    private readonly ContentControl _host = new ContentControl();
    private WpfEditor _editor;

    public DotNetBamlView(IBamlViewVirt parent)
    {
      _parent = parent;
    }

    public nint CreateView(nint parentHandle)
    {
      HwndSourceParameters parameters = new HwndSourceParameters("DotNetBamlView");
      parameters.ParentWindow = parentHandle;
      parameters.WindowStyle = WS_CHILD | WS_VISIBLE;
      _source = new HwndSource(parameters);
      _source.RootVisual = _host;
      return _source.Handle;
    }

    public IWpfEditor CreateEditor(IWpfDataExchange dataExc, string cultureInfoName, ElementRootType rootType, int bamlCacheKey)
    {
      CultureInfo culture = cultureInfoName != null ? new CultureInfo(cultureInfoName) : null;
      _editor = new WpfEditor(dataExc, culture);
      _editor.BeforeElementSelect += (sender, e) => _parent.OnBeforeElementSelect(e.Uid);
      _editor.LoadData(BamlHelper.Cache.CoreData[bamlCacheKey], BamlHelper.Cache.ResourceNames[bamlCacheKey], rootType);
      _host.Content = _editor.DesignerVisual;
      return _editor;
    }

    /// <summary>
    /// Null when the resource shows; otherwise a message for the user.
    /// </summary>
    public string Prepare(int bamlCacheKey)
    {
      if (BamlHelper.Cache == null || bamlCacheKey < 0 || bamlCacheKey >= BamlHelper.Cache.Count)
        return "The BAML resource " + bamlCacheKey + " is not in the parser cache.";
      if (_editor != null && _editor.IsEmptyEditor)
        return "The BAML resource " + BamlHelper.Cache.ResourceNames[bamlCacheKey] + " has no visual elements to show.";
      return null;
    }

    public void Refresh()
    {
      _host.InvalidateVisual();
      _host.UpdateLayout();
    }
  }
}
