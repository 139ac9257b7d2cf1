/*
 * Resolves assemblies the runtime cannot find by probing a list of folders. The constructor hooks
 * the current domain's normal and reflection-only resolve events. Each handler records the kind of
 * load in a shared flag and calls one probing routine, which tries each folder for a .dll, then
 * each folder for an .exe, remembering names that found nothing.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Security.Policy;
using System.Threading;

namespace Builder
{ 
    public class AssemblyResolvingHelper
    {
        /// <summary>
        /// Set by whichever handler fired last and read by AssemblyLoad to pick reflection-only or
        /// normal loading.
        /// </summary>
        private bool reflectiononly = false;

        /// <summary>
        /// Folders to probe, in order; it starts null, so it must be assigned before the first
        /// resolve event reaches the probing loops.
        /// </summary>
        public System.Collections.Specialized.StringCollection AssemblyPaths;
        /// <summary>
        /// Requested names that matched no file; repeating one returns null at once without
        /// touching the disk.
        /// </summary>
        public System.Collections.Specialized.StringCollection FailedAssemblyList = new System.Collections.Specialized.StringCollection();

        public AssemblyResolvingHelper()
        {
            AppDomain domain = System.Threading.Thread.GetDomain();
            domain.AssemblyResolve += new ResolveEventHandler(AssemblyResolver);
            domain.ReflectionOnlyAssemblyResolve += new ResolveEventHandler(ReflectionOnlyResolver);
        }

        private Assembly AssemblyResolver(object sender, ResolveEventArgs args)
        {
            reflectiononly = false;
            return resolve(sender, args);
        }

        private Assembly ReflectionOnlyResolver(object sender, ResolveEventArgs args)
        {
            reflectiononly = true;
            return resolve(sender, args);
        }

        private Assembly resolve(object sender, ResolveEventArgs args)
        {
            if (FailedAssemblyList.Contains(args.Name))
            {
                return null;
            }

            System.Reflection.AssemblyName assemblyName = new System.Reflection.AssemblyName();
            Assembly asmRet = null;

            int i = args.Name.IndexOf(',');
            if (i < 0)
            {
                return null;
            }

            string dllFileName = args.Name.Substring(0, i) + ".dll";
            string exeFileName = args.Name.Substring(0, i) + ".exe";

            for (int n = 0; n < AssemblyPaths.Count; n++)
            {
                assemblyName.CodeBase = AssemblyPaths[n] + "\\" + dllFileName;
                if ((asmRet = AssemblyLoad(assemblyName)) != null)
                {
                    return asmRet;
                }
            }
            // Every folder is tried for a .dll before any .exe, so a .dll in a later folder wins
            // over an .exe in an earlier one.
            for (int n = 0; n < AssemblyPaths.Count; n++)
            {
                assemblyName.CodeBase = AssemblyPaths[n] + "\\" + exeFileName;
                if ((asmRet = AssemblyLoad(assemblyName)) != null)
                {
                    return asmRet;
                }
            }
            FailedAssemblyList.Add(args.Name);

            return asmRet;
        }

        private Assembly AssemblyLoad(AssemblyName assemblyName)
        {
            try
            {
                // A missing file or any exception yields null, so probing moves on to the next
                // candidate.
                if (!System.IO.File.Exists(assemblyName.CodeBase))
                {
                    return null;
                }
                else if (reflectiononly)
                {
                    return Assembly.ReflectionOnlyLoadFrom(assemblyName.CodeBase);
                }
                else
                {
                    return System.Threading.Thread.GetDomain().Load(assemblyName);
                }
            }
            catch (System.Exception)
            {
            }
            return null;
        }
    }
}
