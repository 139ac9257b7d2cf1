/*
 * Shows a Window-typed tree as a designer frame instead of a real window: an outer Border holds a
 * title row and an inner framed Grid, and the window's content is built into that inner Grid.
 * Height, Width and Title set on the window are applied to the frame through SetProperty, and
 * other values are dropped. At the end of the build, any background that landed on the outer
 * Border moves to the inner Grid. The outer Border is the builder's instance, its outer element
 * and the object reported for the window's Uid.
 */
using System.Windows;
using System.Windows.Media;
using System.Collections;
using System.Windows.Controls;
using DotNetCoreSupport;
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
    internal class WindowContainer : ClrObjectBuilder, IRootContainer
    {
        Grid _instanceGrid;
        UIElement _designer;
        TextBlock _titleBlock;

        public WindowContainer(BamlElement element)
            :base(element)
        {
            _designer = new Grid();
            CreateDesigner();
        }

        /// <summary>
        /// Layout from outside in: a Border (margin 1, gray edge), then a white Grid named
        /// InnerGrid with a 15-pixel title row and a star row. The title TextBlock sits in row 0
        /// and a Grid in row 1; that Grid holds a blue-edged Border with margin 8, which wraps the
        /// instance Grid that receives the content.
        /// </summary>
        private void CreateDesigner()
        {
            Border border = new Border();
            Grid designer = new Grid();
            TextBlock titleBlock = new TextBlock();
            Grid nameGrid = new Grid();
            Border nameBorder = new Border();
            Grid instanceGrid = new Grid();

            SolidColorBrush gray = new SolidColorBrush(Colors.Gray);
            SolidColorBrush white = new SolidColorBrush(Colors.White);

            border.Margin = new Thickness(1);
            border.BorderThickness = new Thickness(1);
            border.BorderBrush = gray;

            designer.Background = white;
            designer.Name = "InnerGrid";
            RowDefinition row1 = new RowDefinition();
            RowDefinition row2 = new RowDefinition();
            row1.Height = new GridLength(15);
            row2.Height = new GridLength(0.893238434163702, GridUnitType.Star);

            designer.RowDefinitions.Add(row1);
            designer.RowDefinitions.Add(row2);

            titleBlock.Foreground = gray;
            titleBlock.FontSize = 12;
            titleBlock.Margin = new Thickness(10, 0, 0, 0);

            titleBlock.SetValue(Grid.RowProperty, 0);
            nameGrid.SetValue(Grid.RowProperty, 1);

            nameBorder.Margin = new Thickness(8);
            nameBorder.BorderThickness = new Thickness(1);
            nameBorder.BorderBrush = new SolidColorBrush(Color.FromRgb(0, 84, 227));


            border.Child = designer;
            designer.Children.Add(titleBlock);
            designer.Children.Add(nameGrid);
            nameGrid.Children.Add(nameBorder);
            nameBorder.Child = instanceGrid;

            // These fields replace the Grid assigned in the constructor, so _designer is a Border
            // from here on, which SetProperty and BuildFinished rely on when they cast it.
            _designer = border;
            _instanceGrid = instanceGrid;
            _titleBlock = titleBlock;
        }

		protected override void SetListProperty(BamlProperty property)
		{
		}

		protected override void SetDictionaryProperty(BamlProperty property)
		{
			if (property.PropertyDeclaration != null && property.PropertyDeclaration.Name == "Resources")
				base.SetDictionaryProperty(property);
		}

        protected override bool CreateInstance()
        {
            Instance = _designer;
            return true;
        }

        protected override void SetValueProperty(BamlProperty property)
        {
            // Only dependency properties are forwarded; a value that is not one, or a dependency
            // property that SetProperty does not handle, is ignored.
            RuntimeProperty rp = new RuntimeProperty(property, Instance);
            if (rp.IsDependencyProperty)
            {
                object val = rp.ConvertFromString(property.Value.ToString());
                SetProperty(rp.Dp, val);
            }
        }

        protected override void BuildFinished(BuildingContext context)
        {
            // The background is cloned onto the instance Grid and the outer Border is made
            // transparent, so the window's background fills only the framed content area.
            Border border = _designer as Border;
            Brush bkgd = border.Background;
            if (bkgd != null)
            {
                _instanceGrid.Background = bkgd.Clone();
                border.Background = new SolidColorBrush(Colors.Transparent);
            }
            base.BuildFinished(context);
        }

        protected override void SetComplexProperty(BamlProperty property)
        {
            try
            {
                // Exceptions from the base builder are swallowed, so a complex property that fails
                // to apply does not stop the build.
                base.SetComplexProperty(property);
            }
            catch
            {
            }
        }

        protected override void SetContentProperty(BamlProperty property)
        {
            // Only a list content value is handled. BamlElements are built into the instance Grid
            // and ready UIElements are added as children; the first item that is neither ends the
            // loop, and the remaining items are skipped.
            if (property.Value is IList)
            {
                IList list = property.Value as IList;
                foreach (object o in list)
                {
                    BamlElement el = o as BamlElement;
                    
                    if (el != null)
                        RequestObjectBuilder(el, _instanceGrid, true).BuildObject();
                    else
                    {
                        UIElement ui = o as UIElement;
                        if (ui == null)
                            return;

                        _instanceGrid.Children.Add(ui);
                    }
                }
            }
        }

        protected override void SetUidMapping(BamlProperty property)
        {
            // Without an Endpoint, the Uid is not reported.
            if (Endpoint == null)
                return;

            string uid = property.Value.ToString();
            Endpoint.ObjectWithUidCreated(uid, _designer);
        }

        public UIElement OuterContainerElement
        {
            get { return _designer; }
        }

        public bool SetProperty(DependencyProperty dp, object value)
        {
            if (dp == null)
                return false;

            Border border = _designer as Border;
            switch (dp.Name)
            {
                case "Height":
                    // The value must be a boxed double; the frame adds 38, so a Height of 300
                    // gives a Border 338 high.
                    border.Height = (double)value + 38;
                    break;
                case "Width":
                    border.Width = (double)value + 38;
                    break;
                case "Title":
                    _titleBlock.Text = value.ToString();
                    break;

                default:
                    // Unhandled properties return false, which SetValueProperty ignores.
                    return false;
            }
            return true;
        }

    }
}
