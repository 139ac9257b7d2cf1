/*
 * Defines two small value types. FrameworkVersion writes and reads a framework description as one
 * space-separated line, and the other record pairs a sub-property id and type name with its
 * wrapped value.
 */
using System;

namespace DotNetCoreSupport.Common
{
	public struct FrameworkVersion
	{
		public DotNetVersion Version;

		public string VersionText;

		public bool Is64BitOrMSIL;

		public bool IsCore;

		public bool DllsAvailable;

		/// <summary>
		/// Writes version code, text, 64-bit flag and core flag in that order; DllsAvailable is not
		/// written. Example: NET80, "8.0", true, false gives "80 8.0 1 0". VersionText must hold no
		/// space, since FromString splits on spaces.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0} {1} {2} {3}", VersionToInt(Version), VersionText, Is64BitOrMSIL ? "1" : "0", IsCore ? "1" : "0");
		}

		public void FromString(string from)
		{
			// Fewer than four parts leave the struct unchanged; a non-numeric first part makes
			// int.Parse throw.
			string[] array = from.Split(' ');
			if (array.Length < 4)
			{
				return;
			}
			Version = VersionFromInt(int.Parse(array[0]));
			VersionText = array[1];
			Is64BitOrMSIL = array[2].Equals("1");
			IsCore = array[3].Equals("1");
		}

		/// <summary>
		/// Codes are not in version order: Framework35 is 35 while Framework40 is 5, and
		/// VersionFromInt must mirror any change here.
		/// </summary>
		private int VersionToInt(DotNetVersion version)
		{
			switch (version)
			{
				case DotNetVersion.Framework10:
					return 1;
				case DotNetVersion.Framework11:
					return 2;
				case DotNetVersion.Framework20:
					return 3;
				case DotNetVersion.Framework30:
					return 4;
				case DotNetVersion.Framework35:
					return 35;
				case DotNetVersion.Framework40:
					return 5;
				case DotNetVersion.Core30:
					return 30;
				case DotNetVersion.NET50:
					return 50;
				case DotNetVersion.NET60:
					return 60;
				case DotNetVersion.NET70:
					return 70;
				case DotNetVersion.NET80:
					return 80;
				case DotNetVersion.NET90:
					return 90;
				default:
					return 0;
			}
		}

		private DotNetVersion VersionFromInt(int version)
		{
			switch (version)
			{
				case 1:
					return DotNetVersion.Framework10;
				case 2:
					return DotNetVersion.Framework11;
				case 3:
					return DotNetVersion.Framework20;
				case 4:
					return DotNetVersion.Framework30;
				case 5:
					return DotNetVersion.Framework40;
				case 30:
					return DotNetVersion.Core30;
				case 35:
					return DotNetVersion.Framework35;
				case 50:
					return DotNetVersion.NET50;
				case 60:
					return DotNetVersion.NET60;
				case 70:
					return DotNetVersion.NET70;
				case 80:
					return DotNetVersion.NET80;
				case 90:
					return DotNetVersion.NET90;
				default:
					return DotNetVersion.UnknownFramework;
			}
		}
	}

	public struct DotNetObjectComplexPropertyExpanderInfo
	{
		public string subId;
		public string assemblyQualifiedName;
		public object subObject;

		public DotNetObjectComplexPropertyExpanderInfo(string subId, string assemblyQualifiedName, object subObject)
		{
			this.subId = subId;
			this.assemblyQualifiedName = assemblyQualifiedName;
			// subObject is stored wrapped in a DotNetObject rather than as passed.
			this.subObject = new DotNetObject(subObject);
		}
	}
}
