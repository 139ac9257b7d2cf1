/*
 * Provides static helpers that copy managed strings into unmanaged UTF-16 buffers and lazily load
 * the assembly's string and image resources.
 */
using System;
using System.Runtime.InteropServices;
using System.Resources;
using System.Reflection;

using Garletor.Common.Licensing.Provider.Core;

internal class Tools
{
	/// <summary>
	/// Returns null for null input; otherwise the buffer comes from Marshal.StringToHGlobalUni,
	/// which the caller owns.
	/// </summary>
	public static unsafe char * GetLPCWSTRbyString(string data)
	{
		if (data == null)
			return null;

		// pin down the client data handle and call the manager
		IntPtr datap = Marshal.StringToHGlobalUni(data);
		return (char *)datap.ToPointer();
	}
	public static ResourceManager ResourceManager
	{
		get
		{
			// Created on first access and reused afterwards.
			if ((object)resourceMan == null)
			{
				resourceMan = new ResourceManager("QuarovioLicense.resource", Assembly.GetExecutingAssembly());
			}
			return resourceMan;
		}
	}
	private static global::System.Resources.ResourceManager resourceMan;
}
