using DotNetCoreSupport.Common;

namespace DnDotNet.ReflectionHelper
{
	/// <summary>The 016 DotNetHelper object bridge in the call form 017 uses (value.GetObjectToString() ...).</summary>
	internal static class DotNetObjectExtensions
	{
		internal static IDotNetStream GetDotNetStream(this object obj) => global::ReflectionHelper.DotNetHelper.GetDotNetStream(obj);
		internal static bool ObjectTypeIs(this object obj, string typeName) => global::ReflectionHelper.DotNetHelper.ObjectTypeIs(obj, typeName);
		internal static string GetObjectToString(this object obj) => global::ReflectionHelper.DotNetHelper.GetObjectToString(obj);
		internal static int GetObjectToInt(this object obj) => global::ReflectionHelper.DotNetHelper.GetObjectToInt(obj);
		internal static LOGFONT GetObjectValueFont(this object obj) => global::ReflectionHelper.DotNetHelper.GetObjectValueFont(obj);
		internal static DotNetObjectValue GetObjectValue(this object obj, string id, bool localizable) => global::ReflectionHelper.DotNetHelper.GetObjectValue(obj, id, localizable);
		internal static IDotNetType GetDotNetTypeFullyQualified(this string name) => global::ReflectionHelper.DotNetHelper.GetDotNetTypeFullyQualified(name);
	}
}
