using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation;

namespace Pass.BamlParser
{
  /// <summary>
  /// Resolves WPF's BAML ids (known types, known properties, system resource keys) to the types,
  /// dependency properties and resources of the loaded WPF assemblies.
  /// </summary>
  internal static class WpfElements
  {
    /// <summary>
    /// Namespaces the known types live in, searched in this order.
    /// </summary>
    private static readonly string[] Namespaces = new string[]
    {
      "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Data",
      "System.Windows.Documents", "System.Windows.Input", "System.Windows.Markup", "System.Windows.Media",
      "System.Windows.Media.Animation", "System.Windows.Media.Effects", "System.Windows.Media.Imaging",
      "System.Windows.Media.Media3D", "System.Windows.Media.TextFormatting", "System.Windows.Navigation",
      "System.Windows.Shapes", "System.Windows.Ink", "System.Windows.Automation", "System.Windows.Interop",
      "System.Windows.Converters", "System.Windows.Media.Converters", "System.Windows.Input.StylusPlugIns",
      "System.Windows.Annotations", "System.ComponentModel", "System.Windows.Baml2006", "System"
    };

    private static readonly Dictionary<string, Type> _typeCache = new Dictionary<string, Type>();

    /// <summary>
    /// The type of a known element, looked up by name in the WPF assemblies; null when none
    /// has that name.
    /// </summary>
    public static Type GetKnownType(KnownElements element)
    {
      string name = element.ToString();
      lock (_typeCache)
      {
        Type type;
        if (_typeCache.TryGetValue(name, out type))
          return type;
        Assembly[] assemblies = new Assembly[]
        {
          typeof(FrameworkElement).Assembly, typeof(UIElement).Assembly, typeof(DependencyObject).Assembly,
          typeof(System.Xaml.XamlType).Assembly, typeof(Uri).Assembly, typeof(object).Assembly
        };
        foreach (string ns in Namespaces)
        {
          foreach (Assembly assembly in assemblies)
          {
            type = assembly.GetType(ns + "." + name, false);
            if (type != null)
              break;
          }
          if (type != null)
            break;
        }
        _typeCache[name] = type;
        return type;
      }
    }

    public static object CreateKnownElement(KnownElements element)
    {
      Type type = GetKnownType(element);
      if (type == null)
        return null;
      return Activator.CreateInstance(type, true);
    }

    /// <summary>
    /// A known property id names "OwnerType_Property"; its dependency property is the owner's
    /// static "PropertyProperty" field.
    /// </summary>
    public static DependencyProperty GetDpFromId(short id)
    {
      string name = GetKnownPropertyName(id);
      if (name == null)
        return null;
      string[] parts = name.Split('_');
      KnownElements owner;
      if (parts.Length != 2 || !Enum.TryParse(parts[0], out owner))
        return null;
      Type ownerType = GetKnownType(owner);
      if (ownerType == null)
        return null;
      FieldInfo field = ownerType.GetField(parts[1] + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
      return field != null ? field.GetValue(null) as DependencyProperty : null;
    }

    /// <summary>
    /// A positive id gives the system resource itself, a negative id its resource key; the
    /// static members of SystemColors, SystemFonts and SystemParameters carry the names.
    /// </summary>
    public static object GetSystemResourceById(int id)
    {
      int index = Math.Abs(id);
      if (index >= SystemResourceKeyNames.Length)
        return null;
      string name = SystemResourceKeyNames[index];
      if (id < 0)
        name += "Key";
      foreach (Type owner in new Type[] { typeof(SystemColors), typeof(SystemFonts), typeof(SystemParameters) })
      {
        PropertyInfo property = owner.GetProperty(name, BindingFlags.Public | BindingFlags.Static);
        if (property != null)
          return property.GetValue(null, null);
      }
      return null;
    }

    public static bool IsCommonAttachedProperty(DependencyProperty dp)
    {
      return Array.IndexOf(CommonAttached.Properties, dp) >= 0;
    }

    /// <summary>
    /// "Owner_Name" of a known property id, null for an id out of range.
    /// </summary>
    public static string GetKnownPropertyName(short id)
    {
      if (id <= 0 || id >= KnownPropertyNames.Length)
        return null;
      return KnownPropertyNames[id];
    }

    /// <summary>
    /// Built on first use only, so the tables above work without the WPF assemblies.
    /// </summary>
    private static class CommonAttached
    {
      public static readonly DependencyProperty[] Properties = new DependencyProperty[]
      {
        Grid.RowProperty, Grid.ColumnProperty, Grid.RowSpanProperty, Grid.ColumnSpanProperty,
        Canvas.LeftProperty, Canvas.TopProperty, Canvas.RightProperty, Canvas.BottomProperty,
        DockPanel.DockProperty, ToolTipService.ToolTipProperty, AutomationProperties.NameProperty,
        AutomationProperties.HelpTextProperty, AutomationProperties.AutomationIdProperty
      };
    }

    private static readonly string[] KnownPropertyNames = new string[]
    {
      "UnknownProperty", "AccessText_Text", "BeginStoryboard_Storyboard", "BitmapEffectGroup_Children",
      "Border_Background", "Border_BorderBrush", "Border_BorderThickness", "ButtonBase_Command",
      "ButtonBase_CommandParameter", "ButtonBase_CommandTarget", "ButtonBase_IsPressed", "ColumnDefinition_MaxWidth",
      "ColumnDefinition_MinWidth", "ColumnDefinition_Width", "ContentControl_Content", "ContentControl_ContentTemplate",
      "ContentControl_ContentTemplateSelector", "ContentControl_HasContent", "ContentElement_Focusable", "ContentPresenter_Content",
      "ContentPresenter_ContentSource", "ContentPresenter_ContentTemplate", "ContentPresenter_ContentTemplateSelector", "ContentPresenter_RecognizesAccessKey",
      "Control_Background", "Control_BorderBrush", "Control_BorderThickness", "Control_FontFamily",
      "Control_FontSize", "Control_FontStretch", "Control_FontStyle", "Control_FontWeight",
      "Control_Foreground", "Control_HorizontalContentAlignment", "Control_IsTabStop", "Control_Padding",
      "Control_TabIndex", "Control_Template", "Control_VerticalContentAlignment", "DockPanel_Dock",
      "DockPanel_LastChildFill", "DocumentViewerBase_Document", "DrawingGroup_Children", "FlowDocumentReader_Document",
      "FlowDocumentScrollViewer_Document", "FrameworkContentElement_Style", "FrameworkElement_FlowDirection", "FrameworkElement_Height",
      "FrameworkElement_HorizontalAlignment", "FrameworkElement_Margin", "FrameworkElement_MaxHeight", "FrameworkElement_MaxWidth",
      "FrameworkElement_MinHeight", "FrameworkElement_MinWidth", "FrameworkElement_Name", "FrameworkElement_Style",
      "FrameworkElement_VerticalAlignment", "FrameworkElement_Width", "GeneralTransformGroup_Children", "GeometryGroup_Children",
      "GradientBrush_GradientStops", "Grid_Column", "Grid_ColumnSpan", "Grid_Row",
      "Grid_RowSpan", "GridViewColumn_Header", "HeaderedContentControl_HasHeader", "HeaderedContentControl_Header",
      "HeaderedContentControl_HeaderTemplate", "HeaderedContentControl_HeaderTemplateSelector", "HeaderedItemsControl_HasHeader", "HeaderedItemsControl_Header",
      "HeaderedItemsControl_HeaderTemplate", "HeaderedItemsControl_HeaderTemplateSelector", "Hyperlink_NavigateUri", "Image_Source",
      "Image_Stretch", "ItemsControl_ItemContainerStyle", "ItemsControl_ItemContainerStyleSelector", "ItemsControl_ItemTemplate",
      "ItemsControl_ItemTemplateSelector", "ItemsControl_ItemsPanel", "ItemsControl_ItemsSource", "MaterialGroup_Children",
      "Model3DGroup_Children", "Page_Content", "Panel_Background", "Path_Data",
      "PathFigure_Segments", "PathGeometry_Figures", "Popup_Child", "Popup_IsOpen",
      "Popup_Placement", "Popup_PopupAnimation", "RowDefinition_Height", "RowDefinition_MaxHeight",
      "RowDefinition_MinHeight", "ScrollViewer_CanContentScroll", "ScrollViewer_HorizontalScrollBarVisibility", "ScrollViewer_VerticalScrollBarVisibility",
      "Shape_Fill", "Shape_Stroke", "Shape_StrokeThickness", "TextBlock_Background",
      "TextBlock_FontFamily", "TextBlock_FontSize", "TextBlock_FontStretch", "TextBlock_FontStyle",
      "TextBlock_FontWeight", "TextBlock_Foreground", "TextBlock_Text", "TextBlock_TextDecorations",
      "TextBlock_TextTrimming", "TextBlock_TextWrapping", "TextBox_Text", "TextElement_Background",
      "TextElement_FontFamily", "TextElement_FontSize", "TextElement_FontStretch", "TextElement_FontStyle",
      "TextElement_FontWeight", "TextElement_Foreground", "TimelineGroup_Children", "Track_IsDirectionReversed",
      "Track_Maximum", "Track_Minimum", "Track_Orientation", "Track_Value",
      "Track_ViewportSize", "Transform3DGroup_Children", "TransformGroup_Children", "UIElement_ClipToBounds",
      "UIElement_Focusable", "UIElement_IsEnabled", "UIElement_RenderTransform", "UIElement_Visibility",
      "Viewport3D_Children", "MaxDependencyProperty", "AdornedElementPlaceholder_Child", "AdornerDecorator_Child",
      "AnchoredBlock_Blocks", "ArrayExtension_Items", "BlockUIContainer_Child", "Bold_Inlines",
      "BooleanAnimationUsingKeyFrames_KeyFrames", "Border_Child", "BulletDecorator_Child", "Button_Content",
      "ButtonBase_Content", "ByteAnimationUsingKeyFrames_KeyFrames", "Canvas_Children", "CharAnimationUsingKeyFrames_KeyFrames",
      "CheckBox_Content", "ColorAnimationUsingKeyFrames_KeyFrames", "ComboBox_Items", "ComboBoxItem_Content",
      "ContextMenu_Items", "ControlTemplate_VisualTree", "DataTemplate_VisualTree", "DataTrigger_Setters",
      "DecimalAnimationUsingKeyFrames_KeyFrames", "Decorator_Child", "DockPanel_Children", "DocumentViewer_Document",
      "DoubleAnimationUsingKeyFrames_KeyFrames", "EventTrigger_Actions", "Expander_Content", "Figure_Blocks",
      "FixedDocument_Pages", "FixedDocumentSequence_References", "FixedPage_Children", "Floater_Blocks",
      "FlowDocument_Blocks", "FlowDocumentPageViewer_Document", "FrameworkTemplate_VisualTree", "Grid_Children",
      "GridView_Columns", "GridViewColumnHeader_Content", "GroupBox_Content", "GroupItem_Content",
      "HeaderedContentControl_Content", "HeaderedItemsControl_Items", "HierarchicalDataTemplate_VisualTree", "Hyperlink_Inlines",
      "InkCanvas_Children", "InkPresenter_Child", "InlineUIContainer_Child", "InputScopeName_NameValue",
      "Int16AnimationUsingKeyFrames_KeyFrames", "Int32AnimationUsingKeyFrames_KeyFrames", "Int64AnimationUsingKeyFrames_KeyFrames", "Italic_Inlines",
      "ItemsControl_Items", "ItemsPanelTemplate_VisualTree", "Label_Content", "LinearGradientBrush_GradientStops",
      "List_ListItems", "ListBox_Items", "ListBoxItem_Content", "ListItem_Blocks",
      "ListView_Items", "ListViewItem_Content", "MatrixAnimationUsingKeyFrames_KeyFrames", "Menu_Items",
      "MenuBase_Items", "MenuItem_Items", "ModelVisual3D_Children", "MultiBinding_Bindings",
      "MultiDataTrigger_Setters", "MultiTrigger_Setters", "ObjectAnimationUsingKeyFrames_KeyFrames", "PageContent_Child",
      "PageFunctionBase_Content", "Panel_Children", "Paragraph_Inlines", "ParallelTimeline_Children",
      "Point3DAnimationUsingKeyFrames_KeyFrames", "PointAnimationUsingKeyFrames_KeyFrames", "PriorityBinding_Bindings", "QuaternionAnimationUsingKeyFrames_KeyFrames",
      "RadialGradientBrush_GradientStops", "RadioButton_Content", "RectAnimationUsingKeyFrames_KeyFrames", "RepeatButton_Content",
      "RichTextBox_Document", "Rotation3DAnimationUsingKeyFrames_KeyFrames", "Run_Text", "ScrollViewer_Content",
      "Section_Blocks", "Selector_Items", "SingleAnimationUsingKeyFrames_KeyFrames", "SizeAnimationUsingKeyFrames_KeyFrames",
      "Span_Inlines", "StackPanel_Children", "StatusBar_Items", "StatusBarItem_Content",
      "Storyboard_Children", "StringAnimationUsingKeyFrames_KeyFrames", "Style_Setters", "TabControl_Items",
      "TabItem_Content", "TabPanel_Children", "Table_RowGroups", "TableCell_Blocks",
      "TableRow_Cells", "TableRowGroup_Rows", "TextBlock_Inlines", "ThicknessAnimationUsingKeyFrames_KeyFrames",
      "ToggleButton_Content", "ToolBar_Items", "ToolBarOverflowPanel_Children", "ToolBarPanel_Children",
      "ToolBarTray_ToolBars", "ToolTip_Content", "TreeView_Items", "TreeViewItem_Items",
      "Trigger_Setters", "Underline_Inlines", "UniformGrid_Children", "UserControl_Content",
      "Vector3DAnimationUsingKeyFrames_KeyFrames", "VectorAnimationUsingKeyFrames_KeyFrames", "Viewbox_Child", "Viewport3DVisual_Children",
      "VirtualizingPanel_Children", "VirtualizingStackPanel_Children", "Window_Content", "WrapPanel_Children",
      "XmlDataProvider_XmlSerializer", "MaxProperty", "TextBox_IsReadOnly", "RichTextBox_IsReadOnly",
    };

    private static readonly string[] SystemResourceKeyNames = new string[]
    {
      "InternalSystemColorsStart", "ActiveBorderBrush", "ActiveCaptionBrush", "ActiveCaptionTextBrush",
      "AppWorkspaceBrush", "ControlBrush", "ControlDarkBrush", "ControlDarkDarkBrush",
      "ControlLightBrush", "ControlLightLightBrush", "ControlTextBrush", "DesktopBrush",
      "GradientActiveCaptionBrush", "GradientInactiveCaptionBrush", "GrayTextBrush", "HighlightBrush",
      "HighlightTextBrush", "HotTrackBrush", "InactiveBorderBrush", "InactiveCaptionBrush",
      "InactiveCaptionTextBrush", "InfoBrush", "InfoTextBrush", "MenuBrush",
      "MenuBarBrush", "MenuHighlightBrush", "MenuTextBrush", "ScrollBarBrush",
      "WindowBrush", "WindowFrameBrush", "WindowTextBrush", "ActiveBorderColor",
      "ActiveCaptionColor", "ActiveCaptionTextColor", "AppWorkspaceColor", "ControlColor",
      "ControlDarkColor", "ControlDarkDarkColor", "ControlLightColor", "ControlLightLightColor",
      "ControlTextColor", "DesktopColor", "GradientActiveCaptionColor", "GradientInactiveCaptionColor",
      "GrayTextColor", "HighlightColor", "HighlightTextColor", "HotTrackColor",
      "InactiveBorderColor", "InactiveCaptionColor", "InactiveCaptionTextColor", "InfoColor",
      "InfoTextColor", "MenuColor", "MenuBarColor", "MenuHighlightColor",
      "MenuTextColor", "ScrollBarColor", "WindowColor", "WindowFrameColor",
      "WindowTextColor", "InternalSystemColorsEnd", "InternalSystemFontsStart", "CaptionFontSize",
      "CaptionFontFamily", "CaptionFontStyle", "CaptionFontWeight", "CaptionFontTextDecorations",
      "SmallCaptionFontSize", "SmallCaptionFontFamily", "SmallCaptionFontStyle", "SmallCaptionFontWeight",
      "SmallCaptionFontTextDecorations", "MenuFontSize", "MenuFontFamily", "MenuFontStyle",
      "MenuFontWeight", "MenuFontTextDecorations", "StatusFontSize", "StatusFontFamily",
      "StatusFontStyle", "StatusFontWeight", "StatusFontTextDecorations", "MessageFontSize",
      "MessageFontFamily", "MessageFontStyle", "MessageFontWeight", "MessageFontTextDecorations",
      "IconFontSize", "IconFontFamily", "IconFontStyle", "IconFontWeight",
      "IconFontTextDecorations", "InternalSystemFontsEnd", "InternalSystemParametersStart", "ThinHorizontalBorderHeight",
      "ThinVerticalBorderWidth", "CursorWidth", "CursorHeight", "ThickHorizontalBorderHeight",
      "ThickVerticalBorderWidth", "FixedFrameHorizontalBorderHeight", "FixedFrameVerticalBorderWidth", "FocusHorizontalBorderHeight",
      "FocusVerticalBorderWidth", "FullPrimaryScreenWidth", "FullPrimaryScreenHeight", "HorizontalScrollBarButtonWidth",
      "HorizontalScrollBarHeight", "HorizontalScrollBarThumbWidth", "IconWidth", "IconHeight",
      "IconGridWidth", "IconGridHeight", "MaximizedPrimaryScreenWidth", "MaximizedPrimaryScreenHeight",
      "MaximumWindowTrackWidth", "MaximumWindowTrackHeight", "MenuCheckmarkWidth", "MenuCheckmarkHeight",
      "MenuButtonWidth", "MenuButtonHeight", "MinimumWindowWidth", "MinimumWindowHeight",
      "MinimizedWindowWidth", "MinimizedWindowHeight", "MinimizedGridWidth", "MinimizedGridHeight",
      "MinimumWindowTrackWidth", "MinimumWindowTrackHeight", "PrimaryScreenWidth", "PrimaryScreenHeight",
      "WindowCaptionButtonWidth", "WindowCaptionButtonHeight", "ResizeFrameHorizontalBorderHeight", "ResizeFrameVerticalBorderWidth",
      "SmallIconWidth", "SmallIconHeight", "SmallWindowCaptionButtonWidth", "SmallWindowCaptionButtonHeight",
      "VirtualScreenWidth", "VirtualScreenHeight", "VerticalScrollBarWidth", "VerticalScrollBarButtonHeight",
      "WindowCaptionHeight", "KanjiWindowHeight", "MenuBarHeight", "SmallCaptionHeight",
      "VerticalScrollBarThumbHeight", "IsImmEnabled", "IsMediaCenter", "IsMenuDropRightAligned",
      "IsMiddleEastEnabled", "IsMousePresent", "IsMouseWheelPresent", "IsPenWindows",
      "IsRemotelyControlled", "IsRemoteSession", "ShowSounds", "IsSlowMachine",
      "SwapButtons", "IsTabletPC", "VirtualScreenLeft", "VirtualScreenTop",
      "FocusBorderWidth", "FocusBorderHeight", "HighContrast", "DropShadow",
      "FlatMenu", "WorkArea", "IconHorizontalSpacing", "IconVerticalSpacing",
      "IconTitleWrap", "KeyboardCues", "KeyboardDelay", "KeyboardPreference",
      "KeyboardSpeed", "SnapToDefaultButton", "WheelScrollLines", "MouseHoverTime",
      "MouseHoverHeight", "MouseHoverWidth", "MenuDropAlignment", "MenuFade",
      "MenuShowDelay", "ComboBoxAnimation", "ClientAreaAnimation", "CursorShadow",
      "GradientCaptions", "HotTracking", "ListBoxSmoothScrolling", "MenuAnimation",
      "SelectionFade", "StylusHotTracking", "ToolTipAnimation", "ToolTipFade",
      "UIEffects", "MinimizeAnimation", "Border", "CaretWidth",
      "ForegroundFlashCount", "DragFullWindows", "BorderWidth", "ScrollWidth",
      "ScrollHeight", "CaptionWidth", "CaptionHeight", "SmallCaptionWidth",
      "MenuWidth", "MenuHeight", "ComboBoxPopupAnimation", "MenuPopupAnimation",
      "ToolTipPopupAnimation", "PowerLineStatus", "InternalSystemThemeStylesStart", "FocusVisualStyle",
      "NavigationChromeDownLevelStyle", "NavigationChromeStyle", "InternalSystemParametersEnd", "MenuItemSeparatorStyle",
      "GridViewScrollViewerStyle", "GridViewStyle", "GridViewItemContainerStyle", "StatusBarSeparatorStyle",
      "ToolBarButtonStyle", "ToolBarToggleButtonStyle", "ToolBarSeparatorStyle", "ToolBarCheckBoxStyle",
      "ToolBarRadioButtonStyle", "ToolBarComboBoxStyle", "ToolBarTextBoxStyle", "ToolBarMenuStyle",
      "InternalSystemThemeStylesEnd", "InternalSystemColorsExtendedStart", "InactiveSelectionHighlightBrush", "InactiveSelectionHighlightTextBrush",
      "InternalSystemColorsExtendedEnd",
    };
  }
}
