// COM declarations of the structured storage interfaces (Windows SDK, objidl.h) and of the CHM storage
// reader in itss.dll (ITStorage, class ITStorage), as the CHM decompiler calls them. Windows only.
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace HtmlHelpProject
{
	[Flags]
	public enum STGM : uint
	{
		STGM_READ = 0x00000000,
		STGM_SHARE_EXCLUSIVE = 0x00000010,
		STGM_SHARE_DENY_WRITE = 0x00000020,
	}

	public enum STGTY
	{
		STGTY_STORAGE = 1,
		STGTY_STREAM = 2,
		STGTY_LOCKBYTES = 3,
		STGTY_PROPERTY = 4,
	}

	public enum STATFLAG
	{
		STATFLAG_DEFAULT = 0,
		STATFLAG_NONAME = 1,
	}

	/// <summary>
	/// Methods in the native vtable order.
	/// </summary>
	[ComImport]
	[Guid("0000000B-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[SuppressUnmanagedCodeSecurity]
	public interface IStorage
	{
		IStream CreateStream([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, uint grfMode, int reserved1, int reserved2);
		IStream OpenStream([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, IntPtr reserved1, uint grfMode, int reserved2);
		IStorage CreateStorage([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, uint grfMode, int reserved1, int reserved2);
		IStorage OpenStorage([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, IntPtr pstgPriority, uint grfMode, IntPtr snbExclude, int reserved);
		void CopyTo(int ciidExclude, IntPtr rgiidExclude, IntPtr snbExclude, IStorage pstgDest);
		void MoveElementTo([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, IStorage pstgDest, [MarshalAs(UnmanagedType.LPWStr)] string pwcsNewName, uint grfFlags);
		void Commit(uint grfCommitFlags);
		void Revert();
		void EnumElements(int reserved1, IntPtr reserved2, int reserved3, out IEnumSTATSTG ppenum);
		void DestroyElement([MarshalAs(UnmanagedType.LPWStr)] string pwcsName);
		void RenameElement([MarshalAs(UnmanagedType.LPWStr)] string pwcsOldName, [MarshalAs(UnmanagedType.LPWStr)] string pwcsNewName);
		void SetElementTimes([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, ref System.Runtime.InteropServices.ComTypes.FILETIME pctime, ref System.Runtime.InteropServices.ComTypes.FILETIME patime, ref System.Runtime.InteropServices.ComTypes.FILETIME pmtime);
		void SetClass(ref Guid clsid);
		void SetStateBits(uint grfStateBits, uint grfMask);
		void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, uint grfStatFlag);
	}

	/// <summary>
	/// The CHM storage reader; methods in the native vtable order up to the one called.
	/// </summary>
	[ComImport]
	[Guid("88CC31DE-27AB-11D0-9DF9-00A0C922E6EC")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[SuppressUnmanagedCodeSecurity]
	public interface ITStorage
	{
		IStorage StgCreateDocfile([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, uint grfMode, int reserved);
		IStorage StgCreateDocfileOnILockBytes(IntPtr plkbyt, uint grfMode, int reserved);
		[PreserveSig]
		int StgIsStorageFile([MarshalAs(UnmanagedType.LPWStr)] string pwcsName);
		[PreserveSig]
		int StgIsStorageILockBytes(IntPtr plkbyt);
		IStorage StgOpenStorage([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, IntPtr pstgPriority, uint grfMode, IntPtr snbExclude, int reserved);
	}

	/// <summary>
	/// The itss.dll class; "new ITStorageClass()" creates it.
	/// </summary>
	[ComImport]
	[Guid("88CC31DE-27AB-11D0-9DF9-00A0C922E6EC")]
	[CoClass(typeof(ITStorageCoClass))]
	public interface ITStorageClass : ITStorage
	{
	}

	[ComImport]
	[Guid("5D02926A-212E-11D0-9DF9-00A0C922E6EC")]
	public class ITStorageCoClass
	{
	}
}
