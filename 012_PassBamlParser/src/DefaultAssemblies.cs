using System;
using DnDotNet.ReflectionHelper;
using Mono.Cecil;

namespace Pass.BamlParser
{
    public sealed class DefaultAssemblies
    {
        #region Constant
        public const string AssemblyFramework4 = "4.0.0.0";
        public const string PresentationFramework4 = "PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35";
        public const string PresentationCore4 = "PresentationCore, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35";
        public const string WindowsBase4 = "WindowsBase, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35";
        #endregion

        #region Variables
        private static DefaultAssemblies _instance;
        #endregion

        #region Constructor
        private DefaultAssemblies()
        {
            this.AssemblyFramework = AssemblyFramework4;
            this.PresentationFramework = PresentationFramework4;
            this.PresentationCore = PresentationCore4;
            this.WindowsBase = WindowsBase4;

        }
        #endregion

        #region Instance Properties
        public static DefaultAssemblies Singleton
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DefaultAssemblies();
                }
                return _instance;
            }
        }

        private string AssemblyFramework { get; set; }
        public string PresentationFramework { get; private set; }
        public string PresentationCore { get; private set; }
        public string WindowsBase { get; private set; }

        /// <summary>
        /// 根据传入的程序集名称获取引用的程序集版本，并设置 PresentationFramework、PresentationCore、WindowsBase 的完全限定名称
        /// </summary>
        /// <param name="assemblyName"></param>
        public ReflectionHelper.DotNetVersion Init(string assemblyName)
        {
            string asmVersion = "";         // .NET Framework 4.0+
            string presentationCoreVersion = "";
            string presentationFrameworkVersion = "";
            AssemblyDefinition asmDef = AssemblyDefinition.ReadAssembly(assemblyName);
            // Only references to System.Runtime, PresentationFramework and PresentationCore
            // matter; if one is listed twice, the last one read wins.
            foreach (AssemblyNameReference reference in asmDef.MainModule.AssemblyReferences)
            {
                string name = reference.Name;
                if (name.Equals("System.Runtime"))
                {
                    asmVersion = reference.Version.ToString();
                }
                else if (name.Equals("PresentationFramework"))
                {
                    this.PresentationFramework = reference.FullName;
                    presentationFrameworkVersion = reference.Version.ToString();
                    this.WindowsBase = this.PresentationFramework.Replace("PresentationFramework", "WindowsBase");
                }
                else if (name.Equals("PresentationCore"))
                {
                    presentationCoreVersion = reference.Version.ToString();
                    this.PresentationCore = reference.FullName;
                }
            }
            if (string.IsNullOrEmpty(asmVersion))
            {
                asmVersion = presentationFrameworkVersion;
            }
            if (string.IsNullOrEmpty(asmVersion))
            {
                asmVersion = presentationCoreVersion;
            }
            this.AssemblyFramework = asmVersion;

            return ReflectionHelper.DotNetVersionInfo.GetFrameworkType(asmVersion);
        }

        #endregion

    }
}
