/*
 * Writes diagnostic sections into a problem report: one lists installed software found under the
 * machine-wide uninstall registry key, and one describes the running operating system. The OS
 * section joins three private helpers. Each helper calls GetVersionEx with its own OSVERSIONINFOEX
 * and reads major, minor and platform from Environment.OSVersion. Both public methods wrap their
 * output in WriteCollapsableSectionStart and WriteCollapsableSectionEnd, so every start they write
 * is matched by an end.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using DnDotNet.ProblemReport;

namespace DnDotNet.Parser
{
	public class Diagnostics
	{
		#region Native API Declarations

		// http://msdn.microsoft.com/library/en-us/sysinfo/base/osversioninfoex_str.asp
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		private struct OSVERSIONINFOEX
		{
			public int dwOSVersionInfoSize;
			public int dwMajorVersion;
			public int dwMinorVersion;
			public int dwBuildNumber;
			public int dwPlatformId;
			/// <summary>
			/// Fixed 128-character buffer whose character width follows CharSet.Auto, which also
			/// changes the size Marshal.SizeOf reports for dwOSVersionInfoSize.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=128)]
			public string szCSDVersion;
			public Int16 wServicePackMajor;
			public Int16 wServicePackMinor;
			public Int16 wSuiteMask;
			public byte wProductType;
			public byte wReserved;
		}

		// http://msdn.microsoft.com/library/en-us/sysinfo/base/getversionex.asp
		[DllImport("kernel32.dll")]
		static extern bool GetVersionEx(ref OSVERSIONINFOEX osVersionInfo);

		// http://msdn.microsoft.com/library/en-us/sysinfo/base/getsystemmetrics.asp
		[DllImport("user32")]
		static extern Int32 GetSystemMetrics(Int32 nIndex);

		/// <summary>
		/// Product types are compared with wProductType and suite bits are masked against
		/// wSuiteMask in GetOSProductType; SM_SERVERR2 is the index passed to GetSystemMetrics in
		/// GetOSName.
		/// </summary>
		const int VER_NT_WORKSTATION			= 1;
		const int VER_NT_DOMAIN_CONTROLLER		= 2;
		const int VER_NT_SERVER					= 3;
		const int VER_SUITE_SMALLBUSINESS		= 1;
		const int VER_SUITE_ENTERPRISE			= 2;
		const int VER_SUITE_TERMINAL			= 16;
		const int VER_SUITE_DATACENTER			= 128;
		const int VER_SUITE_SINGLEUSERTS		= 256;
		const int VER_SUITE_PERSONAL			= 512;
		const int VER_SUITE_BLADE				= 1024;
		const int SM_SERVERR2					= 89;
		#endregion

		/// <summary>
		/// The section is opened lazily, on the first uninstall entry that has a DisplayName, so
		/// nothing is written when no entry has one; it is opened even if that first entry is then
		/// filtered out.
		/// </summary>
		public static void DumpInstalledSoftwareToStream ( ReportStreamWriter stream )
		{
			bool started = false;
			string registry_key = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
			using ( RegistryKey key = Registry.LocalMachine.OpenSubKey ( registry_key ) )
			{
				foreach ( string subkey_name in key.GetSubKeyNames () )
				{
					using ( RegistryKey subkey = key.OpenSubKey ( subkey_name ) )
					{
						// Any exception while reading one entry, such as a DisplayName that is not
						// a string leaving s null, is swallowed so later entries are still listed.
						try
						{
							if ( subkey.GetValue ( "DisplayName" ) != null )
							{
								if ( !started )
								{
									stream.WriteCollapsableSectionStart ( "Installed Software" );
									started = true;
								}
								string s = ( subkey.GetValue ( "DisplayName" ) as string );
								// Exclusion runs first, so a name containing both "Office" and
								// "Microsoft " is skipped.
								if ( s.Contains( "Office" ) || s.Contains( "Outlook"))
									continue;
								// Only names with one of these prefixes, or containing "Microsoft
								// ", are written; all others are dropped.
								if ( s.StartsWith ( "Visual " ) || s.Contains ( "Microsoft " ) ||
									 s.StartsWith ( "GARLETOR" ) || s.StartsWith ( "Windows " ) ||
									 s.StartsWith ( "MSXML " ) )
								{
									stream.WriteLine ( subkey.GetValue ( "DisplayName" ).ToString () );
								}
							}
						}
						catch ( Exception )
						{
						}
					}
				}
			}
			if ( started )
			{
				stream.WriteCollapsableSectionEnd ();
			}
		}

		public static void DumpOperatingSystemDetails ( ReportStreamWriter stream )
		{
			stream.WriteCollapsableSectionStart ( "Operating System Details" );
			// The product type strings begin with a space so they read as a suffix, e.g. "Windows
			// XP" + " Professional" + " (32Bit)".
			stream.WriteLine ( GetOSName () + GetOSProductType ()
				+ ( Environment.Is64BitOperatingSystem ? " (64Bit)" : " (32Bit)" ) );
			stream.WriteLine ( "Version:" + OSVersion );
			string servicePack = GetOSServicePack ();
			// A null result means GetVersionEx failed, and the line is then left out.
			if ( servicePack != null )
			{
				stream.WriteLine ( servicePack );
			}
			stream.WriteCollapsableSectionEnd ();
		}
		#region Private API

		/// <summary>
		/// Builds a suffix for GetOSName's output from wProductType and bits of wSuiteMask,
		/// branching on the major version from Environment.OSVersion. It returns an empty string if
		/// GetVersionEx fails or no branch matches, e.g. a server at version 5.2 or any major
		/// version above 6.
		/// </summary>
		private static string GetOSProductType ()
		{
			OSVERSIONINFOEX osVersionInfo = new OSVERSIONINFOEX ();
			OperatingSystem osInfo = Environment.OSVersion;
			osVersionInfo.dwOSVersionInfoSize = Marshal.SizeOf ( typeof ( OSVERSIONINFOEX ) );
			if ( !GetVersionEx ( ref osVersionInfo ) )
				return "";

			if ( osInfo.Version.Major == 4 )
			{
				// Test for the specific product family.
				if ( osVersionInfo.wProductType == VER_NT_WORKSTATION )
					return ( " Workstation" );
				else if ( osVersionInfo.wProductType == VER_NT_SERVER )
					return ( " Server" );
				else
					return "Unknown Windows NT Product Type";
			}
			else if ( osInfo.Version.Major == 5 || osInfo.Version.Major == 6 )
			{
				// Test for the specific product family.
				if ( osVersionInfo.wProductType == VER_NT_WORKSTATION )
				{
					// Bit test: a wSuiteMask of 512 gives 512 & 512 == 512 and so " Home Edition";
					// a mask without that bit gives " Professional".
					if ( ( osVersionInfo.wSuiteMask & VER_SUITE_PERSONAL ) == VER_SUITE_PERSONAL )
						return ( " Home Edition" );
					else
						return ( " Professional" );
				}
				else if ( osVersionInfo.wProductType == VER_NT_SERVER )
				{
					// Test for the specific product family.
					if ( osInfo.Version.Minor == 0 )
					{
						// Datacenter is tested before Enterprise, so a mask with both bits (128 |
						// 2 = 130) reports " Datacenter Server".
						if ( ( osVersionInfo.wSuiteMask & VER_SUITE_DATACENTER ) == VER_SUITE_DATACENTER )
							return ( " Datacenter Server" );
						else if ( ( osVersionInfo.wSuiteMask & VER_SUITE_ENTERPRISE ) == VER_SUITE_ENTERPRISE )
							return ( " Advanced Server" );
						else
							return ( " Server" );
					}
				}
				else
				{
					// Reached for product types other than workstation or server, such as
					// VER_NT_DOMAIN_CONTROLLER; the same datacenter-first order applies, with the
					// blade bit as a third choice.
					if ( ( osVersionInfo.wSuiteMask & VER_SUITE_DATACENTER ) == VER_SUITE_DATACENTER )
						return ( " Datacenter Edition" );
					else if ( ( osVersionInfo.wSuiteMask & VER_SUITE_ENTERPRISE ) == VER_SUITE_ENTERPRISE )
						return ( " Enterprise Edition" );
					else if ( ( osVersionInfo.wSuiteMask & VER_SUITE_BLADE ) == VER_SUITE_BLADE )
						return ( " Web Edition" );
					else
						return ( " Standard Edition" );
				}
			}
			return "";
		}

		private static string GetOSServicePack ()
		{
			// Get extended info.
			OSVERSIONINFOEX osVersionInfo = new OSVERSIONINFOEX ();
			osVersionInfo.dwOSVersionInfoSize = Marshal.SizeOf ( typeof ( OSVERSIONINFOEX ) );
			if ( !GetVersionEx ( ref osVersionInfo ) )
				return null;
			return osVersionInfo.szCSDVersion;
		}

		private static string GetOSName ()
		{
			OSVERSIONINFOEX osVersionInfo = new OSVERSIONINFOEX ();
			osVersionInfo.dwOSVersionInfoSize = Marshal.SizeOf ( typeof ( OSVERSIONINFOEX ) );
			// On failure, wProductType is forced to 0, which differs from VER_NT_WORKSTATION, so
			// the major 6 branches below then pick the server name.
			if ( !GetVersionEx ( ref osVersionInfo ) )
				osVersionInfo.wProductType = 0;

			OperatingSystem osInfo = Environment.OSVersion;
			// Determine the platform.
			string os = "UNKNOWN";
			// Unmatched platforms and unmatched major or minor versions keep the "UNKNOWN"
			// default.
			switch ( osInfo.Platform )
			{
				// Platform is Windows 95, Windows 98, 
				// Windows 98 Second Edition, or Windows Me.
				case PlatformID.Win32Windows:
					switch ( osInfo.Version.Minor )
					{
						case 0:
							os = "Windows 95";
							break;
						case 10:
							if ( osInfo.Version.Revision.ToString () == "2222A" )
								os = "Windows 98 Second Edition";
							else
								os = "Windows 98";
							break;
						case 90:
							os = "Windows Me";
							break;
					}
					break;

				// Platform is Windows NT 3.51, Windows NT 4.0, Windows 2000, 
				// Windows XP, Windows Server 2003/2008, Windows Vista or Windows 7.
				case PlatformID.Win32NT:
					switch ( osInfo.Version.Major )
					{
						case 3:
							os = "Windows NT 3.51";
							break;
						case 4:
							os = "Windows NT 4.0";
							break;
						case 5:
							if ( osInfo.Version.Minor == 0 )
								os = "Windows 2000";
							else if ( osInfo.Version.Minor == 1 )
								os = "Windows XP";
							else if ( osInfo.Version.Minor == 2 )
							{
								// A nonzero GetSystemMetrics(SM_SERVERR2) result selects the R2
								// name for version 5.2.
								if ( GetSystemMetrics ( SM_SERVERR2 ) != 0 )
									os = "Windows Server 2003 SR2";
								else
									os = "Windows Server 2003";
							}
							break;
						case 6:
							if ( osInfo.Version.Minor == 0 )
							{
								// Client and server releases share versions 6.0 and 6.1, so
								// wProductType from GetVersionEx tells them apart.
								if ( osVersionInfo.wProductType != VER_NT_WORKSTATION )
									os = "Windows Server 2008";
								else
									os = "Windows Vista";
							}
							else if ( osInfo.Version.Minor == 1 )
							{
								if ( osVersionInfo.wProductType != VER_NT_WORKSTATION )
									os = "Windows Server 2008 R2";
								else
									os = "Windows 7";
							}
							break;
					}
					break;
			}
			return os;
		}

		private static string OSVersion
		{
			get
			{
				OperatingSystem os = Environment.OSVersion;
				return os.Version.ToString ();
			}
		}
		#endregion
	}
}
