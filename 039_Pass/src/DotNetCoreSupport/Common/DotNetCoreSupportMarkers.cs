using System.Runtime.InteropServices;

namespace DotNetCoreSupport.Common
{
    /// <summary>
    /// Common base of every object the server hands to the native host; DotNetType.GetObject
    /// unwraps it again.
    /// </summary>
    [ComVisible(true)]
    public interface IDotNetBase
    {
    }

    /// <summary>
    /// The resource manager a component resource manager container gives back.
    /// </summary>
    [ComVisible(true)]
    public interface IDotNetComponentResourceManager
    {
    }

    [ComVisible(true)]
    public interface IDotNetDesignerSerializationManager
    {
    }

    /// <summary>
    /// Keeps the objects already visited while complex properties are expanded.
    /// </summary>
    [ComVisible(true)]
    public interface IDotNetRecursionTracer
    {
    }

    /// <summary>
    /// A WPF dependency property handed through ILayoutProperty.
    /// </summary>
    public interface IBamlDependencyProperty
    {
    }

    /// <summary>
    /// A type converter handed through ILayoutProperty.
    /// </summary>
    public interface IBamlTypeConverter
    {
    }
}
