using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using DotNetCoreSupport;
using DotNetCoreSupport.Common;
using Xunit;

namespace Pass.Tests
{
    /// <summary>
    /// Loading the user's assembly and resolving its types, as the .NET parser does before it
    /// reads forms and resources.
    /// </summary>
    public class AssemblyLoaderTests
    {
        private class Host : IDotNetAssemblyManager, IDotNetErrors
        {
            public readonly List<string> Errors = new List<string>();
            public IDotNetXAssemblyLoader GetLoader => null;
            public IDotNetErrors GetMessages => this;
            public string Convert64AssemblyTo32(string fileName) => fileName;
            public IDotNetAssembly FindAssembly(string fullName) => null;
            public void AddWarning(string message) { }
            public void AddError(string message) { Errors.Add(message); }
            public bool AddMissingAssembly(string name) => true;
            public string GetErrors() => string.Join("\n", Errors);
        }

        /// <summary>
        /// A user assembly with one type, saved to a folder of its own.
        /// </summary>
        private static string SaveTargetAssembly(string name)
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var assemblyName = new AssemblyName(name) { Version = new Version(1, 0, 0, 0) };
            AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Save, folder);
            ModuleBuilder module = assembly.DefineDynamicModule(name, name + ".dll");
            module.DefineType("Target.Widget", TypeAttributes.Public).CreateType();
            assembly.Save(name + ".dll");
            return Path.Combine(folder, name + ".dll");
        }

        [Fact]
        public void AssemblyLoader_LoadsTheMainFileAndResolvesItsTypes()
        {
            string file = SaveTargetAssembly("LoaderTarget");
            var server = new DotNetCoreSupportServer8();
            var host = new Host();
            IDotNetXAssemblyLoader loader = server.GetAssemblyLoader(new DotNetParseTarget { MainDllFile = file });
            loader.Init(host);

            Assert.True(loader.LoadMainFile(host));
            DotNetCoreSupportResult result = server.GetType("Target.Widget, LoaderTarget, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
            loader.Done();

            Assert.Empty(host.Errors);
            Assert.Equal("Target.Widget", ((IDotNetType)result.Data).GetFullName());
        }

        [Fact]
        public void AssemblyLoader_MissingMainFile_ReportsTheError()
        {
            var server = new DotNetCoreSupportServer8();
            var host = new Host();
            IDotNetXAssemblyLoader loader = server.GetAssemblyLoader(new DotNetParseTarget { MainDllFile = "/nonexistent/Missing.dll" });
            loader.Init(host);

            Assert.False(loader.LoadMainFile(host));
            loader.Done();

            Assert.Single(host.Errors);
        }
    }
}
