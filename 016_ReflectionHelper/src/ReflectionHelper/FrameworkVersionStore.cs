using System.Reflection;
using System.Resources;
using Pass.AddIn.Core;
using Mono.Cecil;
using DotNetCoreSupport.Common;

namespace ReflectionHelper
{
  public class FrameworkVersionStore
  {
    /// <summary>
    /// This key names the custom property on the source file where the detected framework version
    /// is saved between sessions.
    /// </summary>
    private const string SourcePropertyName = "QUAROVIODotNetFrameworkVersion";

    /// <summary>
    /// Assembly diagnozed for framework dependency. If set, other fields are ignored.
    /// If not set, other fields are initialized from the source file's custom properties.
    /// </summary>
    public AssemblyDefinition AssemblyDefinition;

    /// <summary>
    /// Diagnozed or loaded from custom properties framework version.
    /// </summary>
    public FrameworkVersion Framework;

    /// <summary>
    /// Creates a new instance.
    /// If assemblyDefinition is not set, Framework is loaded from source file's custom properties.
    /// </summary>
    /// <param name="assemblyDefinition">AssemblyDefinition put into struct.</param>
    /// <param name="resource">Source file containing saved datat.</param>
    public FrameworkVersionStore(AssemblyDefinition assemblyDefinition, CPAIResource resource = null)
    {
      AssemblyDefinition = assemblyDefinition;
      if (assemblyDefinition == null && resource != null)
      {
        LoadFromSourceProperties(resource);
        // A version read back from the properties has no assembly behind it, so the runtime DLLs
        // are marked as unavailable.
        Framework.DllsAvailable = false;
      }
    }

    /// <summary>
    /// Saves the framework version as a file custom property.
    /// </summary>
    /// <param name="customFile">Source file containing saved datat.</param>
    /// <param name="framework">Framework version to be saved.</param>
    public static void SaveToSourceProperties(CPAICustomFile customFile, FrameworkVersion framework)
    {
      string value = framework.ToString();
      customFile.GetCustomProperties(PropSelectionType.CustomFile).SetProperty(SourcePropertyName, value);
    }

    /// <summary>
    /// Loads the framework version saved in the file custom properties.
    /// </summary>
    /// <param name="resource">Source file containing saved data.</param>
    public void LoadFromSourceProperties(CPAIResource resource)
    {
      object val = resource.GetStringList().GetFileOptions().GetSourceFileOptions().GetProperty(SourcePropertyName);
      string value = val?.ToString();
      // Framework always gets a fresh default instance, even when nothing was saved.
      Framework = new FrameworkVersion();
      if (value != null)
      {
        Framework.FromString(value);
      }
    }
  }
}
