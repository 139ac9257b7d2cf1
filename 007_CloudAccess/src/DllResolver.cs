/*
 * Supplies third-party dependencies that are embedded as manifest resources in this assembly when
 * the runtime asks for them. Init registers each listed assembly under both its full name and its
 * simple name and hooks AppDomain.AssemblyResolve once. The handler maps a requested name to the
 * resource CloudAccess.Resources.<simple name>.dll, loads it from bytes and caches it per simple
 * name. build writes a listing of the embedded DLLs to Trace.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace CloudAccess {
    public class DllResolver {
        /// <summary>
        /// Full and simple names the resolver answers for. It stays null until the first Init, and
        /// being non-null also marks that the event handler is already attached.
        /// </summary>
        private static HashSet<string> Assemblies;

        /// <summary>
        /// Libraries already supplied by the handler, by simple name, so each is loaded only once.
        /// </summary>
        private static readonly Dictionary<string, Assembly> Loaded = new Dictionary<string, Assembly>();

        /// <summary>
        /// build runs on every call, before the guard. The name list and the event subscription are
        /// set up only on the first call, so repeated Init calls do not attach duplicate handlers.
        /// </summary>
        public static void Init() {
            build();

            if (Assemblies != null) {
                return;
            }

            Assemblies = new HashSet<string>();

            AddAssembly("Auth0.OidcClient.Core, Version=3.2.1.0, Culture=neutral, PublicKeyToken=ec660178b73224a7");
            AddAssembly("Auth0.OidcClient, Version=3.2.1.0, Culture=neutral, PublicKeyToken=ec660178b73224a7");
            AddAssembly("IdentityModel, Version=4.1.0.0, Culture=neutral, PublicKeyToken=e7877f4675df049f");
            AddAssembly("IdentityModel.OidcClient, Version=3.0.0.0, Culture=neutral, PublicKeyToken=5580d04c1b6c37c1");
            AddAssembly("Microsoft.Extensions.Configuration.Abstractions, Version=2.1.0.0, Culture=neutral, PublicKeyToken=adb9793829ddae60");
            AddAssembly("Microsoft.Extensions.Configuration.Binder, Version=2.1.0.0, Culture=neutral, PublicKeyToken=adb9793829ddae60");
            AddAssembly("Microsoft.Extensions.Configuration, Version=2.1.0.0, Culture=neutral, PublicKeyToken=adb9793829ddae60");
            AddAssembly("Microsoft.Extensions.DependencyInjection.Abstractions, Version=2.1.0.0, Culture=neutral, PublicKeyToken=adb9793829ddae60");
            AddAssembly("Microsoft.Extensions.Logging.Abstractions, Version=2.1.0.0, Culture=neutral, PublicKeyToken=adb9793829ddae60");
            AddAssembly("Microsoft.Extensions.Logging, Version=2.1.0.0, Culture=neutral, PublicKeyToken=adb9793829ddae60");
            AddAssembly("Microsoft.Extensions.Options, Version=2.1.0.0, Culture=neutral, PublicKeyToken=adb9793829ddae60");
            AddAssembly("Microsoft.Extensions.Primitives, Version=2.1.0.0, Culture=neutral, PublicKeyToken=adb9793829ddae60");
            AddAssembly("Microsoft.IdentityModel.JsonWebTokens, Version=5.6.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
            AddAssembly("Microsoft.IdentityModel.Logging, Version=5.6.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
            AddAssembly("Microsoft.IdentityModel.Protocols, Version=5.6.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
            AddAssembly("Microsoft.IdentityModel.Protocols.OpenIdConnect, Version=5.6.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
            AddAssembly("Microsoft.IdentityModel.Tokens, Version=5.6.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
            AddAssembly("Microsoft.Toolkit.Forms.UI.Controls.WebView, Version=6.1.0.0, Culture=neutral, PublicKeyToken=4aff67a105548ee2");
            AddAssembly("Newtonsoft.Json, Version=11.0.0.0, Culture=neutral, PublicKeyToken=30ad4fe6b2a6aeed");
            AddAssembly("System.Buffers, Version=4.0.2.0, Culture=neutral, PublicKeyToken=cc7b13ffcd2ddd51");
            AddAssembly("System.IdentityModel.Tokens.Jwt, Version=5.6.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
            AddAssembly("System.Memory, Version=4.0.1.0, Culture=neutral, PublicKeyToken=cc7b13ffcd2ddd51");
            AddAssembly("System.Numerics.Vectors, Version=4.1.3.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
            AddAssembly("System.Runtime.CompilerServices.Unsafe, Version=4.0.4.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
            AddAssembly("System.Text.Encodings.Web, Version=4.0.3.1, Culture=neutral, PublicKeyToken=cc7b13ffcd2ddd51");

            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }

        /// <summary>
        /// Adding the simple name as well lets a request for any version or culture of a listed
        /// library match, as long as its simple name is in the set.
        /// </summary>
        static private void AddAssembly(string fullName) {
            Assemblies.Add(fullName);
            Assemblies.Add(GetName(fullName));
        }

        /// <summary>
        /// Returns null for names not in the set, which leaves them to other handlers or to default
        /// probing. For a match, such as a request for Newtonsoft.Json with any version, the simple
        /// name selects the resource CloudAccess.Resources.Newtonsoft.Json.dll. The lock and the
        /// cache make concurrent or repeated requests return the same Assembly object instead of
        /// loading a second copy from bytes.
        /// </summary>
        public static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args) {
            if (Assemblies.Contains(args.Name) || Assemblies.Contains(GetName(args.Name))) {
                string name = GetName(args.Name);
                string dllName = "CloudAccess.Resources." + name + ".dll";
                lock (Loaded) {
                    Assembly assembly;
                    if (!Loaded.TryGetValue(name, out assembly)) {
                        assembly = Load(dllName);
                        Loaded[name] = assembly;
                    }

                    return assembly;
                }
            }
            return null;
        }

        /// <summary>
        /// Cuts a display name at its first comma: 'System.Memory, Version=...' gives
        /// 'System.Memory', and a name without a comma is returned unchanged.
        /// </summary>
        private static string GetName(string fullName) {
            int commaIndex = fullName.IndexOf(',');
            return commaIndex < 0 ? fullName : fullName.Substring(0, commaIndex);
        }

        /// <summary>
        /// Reads the whole resource stream into a byte array and loads the assembly from those
        /// bytes, so the loaded assembly has no file location.
        /// </summary>
        static private Assembly Load(string dllName) {
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(dllName)) {
                byte[] ba = new byte[stream.Length];
                stream.Read(ba, 0, ba.Length);
                return Assembly.Load(ba);
            }
        }

        /// <summary>
        /// Loads every manifest resource whose name ends in .dll and writes one AddAssembly line
        /// per DLL, with its full name, to Trace. The lines have the same form as the list in Init.
        /// </summary>
        public static void build() {
            string[] ta = Assembly.GetExecutingAssembly().GetManifestResourceNames();
            string add = "\n\n";

            foreach (string t in ta) {
                if (t.Substring(t.Length - 4).Equals(".dll")) {
                    Assembly assembly = Load(t);
                    string name = assembly.FullName;

                    add += "AddAssembly(\"" + name + "\");\n";
                }
            }
            Trace.WriteLine(add + "\n\n");
        }
    }
}
