/*
 * Reads how many GDI or USER objects the current process holds, through the Win32 GetGuiResources
 * function in User32. The two methods differ only in the flag they pass.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace DnDotNet.Checks.WFChecks
{
    class DebugGDILeak
    {
        [DllImport("User32")]
        public static extern int
            GetGuiResources(IntPtr hProcess, int uiFlags);

        public static int GetGuiResourcesGDICount()
        {
            IntPtr dwCurrProcessHandle;
            int iCurrGDICount;

            Process currProc = Process.GetCurrentProcess();
            dwCurrProcessHandle = currProc.Handle;

            // 0 and 1 are the Win32 GR_GDIOBJECTS and GR_USEROBJECTS flags, which select the count
            // that GetGuiResources returns.
            const int GR_GDIOBJECTS = 0;
            iCurrGDICount = GetGuiResources(dwCurrProcessHandle, GR_GDIOBJECTS);

            return iCurrGDICount;
        }

        public static int GetGuiResourcesUserCount()
        {
            IntPtr dwCurrProcessHandle;
            int iCurrGDICount;

            Process currProc = Process.GetCurrentProcess();
            dwCurrProcessHandle = currProc.Handle;

            const int GR_USEROBJECTS = 1;
            iCurrGDICount = GetGuiResources(dwCurrProcessHandle, GR_USEROBJECTS);

            return iCurrGDICount;
        }
    }
}
