/*
 * Collects resources under string keys as text, bytes, objects or pre-serialized typed data, then
 * Close.
 */
using DotNetCoreSupport.Common;

public interface IDotNetCoreResourceWriter
{
	void AddResource(string key, string data);

	void AddResource(string key, byte[] data);

	void AddResource(string key, IDotNetObject obj);

	void AddResourceData(string key, string typeString, byte[] serializedData);

	void Close();
}
