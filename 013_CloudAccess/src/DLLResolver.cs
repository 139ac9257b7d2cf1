/*
 * Resolves dependency assemblies that the runtime cannot find by itself. It first looks in DLLs
 * embedded as manifest resources of this assembly, and otherwise in a System\Common folder beside
 * the running executable. Init fills a set of known assembly names once and hooks
 * AppDomain.AssemblyResolve. The handler matches a request by full or simple name, then loads the
 * resource CloudAccess.Resources.<simple name>.dll at most once per name and caches it. The build
 * helper prints AddAssembly lines for the embedded and common DLLs, which is how the list in Init
 * is produced.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace CloudAccess
{
	public class DllResolver
    {
		/// <summary>
		/// Holds both full and simple names; it stays null until Init runs, and that null check is
		/// the once-only guard.
		/// </summary>
		static HashSet<string> Assemblies;
        static string CommonPath;
        /// <summary>
        /// Cache keyed by simple name and accessed under a lock, since resolve events can be raised
        /// on more than one thread.
        /// </summary>
        static readonly Dictionary<string, Assembly> Loaded = new Dictionary<string, Assembly>();

        public static void Init()
        {
            // A repeated call returns here, so the handler is never subscribed twice.
            if (Assemblies != null)
                return;
			Assemblies = new HashSet<string>();

            // after building, run build() below to get this list

            AddAssembly("Auth0.OidcClient.Core, Version=3.2.1.0, Culture=neutral, PublicKeyToken=ec660178b73224a7");
            AddAssembly("Auth0.OidcClient, Version=3.2.1.0, Culture=neutral, PublicKeyToken=ec660178b73224a7");
            AddAssembly("IdentityModel, Version=4.1.0.0, Culture=neutral, PublicKeyToken=e7877f4675df049f");
            AddAssembly("IdentityModel.OidcClient, Version=3.0.0.0, Culture=neutral, PublicKeyToken=5580d04c1b6c37c1");
            AddAssembly("Microsoft.Extensions.Configuration.Abstractions, Version=2.1.0.0, Culture=neutral, PublicKeyToken=adb9793829ddae60");
            AddAssembly("Microsoft.Extensions.Configuration.Binder, Version=2.1.0.0, Culture=neutral, PublicKeyToken=adb9793829ddae60");
            AddAssembly("Microsoft.Extensions.Configuration, Version=2.1.0.0, Culture=neutral, PublicKeyToken=adb9793829ddae60");
            AddAssembly("Microsoft.Extensions.DependencyInjection.Abstractions, Version=8.0.0.1, Culture=neutral, PublicKeyToken=adb9793829ddae60");
            AddAssembly("Microsoft.Extensions.Logging, Version=8.0.0.0, Culture=neutral, PublicKeyToken=adb9793829ddae60");
            AddAssembly("Microsoft.Extensions.Logging.Abstractions, Version=8.0.0.1, Culture=neutral, PublicKeyToken=adb9793829ddae60");
            AddAssembly("Microsoft.Extensions.Options, Version=8.0.0.2, Culture=neutral, PublicKeyToken=adb9793829ddae60");
            AddAssembly("Microsoft.Extensions.Primitives, Version=8.0.0.0, Culture=neutral, PublicKeyToken=adb9793829ddae60");
            AddAssembly("Microsoft.IdentityModel.JsonWebTokens, Version=5.6.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
            AddAssembly("Microsoft.IdentityModel.Logging, Version=5.6.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
            AddAssembly("Microsoft.IdentityModel.Protocols, Version=5.6.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
            AddAssembly("Microsoft.IdentityModel.Protocols.OpenIdConnect, Version=5.6.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
            AddAssembly("Microsoft.IdentityModel.Tokens, Version=5.6.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
            AddAssembly("Microsoft.Toolkit.Forms.UI.Controls.WebView, Version=6.1.0.0, Culture=neutral, PublicKeyToken=4aff67a105548ee2");
            AddAssembly("Newtonsoft.Json, Version=13.0.0.0, Culture=neutral, PublicKeyToken=30ad4fe6b2a6aeed");
            AddAssembly("System.Buffers, Version=4.0.3.0, Culture=neutral, PublicKeyToken=cc7b13ffcd2ddd51");
            AddAssembly("System.IdentityModel.Tokens.Jwt, Version=5.6.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
            AddAssembly("System.Memory, Version=4.0.1.2, Culture=neutral, PublicKeyToken=cc7b13ffcd2ddd51");
            AddAssembly("System.Numerics.Vectors, Version=4.1.4.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
            AddAssembly("System.Text.Encodings.Web, Version=4.0.3.1, Culture=neutral, PublicKeyToken=cc7b13ffcd2ddd51");
            AddAssembly("System.Runtime.CompilerServices.Unsafe, Version=6.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");

            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
		}
		static void AddAssembly(string fullName)
		{
			Assemblies.Add(fullName);
			Assemblies.Add(GetName(fullName));
		}		


		public static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			// Requests for satellite resource assemblies return null at once and never reach the
			// embedded or common lookups.
			if (args.Name.Contains(".resources,"))
				return null;

            var name = GetName(args.Name);

			// Since the cache is keyed by simple name, every version requested for one name gets
			// the same loaded assembly.
			if (Assemblies.Contains(args.Name) || Assemblies.Contains(name))
			{
				lock (Loaded)
				{
					Assembly loaded;
					if (!Loaded.TryGetValue(name, out loaded))
					{
						// If the resource is missing, null is returned and nothing is cached, so a
						// later request tries again; a listed name never falls through to the
						// common folder.
						loaded = Load("CloudAccess.Resources." + name + ".dll");
						if (loaded != null)
							Loaded[name] = loaded;
					}
					return loaded;
				}
			}
			

            // Names not in the set are loaded from the common folder with LoadFrom, and they are
            // not added to the cache here.
            var common = GetDllCommonPath(name + ".dll");
            if (File.Exists(common))
                return Assembly.LoadFrom(common);
                
            return null;
		}

        static string GetDllCommonPath(string name)
        {
            // Computed lazily once from the main module of the current process, which is the host
            // executable rather than this DLL.
            if (CommonPath == null)
                CommonPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), @"System\Common\");

            return Path.Combine(CommonPath, name);
        }


		private static string GetName(string fullName)
		{
			var pos = fullName.IndexOf(',');
			if (pos == -1)
				return fullName;

			return fullName.Substring(0, pos);
		}

		static Assembly Load(string dllName)
		{			
			using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(dllName))
			{
				if (stream == null)
					return null;
				
				// Reads the whole resource into memory and loads the assembly from bytes, so the
				// loaded assembly has no file location.
				byte[] rawData = new byte[stream.Length];
				stream.Read(rawData, 0, rawData.Length);
				return Assembly.Load(rawData);
			}

		}

        /// <summary>
        /// Prints the AddAssembly lines for Init through Trace, covering every embedded ".dll"
        /// resource and every DLL in the common folder.
        /// </summary>
        public static void build()
        {
            var names = Assembly.GetExecutingAssembly().GetManifestResourceNames();
            string code = "\n\n";
            foreach (var name in names)
            {
                if (name.Substring(name.Length - 4).Equals(".dll"))
                {
                    var o = Load(name);
                    code += "AddAssembly(\"" + o.FullName + "\");\n";

                }
            }
            code += "\n";
            // An empty file name makes GetDllCommonPath return the common folder itself.
            var commons = Directory.GetFiles(GetDllCommonPath(""), "*.dll");
            foreach(var common in commons)
            {
                var a = Assembly.LoadFrom(common);
                code += "AddAssembly(\"" + a.FullName + "\");\n";

            }

            Trace.WriteLine(code + "\n\n");
        }
	}

}
