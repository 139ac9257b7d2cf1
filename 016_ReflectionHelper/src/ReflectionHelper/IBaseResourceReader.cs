using System.Collections;

/// <summary>
/// Common interface of the resource readers (043's BaseResourceReader): the entries a writer copies
/// when it completes a resource file (IBaseResourceWriter.CopyMissingResourceData).
/// </summary>
public interface IBaseResourceReader
{
  IDictionaryEnumerator GetResourceEnumerator();
}
