// Local declarations of the MSHTML types that the preview's unused COM declarations name (IDocHostShowUI.cs).
using System.Runtime.InteropServices;

namespace Pass.HtmlEditor
{
	public struct tagPOINT
	{
		public int x;
		public int y;
	}

	[ComImport, Guid("bd3f23c0-d43e-11cf-893b-00aa00bdce1a"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IDocHostUIHandler
	{
	}
}
