/*
 * Writes resources under keys as strings, bytes, objects, or pre-serialized data with a type
 * string, ending with Close.
 */
using DotNetCoreSupport.Common;

/// <summary>
/// Resgen
/// </summary>
public interface IDotNetCoreResourceWriter
{
    void AddResource(string key, string data);

    void AddResource(string key, byte[] data);

    void AddResource(string key, IDotNetObject obj);

    void AddResourceData(string key, string typeString, byte[] serializedData);

    void Close();
}
