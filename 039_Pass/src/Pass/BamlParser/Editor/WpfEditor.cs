/*
 * Hosts a BAML design surface inside a scroll viewer. LoadData builds an inner and an outer grid,
 * lets Loader create the designer surface from the stream, and maps each created instance back to
 * its uid. A click on the surface hit-tests for a loader-created visual, raises
 * BeforeElementSelect with its uid and adorns it; SelectElement does the same starting from a uid.
 * Edits follow the order BeginUpdateUid, one or more SetPropertyData calls, then EndUpdate: text
 * is applied through type converters and the adorners are refreshed. Adorner changes flow back to
 * the data provider as invariant strings.
 */
using DotNetCoreSupport.Common;
using Pass.BamlParser;
using Pass.BamlParser.Editor;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Permissions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Pass.BamlParser.Editor
{
    [UIPermission(SecurityAction.Assert, Unrestricted = true)]
    public class WpfEditor : DotNetCoreSupport.Common.IWpfEditor
    {
        /// <summary>
        /// The outer grid holds the inner grid and, on top of it, the designer surface; the inner
        /// grid holds the designer root.
        /// </summary>
        private Grid _designerOuterGrid;
        private Grid _designerInnerGrid;
        private Loader _loader;
        private bool _isTargetDisplay = false;
        private DesignerHost _designerHost = null;
        private Dictionary<Visual, ResizeAdorner> _adornerMap = new Dictionary<Visual, ResizeAdorner>();
        /// <summary>
        /// The target of the current update; while it is null, SetPropertyData returns false.
        /// </summary>
        private object _updateInstance;
        /// <summary>
        /// The reverse of the loader's InstanceMap (instance to uid), filled by MapVisualsToUid.
        /// </summary>
        private Dictionary<object,string> _uidMap = new Dictionary<object, string>();
        private HitTestManager _hitTestManager;
        private DotNetCoreSupport.Common.IWpfDataExchange _dataProvider;
        private ScrollViewer _viewer;
        /// <summary>
        /// Access to underlying Visual.
        /// </summary>
        public FrameworkElement DesignerVisual
        {
            get
            {
                return _viewer;
            }
        }
        /// <summary>
        /// Before select Uid
        /// </summary>
        public event EventHandler<BeforeElementSelectArgs> BeforeElementSelect;

        /// <summary>
        /// For testing.
        /// </summary>
        public bool IsEmptyEditor
        {
            get
            {
                // Needs LoadData to have created the loader; before that, _loader is null.
                return this._loader.InstanceMap.Count == 0 && this._loader.CreatedVisuals.Count == 1;
            }
        }

        /// <summary>
        /// For testing.
        /// </summary>
        public Dictionary<object, string> Visuals
        {
            get
            {
                return this._uidMap;
            }
        }

        public WpfEditor(DotNetCoreSupport.Common.IWpfDataExchange dataProvider,CultureInfo targetLanguage)
        {
            // The data provider is kept only in target-display mode, so in source mode
            // _dataProvider stays null.
            this._isTargetDisplay = (targetLanguage != null);
            this._designerOuterGrid = new Grid();
            _viewer = new InternalScrollViwer();
            _viewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            _viewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            _viewer.Content = this._designerOuterGrid;
            
            if (this._isTargetDisplay)
            {
                this._dataProvider = dataProvider;
                // This changes the UI culture of the whole calling thread, not just this editor,
                // and Close does not restore it.
                Thread.CurrentThread.CurrentUICulture = targetLanguage;
            }          
        }

        /// <summary>
        /// Constructing an Application sets Application.Current, which InternalScrollViwer and
        /// BamlHelper.CleanUp use. WPF allows only one Application per AppDomain, so a second
        /// construction throws InvalidOperationException.
        /// </summary>
        static WpfEditor() //this is to provide the default Application.Current
        {
            var app = new System.Windows.Application();
        }

        /// <summary>
        /// Loads the datas.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="resourceName">Name of the resource.</param>
        /// <param name="rootType">Type of the root.</param>
        public void LoadData(IDotNetStream data, string resourceName, ElementRootType rootType)
        {
            try
            {
                this._designerInnerGrid = new Grid();
                this._designerInnerGrid.Margin = new Thickness(10);
                // Left and Top alignment keep the grid at its content's size instead of stretching
                // it to the viewer.
                this._designerInnerGrid.HorizontalAlignment = HorizontalAlignment.Left;
                this._designerInnerGrid.VerticalAlignment = VerticalAlignment.Top;
                this._designerOuterGrid.Background = Brushes.White;
                this._designerOuterGrid.Children.Add(this._designerInnerGrid);

                // ResourceLocation comes from BamlHelper.SetMainFile and is null if that has not
                // succeeded.
                this._loader = new Loader(data, Pass.BamlParser.App.BamlHelper.ResourceLocation, resourceName, SupportedFormats.Baml,rootType);

                // BeginInit and EndInit bracket the whole build, so the viewer finishes
                // initializing only once the tree is complete.
                _viewer.BeginInit();
                this._loader.CreateDesignerSurface();

                this._designerHost =  this._loader.Host;
                this._designerInnerGrid.Children.Add(_designerHost.DesignerRoot);
                this._designerHost.Surface.MouseDown += new MouseButtonEventHandler(Surface_MouseDown);
                this._designerHost.InnerFrame = this._designerInnerGrid;
                this._designerHost.OuterFrame = this._designerOuterGrid;

                // Needs the loader's InstanceMap, so it runs after the surface has been created.
                // An instance that is registered under two uids makes Add throw, which aborts
                // LoadData.
                MapVisualsToUid();

                // Content is measured and arranged before the surface is added. Being the later
                // child of the outer grid, the surface renders above the content.
                this._designerHost.OuterFrame.UpdateLayout();

                //obeserve order
                _designerOuterGrid.Children.Add(this._designerHost.Surface);

                // The surface gets the inner grid's 10-unit margin, so it knows the offset of the
                // designed content.
                this._designerHost.Surface.DesignerMargin = this._designerInnerGrid.Margin;

                _viewer.EndInit();
            }
            catch
            {
                // Partial content is cleared and the original exception is rethrown to the caller.
                if (this._designerInnerGrid != null)
                {
                    _designerInnerGrid.Children.Clear();
                }

                throw;
            }
        }

        void InitObjectBrowser()
        {
            
            System.Windows.Window bwin = new Window();
           
            ObjectBrowser view = new ObjectBrowser();
            view.LoadFromVisualTree(_designerHost.HierarchyTree);
            bwin.Content = view;
            bwin.Title = "Object Browser";
            bwin.Width = 200;
            
            bwin.Show();
        }

        private void Surface_MouseDown(object sender, MouseButtonEventArgs mbe)
        {
            // A fresh manager per click keeps a previous hit from being reported again.
            _hitTestManager = new HitTestManager(this._designerInnerGrid);
            Point p = mbe.GetPosition(this._designerInnerGrid);
            // HitTestFilter records loader-created visuals as the tree under the point is walked,
            // and TestResult keeps the walk going.
            VisualTreeHelper.HitTest(this._designerInnerGrid, new HitTestFilterCallback(HitTestFilter), 
                new HitTestResultCallback(TestResult), new PointHitTestParameters(p));

            if (_hitTestManager.VisualHit != null)
            {
                // A visual without a uid is still selected, but with a null uid and hasUid false.
                bool hasUid = _uidMap.ContainsKey(_hitTestManager.VisualHit);
                string uid = null;
                if (hasUid) uid = _uidMap[_hitTestManager.VisualHit];
                OnBeforeElementSelect(new BeforeElementSelectArgs(uid));
                SelectVisual(_hitTestManager.VisualHit, VisualSelectedType.Surface, hasUid);
            }
        }

        /// <summary>
        /// Selects the element.
        /// </summary>
        /// <param name="uid">The unique translate identifier.</param>
        public void SelectElement(string uid)
        {
            // Does nothing before LoadData or after Close.
            if (this._loader == null) return;

            if (this._loader.InstanceMap.ContainsKey(uid))
            {
                Visual createdElement = this._loader.InstanceMap[uid] as Visual;
                if (createdElement != null)
                {
                    // If the element is already adorned, the adorner is not rebuilt. Selection
                    // from the string list never scrolls the element into view.
                    Visual adornerHolder = _adorned;
                    if ((adornerHolder != null) && (adornerHolder.Equals(createdElement)))
                        return;

                    SelectVisual(createdElement, VisualSelectedType.StringList, true);
                }
            }
            else
            {
                // An unknown uid clears the current selection.
                _loader.Host.Surface.ClearAdorners();
                _adorned = null;
            }
        }
        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Close()
        {
            try
            {
                // Only references are dropped; the visuals stay in whatever tree still holds the
                // viewer.
                this._uidMap.Clear();
                this._adornerMap.Clear();
                this._dataProvider = null;
                this._designerHost = null;
                this._designerInnerGrid = null;
                this._designerOuterGrid = null;
                this._loader = null;
            }
            catch (Exception)
            {
            }
        }

        protected virtual void OnBeforeElementSelect(BeforeElementSelectArgs e)
        {
            var handler = this.BeforeElementSelect;
            if (handler != null) handler(this, e);
        }

        private UIElement _adorned = null;

        private void Adorn(UIElement element,bool hasUid)
        {
            // Reselecting the same element keeps the existing adorner and its handlers.
            if(element.Equals(_adorned)) return;
            _designerHost.Surface.ClearAdorners();
          
            ResizeAdorner creatorAdorner = null;
            // hasUid is true only for an element found in _uidMap or taken non-null from
            // InstanceMap, which MapVisualsToUid copied, so this lookup finds it.
            string creatorUid = (hasUid) ? _uidMap[element] : null;
            // The root container's outer element gets a RootAdorner; note that its argument order
            // differs from ResizeAdorner's. The third argument is true when the element has no uid
            // or the editor is not in target display.
            if (element.Equals(this._designerHost.RootContainer.OuterContainerElement))
            {
                creatorAdorner = new RootAdorner(element,creatorUid,hasUid != true || this._isTargetDisplay != true, this._dataProvider, this._designerHost);
            }
            else
            {
                creatorAdorner = new ResizeAdorner(element, creatorUid,hasUid != true || this._isTargetDisplay != true, this._designerHost, this._dataProvider);
            }
           

            creatorAdorner.ChangeProperty += new EventHandler<ChangePropertyEventArgs>(adorner_ChangeProperty);
            _designerHost.Surface.AddAdorner(creatorAdorner);
            _adorned = element;
        }

        private void adorner_ChangeProperty(object sender, ChangePropertyEventArgs e)
        {
            // Changes to elements without a uid are dropped. A value is written only when the data
            // provider already holds a value for that property, converted to an invariant string
            // first.
            if (_uidMap.ContainsKey(e.Element))
            {
                string uid = _uidMap[e.Element];

                var tc = e.Property.TypeConverter as BamlTypeConverter;
                if (_dataProvider.HasPropertyValue(uid, e.Property.Name))
                {
                    var value = tc.Tc.ConvertToInvariantString(e.Value);
                    _dataProvider.SetLayoutProperty(uid,e.Property, value);
                }
            }
        }

        private void MapVisualsToUid()
        {
            #region Map Uid to Framework Element
            Dictionary<string, object>.Enumerator elementEnumerator = this._loader.InstanceMap.GetEnumerator();
            while (elementEnumerator.MoveNext())
            {
                if(elementEnumerator.Current.Value != null)
                    _uidMap.Add(elementEnumerator.Current.Value, elementEnumerator.Current.Key);
            }
            #endregion
        }

        #region hittest handling
        private HitTestFilterBehavior HitTestFilter(DependencyObject dpO)
        {
            // Anything that is not a Visual has its subtree skipped.
            if (!(dpO is Visual))
                return HitTestFilterBehavior.ContinueSkipChildren;
            Visual temp = dpO as Visual;
            // Only visuals the loader created are recorded, but the walk continues through other
            // visuals so that created ones inside them can still be found.
            if (this._loader.CreatedVisuals.Contains(temp))
            {
                this._hitTestManager.FoundVisual(temp);
            }
            return HitTestFilterBehavior.Continue;
        }

        private HitTestResultBehavior TestResult(HitTestResult result)
        {
            return HitTestResultBehavior.Continue;
        }
        #endregion


        private void SelectVisual(Visual visual, VisualSelectedType selectedFrom, bool hasUid)
        {
            UIElement element = visual as UIElement;
            if (element == null) return;
            Adorn(element, hasUid);
            // Only selection from a surface click scrolls the element into view.
            if (selectedFrom == VisualSelectedType.Surface)
                EnsureVisible(element);
        }

        //Scroll To
        private void EnsureVisible(Visual visual)
        {
            FrameworkElement element = visual  as FrameworkElement;
            if (element == null) return;
            element.BringIntoView();
        }

        public void BeginUpdateUid(string uid)
        {
            if (this._loader == null) return;
            if (this._loader.InstanceMap.ContainsKey(uid))
            {
                _updateInstance = this._loader.InstanceMap[uid];
            }
            else
            {
                _updateInstance = null;
            }
        }

        public void SetPropertyData(byte[] raw,string text,int listIndex)
        {
            // A null raw value passes a null property on.
            BamlProperty prop = (raw != null) ? BamlProperty.FromBinary(raw) : null;
            SetPropertyData(prop, text, listIndex);
        }

        public bool SetValidatedPropertyData(byte[] raw, string valueStr)
        {
            BamlProperty property = BamlProperty.FromBinary(raw);

            bool success = PropertyValidator.IsPropertyTranslationValid(property, valueStr);

            // A property named "Value" is accepted even when validation fails.
            if (!success && property.PropertyDeclaration.Name.ToString() == "Value") success = true;
            if(success == true)
            {
                SetPropertyData(property, valueStr,-1);
            }
            return success;
        }

        public bool SetPropertyData(BamlProperty property, string data,int listIndex = -1)
        {
            if (_updateInstance == null)
                return false;

            try
            {
                RuntimeProperty r_property = new RuntimeProperty(property, this._updateInstance);
                System.ComponentModel.TypeConverter converter = r_property.TypeConverter;

                // Without a converter for the property, StringConverter is used, which passes the
                // text through as a string.
                if (converter == null)
                    converter = new System.ComponentModel.StringConverter();

                // The root's outer container is set through RootContainer.SetProperty with the
                // converted value. Other instances get the raw text and the list index (-1 by
                // default) through RuntimeProperty.SetValue.
                if (_updateInstance.Equals(_designerHost.RootContainer.OuterContainerElement))
                {
                    this._loader.RootContainer.SetProperty(r_property.Dp, converter.ConvertFromInvariantString(data));
                }
                else
                {
                    if (!r_property.SetValue(data,listIndex))
                        return false;
                }
                //trigger visual changes
                if (_updateInstance is UIElement)
                {
                    (_updateInstance as UIElement).UpdateLayout();
                  
                }

                // Adorners are refreshed after layout so they follow the element's new size and
                // position.
                UpdateAdorners();

                return true;
            }
            catch
            {
            }
           
            // Any exception while applying the value ends up here as false.
            return false;
        }

        public void EndUpdate()
        {
            // Later SetPropertyData calls return false until the next BeginUpdateUid.
            this._updateInstance = null;
        }

        private void UnselectAll()
        {
            this._designerHost.Surface.Children.Clear();
        }

        private void UpdateAdorners()
        {
            // RootAdorner is stored in a ResizeAdorner variable in Adorn, so root adorners are
            // refreshed here as well.
            foreach (FrameworkElement c in this._designerHost.Surface.Children)
            {
                if (c is ResizeAdorner)
                    (c as ResizeAdorner).Update();
            }
        }

        public void SetSize(int width, int height)
        {
            this.DesignerVisual.Width = width;
            this.DesignerVisual.Height = height;
        }


        /// <summary>
        /// Sets validated targetdata
        /// </summary>
        /// <returns>True = value was valid</returns>
        public bool SetPropertyDataIfTranslationValid(byte[] raw,string valueStr)
        {
            BamlProperty property = BamlProperty.FromBinary(raw);

            bool success = PropertyValidator.IsPropertyTranslationValid(property, valueStr);

            // Unlike SetValidatedPropertyData, there is no exception for "Value". The method
            // returns the validation result, not the result of SetPropertyData.
            if (success == false) return success;

            SetPropertyData(property, valueStr,-1);

            return success;
        }

       

        private class InternalScrollViwer : ScrollViewer
        {
            public InternalScrollViwer()
            {
                // If an implicit ScrollBar resource is found, it is removed from the application's
                // resources, for the whole application, before the template is applied. The
                // viewer's scroll bars then don't pick up that style.
                if (Application.Current != null)
                {
                    if (Application.Current.TryFindResource(typeof(ScrollBar)) != null)
                        Application.Current.Resources.Remove(typeof(ScrollBar));
                    
                    this.ApplyTemplate();
                }
            }
        }
    }
}
