/*
 * Holds fixed assembly identities for resolving Silverlight references: the full names of the
 * three core runtime assemblies, and both the simple and full names of six SDK assemblies.
 * SilverlightAssemblyResolver keys its static cache by the core full names, and it maps an SDK
 * simple name to its full name when it looks up its SDK cache.
 */
using System;

namespace Pass.Silverlight
{
    #region DefaultAssemblies
    /// <summary>
    /// The resolver's static constructor stores its preloaded assemblies under these exact strings,
    /// and Resolve reads them back by the same constants, so both sides change together.
    /// </summary>
    internal class DefaultAssemblies
    {
        public const string FNSystemWindows = "System.Windows, Version=2.0.5.0, Culture=neutral, PublicKeyToken=7cec85d7bea7798e";// WWW

        public const string FNSystem = "System, Version=2.0.5.0, Culture=neutral, PublicKeyToken=7cec85d7bea7798e";// SYS

        public const string FNMsCorLib = "mscorlib, Version=2.0.5.0, Culture=neutral, PublicKeyToken=7cec85d7bea7798e";// CORLIB
    }
    #endregion

    #region SDK
    internal class DefaultSdkAssemblies
    {
        /// <summary>
        /// Resolve compares requested names with these by exact, case-sensitive equality in a
        /// switch.
        /// </summary>
        public const string SysWinCtrl = "System.Windows.Controls";
        public const string SysWinCtrlData = "System.Windows.Controls.Data";
        public const string SysWinCtrlDataInput = "System.Windows.Controls.Data.Input";
        public const string SysWinCtrlInput = "System.Windows.Controls.Input";
        public const string SysWinCtrlNav = "System.Windows.Controls.Navigation";
        public const string SysWinData = "System.Windows.Data";

        /// <summary>
        /// InitSdkCache writes the same full names as literal strings, so any change here must be
        /// repeated there or the SDK lookup by simple name finds nothing.
        /// </summary>
        public const string FNSysWinCtrl = "System.Windows.Controls, Version=2.0.5.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35";
        public const string FNSysWinCtrlData = "System.Windows.Controls.Data, Version=2.0.5.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35";
        public const string FNSysWinCtrlDataInput = "System.Windows.Controls.Data.Input, Version=2.0.5.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35";
        public const string FNSysWinCtrlInput = "System.Windows.Controls.Input, Version=2.0.5.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35";
        public const string FNSysWinCtrlNav = "System.Windows.Controls.Navigation, Version=2.0.5.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35";
        public const string FNSysWinData = "System.Windows.Data, Version=2.0.5.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35";
    }
    #endregion
}
