using System;
using System.Runtime.InteropServices;

namespace Pass.BamlParser.GACManagedAccess
{
	/// <summary>
	/// Summary description for AssemblyCacheInstallReferenceEnum.
	/// </summary>
	public class AssemblyCacheInstallReferenceEnum
	{
		// declarations
		IInstallReferenceEnum refEnum;

		public AssemblyCacheInstallReferenceEnum( string assemblyName )
		{
			IAssemblyName name = null;
			// The display name is parsed into an assembly-name object first; the reference
			// enumerator is only created if parsing succeeded, so one negative HRESULT from either
			// step ends here.
			int hr = Utils.CreateAssemblyNameObject( out name, assemblyName, CreateAssemblyNameObjectFlags.CANOF_PARSE_DISPLAY_NAME, IntPtr.Zero );
			if ( hr >= 0 )
			{
				hr = Utils.CreateInstallReferenceEnum( out refEnum, name, 0, IntPtr.Zero );
			}

			// if anything went wrong, throw
			if ( hr < 0 )
			{
				// Any negative HRESULT from either call becomes a managed exception, so a
				// constructed instance always holds an enumerator.
				Marshal.ThrowExceptionForHR( hr );
			}
		}

		/// <summary>
		/// Returns the next install reference, or null when there are no more.
		/// </summary>
		/// <returns>The next install reference, or null</returns>
		public InstallReference GetNextReference()
		{
			IInstallReferenceItem installItem = null;
			int hr = refEnum.GetNextInstallReferenceItem( out installItem, 0, IntPtr.Zero );

			// if we didn't get an install reference, signal it by returning a null
			if ( hr == AssemblyCacheError.HRESULT_FROM_WIN32_ERROR_NO_MORE_ITEMS )
			{
				return null;
			}
			else if ( hr < 0 )
			{
				Marshal.ThrowExceptionForHR( hr );
			}

			IntPtr pRef = IntPtr.Zero; 
			// Placeholder values; PtrToStructure overwrites this instance in place with the
			// unmanaged data.
			InstallReference reference = new InstallReference( Guid.Empty, String.Empty, String.Empty );
			hr = installItem.GetReference( out pRef, 0, IntPtr.Zero );
			if ( hr < 0 )
			{
				Marshal.ThrowExceptionForHR( hr );
			}
			Marshal.PtrToStructure( pRef, reference );
			return reference;
		}
	}
}
