/*
 * Keeps the process-wide list of add-in descriptors and routes every request by add-in index.
 * DetermineAddIns searches a folder tree for .paiconfig files and appends a descriptor for each
 * enabled add-in, so an add-in's index is its position in the list. The other methods check that
 * index and forward to the descriptor. The static constructor records the framework folder, adds
 * TLS 1.2 to the allowed protocols and enables visual styles for forms. DetermineAddIns must run
 * before any index-based call, because the list is created there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Pass.AddIn.Core;
using System.Reflection;
using System.Windows.Forms;
using System.Net;

namespace Pass.AddIn.Framework
{
    /// <summary>
    /// Detect Add-Ins and manages their lifecycle
    /// </summary>
    internal static class AddInManager
    {
        static AddInManager()
        {
            // PAI7 and Framework is always placed in same directory
            FrameworkLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // Enable TLS1.2 for all Addins because Hermes (which calls PAI7.dll) is not updated
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;

            try
            {
                // Both calls are tried once per process; any exception, such as the one raised
                // when a window already exists, is ignored.
                Application.SetCompatibleTextRenderingDefault(false);
                Application.EnableVisualStyles();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Folder of this framework assembly; used as the application base for isolated add-in
        /// domains.
        /// </summary>
        internal static readonly string FrameworkLocation;

        static List<AddInDescriptor> _descriptors;
        static CPAIApplicationTools _collectorAppTools;
        
        public static void DetermineAddIns(string rootPath, CPAIApplicationTools collectorAppTools)
        {
            string path = rootPath;
            _collectorAppTools = collectorAppTools;

            // Searches all subdirectories; a folder whose name ends in $ is skipped below.
            string[] configFiles = Directory.GetFiles(path, "*.paiconfig", SearchOption.AllDirectories);

            if (_descriptors == null)
            {
                _descriptors = new List<AddInDescriptor>();
            }

            // Starting from the current count lets a second call append without reusing indices. A
            // disabled add-in is built with the next index but does not keep it.
            int index = _descriptors.Count;

            foreach (string file in configFiles)
            {
                // skip backups
                if (Path.GetDirectoryName(file).EndsWith("$")) continue;

                try
                {
                    ConfigFileInfo configFile = new ConfigFileInfo(file);

                    AddInDescriptor descriptor = new AddInDescriptor(configFile, index);

                    if (descriptor.IsEnabled)
                    {
                        _descriptors.Add(descriptor);
                        index++;
                    }
                }
                catch (Exception e)
                {
					// A failing config file is logged with its stack trace, and the search goes on
					// with the next file.
					string strLog = string.Format("Error while detecting Add-Ins. {0}",
						e.Message + Environment.NewLine + e.StackTrace);
					collectorAppTools.WriteLog ( strLog, ATLogType.AInternalDebug);
                }
            }
        }

        public static AddInToken GetAddInToken(int index)
        {
            if (index >= _descriptors.Count)
            {
                return (null);
            }

            return (_descriptors[index].ToToken());
        }

        public static T RequestAddInComponent<T>(int index) 
            where T : AddInComponent
        {
            // A negative index returns null at once. An index past the end throws inside the try
            // and is logged, as is any failure while loading the component, and both return null.
            if (index < 0) return (default(T));

            try
            {
                return (_descriptors[index].RequestComponent<T>());
            }
            catch(Exception e)
            {
                if (_collectorAppTools != null)
                {
                    string strLog = string.Format("Error while requesting Add-In Component. {0}", e.Message);
                    _collectorAppTools.WriteLog(strLog, ATLogType.AInternalDebug);
                }
            }

            return (default(T));
        }

        /// <summary>
        /// Returns true when no component of the add-in declares the named method itself, so the
        /// host can skip it. A negative index never disregards, and an index past the end always
        /// does.
        /// </summary>
        public static bool DisregardMethod(int index, string method)
        {
            if (index < 0) return (false);

            if (index >= _descriptors.Count)
            {
                return (true);
            }

            return (_descriptors[index].ImplementationList.Contains(method) == false);
        }

        public static void InitializeAddIn(int index, CPAIApplicationTools apptools, CPAIAddIn addin)
        {
            if (index < 0 || index >= _descriptors.Count) 
                return;

            _descriptors[index].Initialize(apptools, addin);
        }

        public static void UnloadAddIn(int index)    
        {
            if (index < 0 || index >= _descriptors.Count)
                return;

            // Has an effect only for isolated add-ins; see the descriptor's Unload.
            _descriptors[index].Unload();
        }
    }

    /// <summary>
    /// Remotable token referencing an Add-In AddInDescriptor.
    /// </summary>
    internal class AddInToken
    {
        /// <summary>
        /// Index into the manager's list and full path of the add-in's main assembly, as built by
        /// the descriptor's ToToken.
        /// </summary>
        int _index;
        string _path;

        public string Path
        {
            get { return (_path); }
        }

        public int Index
        {
            get { return (_index);  }
        }

        public AddInToken(int index, string path)
        {
            _index = index;
            _path = path;
        }
    }
}
