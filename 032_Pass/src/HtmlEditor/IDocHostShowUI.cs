/*
 * Declares COM interop contracts for hosting the MSHTML browser control: the host UI info
 * structure, the interface through which a host can replace message boxes and help, the document's
 * SetUIHandler entry point, and the OLE advise sink for data and view change notifications.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Pass.HtmlEditor
{
	/// <summary>
	/// Field order and types must match the native structure; cbSize holds the structure size.
	/// </summary>
	public struct DOCHOSTUIINFO
	{
		public uint cbSize;
		public uint dwFlags;
		public uint dwDoubleClick;
		[MarshalAs(UnmanagedType.BStr)]
		public string pchHostCss;
		[MarshalAs(UnmanagedType.BStr)]
		public string pchHostNS;
	}

	[ComImport, 
	Guid("c4d244b0-d43e-11cf-893b-00aa00bdce1a"), 
	InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IDocHostShowUI
	{
		/// <summary>
		/// PreserveSig returns the HRESULT as a uint instead of turning failures into exceptions,
		/// so the host reports whether it handled the call.
		/// </summary>
		[PreserveSig]
		uint ShowMessage(System.IntPtr hwnd, 
			[MarshalAs(UnmanagedType.BStr)] string lpstrText,
			[MarshalAs(UnmanagedType.BStr)] string lpstrCaption, 
			uint dwType, 
			[MarshalAs(UnmanagedType.BStr)] string lpstrHelpFile, 
			uint dwHelpContext, 
			out int lpResult);

		[PreserveSig]
		uint ShowHelp(System.IntPtr hwnd, 
			[MarshalAs(UnmanagedType.BStr)] string pszHelpFile, 
			uint uCommand, 
			uint dwData, 
			tagPOINT ptMouse, 
			[MarshalAs(UnmanagedType.IDispatch)] 
			object pDispatchObjectHit);
	}
	[ComImport, Guid("3050f3f0-98b5-11cf-bb82-00aa00bdce0b"),
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	interface ICustomDoc
	{
		[PreserveSig]
		void SetUIHandler(IDocHostUIHandler pUIHandler);
	}

	[ComVisible(true),
	Guid("0000010f-0000-0000-C000-000000000046"),
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		interface IAdviseSink
	{
		void OnDataChange([In]
						  object pFormatetc,
						  [In]
						  object pStgmed);
		void OnViewChange([In, MarshalAs(UnmanagedType.U4)]
						  int dwAspect,
						  [In, MarshalAs(UnmanagedType.I4)]
						  int lindex);
		void OnRename([In, MarshalAs(UnmanagedType.Interface)]
					  UCOMIMoniker pmk);
		void OnSave();
		void OnClose();
	};
}
