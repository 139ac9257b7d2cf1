/*
 * Maps version strings to framework values and back, then checks the local machine registry for a
 * framework's key.
 */
using Microsoft.Win32;

namespace Pass.BamlParser
{
	public class WPFFrameworkInfo
	{
		public static WPFFramework GetFrameworkType(string fwstring)
		{
			if (fwstring.Equals("3.0.0.0"))
			{
				return WPFFramework.Framework30;
			}
			else
			{
				return WPFFramework.Framework40;
			}
		}

		public static string GetFrameworkString(WPFFramework framework)
		{
			string ret = string.Empty;

			switch(framework)
			{
				case WPFFramework.Framework30:
					ret = "3.0";
					break;

				default:
					ret = "4.0";
					break;
			}

			return ret;
		}

		public static bool IsWPFFrameworkInstalled(WPFFramework framework)
		{
			string versionstring = GetFrameworkString(framework);

			// 32-bit only
			string registryString = string.Format("SOFTWARE\\Microsoft\\.NETFramework\\policy\\v{0}", versionstring);
			RegistryKey registry = Registry.LocalMachine;
			if (registry.OpenSubKey(registryString) != null)
			{
				return true;
			}

			// To catch 64-bit windows machines
			registryString = string.Format("SOFTWARE\\Microsoft\\.NETFramework\\v{0}", versionstring);
			// Reached only when the policy key is absent; for Framework40 this opens
			// "SOFTWARE\Microsoft\.NETFramework\v4.0".
			return registry.OpenSubKey(registryString) != null;
		}
	}
}
