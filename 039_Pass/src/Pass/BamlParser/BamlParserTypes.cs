using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
    /// <summary>
    /// Source formats a WPF resource can be parsed from. The value is stored as one byte in the
    /// parser cache.
    /// </summary>
    public enum SupportedFormats : byte
    {
        Baml,
        Xaml,
        BAML = Baml
    }

    /// <summary>
    /// A parser of one WPF resource; the tree is built when the parser is created.
    /// </summary>
    public interface IWpfParser
    {
        BamlElement RootElement { get; }

        List<string> ReferencedAssemblies { get; }
    }

    /// <summary>
    /// One .baml entry of an assembly's resources.
    /// </summary>
    public class BamlStream
    {
        public BamlStream(IDotNetStream stream, string name)
        {
            Stream = stream;
            Name = name;
        }

        public IDotNetStream Stream { get; set; }

        public string Name { get; private set; }

        public Uri ResourceLocation { get; set; }

        public bool IsExcludedFromTarget { get; set; }
    }

    /// <summary>
    /// A list that raises ItemAdded for each added item while observation is enabled.
    /// </summary>
    public class ObservableList<T> : Collection<T>
    {
        public event EventHandler<ItemAddedArgs<T>> ItemAdded;

        public bool IsObservationEnabled { get; set; } = true;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            if (IsObservationEnabled && ItemAdded != null)
            {
                ItemAdded(this, new ItemAddedArgs<T>(item));
            }
        }
    }

    /// <summary>
    /// Receives the objects an object builder creates.
    /// </summary>
    internal interface IBuilderEndPoint
    {
        void ObjectWithUidCreated(string uid, object instance);

        void DependencyObjectCreated(string uid, DependencyObject dpo);

        void OpenVisualScope(string text, Visual visual);

        void CloseVisualScope();
    }

    /// <summary>
    /// The outer element that hosts a built root (window, page, user control, panel).
    /// </summary>
    public interface IRootContainer
    {
        UIElement OuterContainerElement { get; }

        bool SetProperty(DependencyProperty dp, object value);
    }

    internal interface IDynamicPropertyAccessor
    {
        object Get(object target);

        void Set(object target, object value);
    }

    /// <summary>
    /// What the BAML parser is filling while it reads records.
    /// </summary>
    internal enum ContextType
    {
        Element,
        ComplexProperty,
        ListProperty,
        DictionaryProperty,
        ArrayProperty,
        ConstructorParameters,
        KeyElement,
        StaticResource
    }

    public enum PropertyEditType
    {
        String,
        Integer,
        Boolean,
        Enum
    }

    internal enum VisualSelectedType
    {
        Surface,
        StringList
    }
}

namespace Pass.BamlParser.Editor
{
    public delegate void ResizeLineDragDeltaHandler(object sender, ResizeLineDragArgs e);

    public delegate void ResizeLineDragFinishedHandler(object sender, ResizeLineDragFinishedArgs e);

    public delegate void AdornerClickedHandler(object sender, AdornerClickedEventArgs e);
}
