/*
 * Maps full assembly names to files and loads them as Mono.Cecil AssemblyDefinitions, caching one
 * DotNetAssembly per lowercased full name. FindAssembly checks that cache first. On a miss it
 * looks for a user copy in the registered folders or the current project, and for a system copy in
 * the .NET Core folders or through a reflection-only load. PickAssemblyFile chooses between the
 * two, and even a failed lookup is cached. Prepare selects the .NET Core folders for a framework
 * before lookups. LoadAssembly reads each entry at most once and keeps any exception text on the
 * entry.
 */
using DnDotNet.ReflectionHelper;
using DotNetCoreSupport.Common;
using Mono.Cecil;
using Pass.AddIn.Core;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;

namespace ReflectionHelper.Assembly
{
	public class AssemblyDefinitionManager
	{
		/// <summary>
		/// Folders are searched in insertion order, and the first folder holding the file wins.
		/// </summary>
		private StringCollection AssemblyPaths = new StringCollection();
		/// <summary>
		/// Failed lookups are stored too, so a missing name is not searched again.
		/// </summary>
		private Dictionary<string, DotNetAssembly> AssemblyNames = new Dictionary<string, DotNetAssembly>();
		/// <summary>
		/// Stays null until Prepare runs. While it is non-null, system lookups use only these
		/// folders.
		/// </summary>
		private List<string> NetCoreAssembliesFolders; //cache for .Net Core

		/// <summary>
		/// NetCoreAssembliesFolders is left as is, so the Core-or-Framework choice from the last
		/// Prepare still applies.
		/// </summary>
		public void Reset()
		{
			this.AssemblyPaths = new StringCollection();
			this.AssemblyNames = new Dictionary<string, DotNetAssembly>();
		}

		internal void Prepare(FrameworkVersion framework)
		{
			NetCoreAssembliesFolders = DotNetVersionInfo.GetNetCoreAssembliesFolders(framework.Version);
		}

		/// <summary>
		/// Empty paths, exact duplicates and folders that do not exist are silently ignored.
		/// </summary>
		public void AddAssemblyPath(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return;
			}
			if (this.AssemblyPaths.Contains(path))
			{
				return;
			}
			if (!Directory.Exists(path))
			{
				return;
			}
			this.AssemblyPaths.Add(path);
		}

		public StringCollection GetAssemblyPaths()
		{
			// Returns the live collection, so additions made through it skip the checks in
			// AddAssemblyPath.
			return this.AssemblyPaths;
		}

		public List<DotNetAssembly> GetAssemblyFileList()
		{
			List<DotNetAssembly> list = new List<DotNetAssembly>();
			// Only names looked up so far are in the cache, so the list grows as FindAssembly is
			// called.
			foreach (KeyValuePair<string, DotNetAssembly> keyValuePair in this.AssemblyNames)
			{
				DotNetAssembly value = keyValuePair.Value;
				if (value != null && !value.IsSystem)
				{
					list.Add(value);
				}
			}
			return list;
		}

		internal AssemblyDefinition FindAndLoadAssemblyDefinition(AssemblyNameReference assembly)
		{
			return FindAndLoadAssemblyDefinition(assembly.FullName);
		}

		public AssemblyDefinition FindAndLoadAssemblyDefinition(string fullAssemblyName)
		{
			// FindAssembly never returns null. When no file was found or reading threw,
			// AssemblyDefinition is left unset by LoadAssembly.
			DotNetAssembly dotNetAssembly = FindAssembly(fullAssemblyName);
			LoadAssembly(dotNetAssembly);
			return dotNetAssembly.AssemblyDefinition;
		}

		private void LoadAssembly(DotNetAssembly info)
		{
			if (info.LoadAttempt)
			{
				return;
			}
			// The flag is set before reading, so a failed read is never retried.
			info.LoadAttempt = true;
			if (info.AssemblyPath == null)
			{
				return;
			}
			try
			{
				ReaderParameters rParam = new ReaderParameters
				{
					AssemblyResolver = new AssemblyResolverHelper(this),
				};
				info.AssemblyDefinition = AssemblyDefinition.ReadAssembly(info.AssemblyPath, rParam);
			}
			catch (Exception e)
			{
				// The exception is stored on the entry instead of propagating to the caller.
				info.Error = DotNetLog.GetExceptionMessage(e);
			}
		}

		public DotNetAssembly FindAssembly(string fullAssemblyName)
		{
			DotNetAssembly dotNetAssembly = GetAssemblyFromCache(fullAssemblyName);
			if (dotNetAssembly != null)
			{
				return dotNetAssembly;
			}
			string assemblyName = DnDotNet.ResNameMapper.QualifiedAssemblyNameToAssemblyName(fullAssemblyName);
			string filePath = LocateUserAssembly(assemblyName);
			// The user search gets the short name, while the system search gets the full name.
			string sysFilePath = LocateSystemAssembly(fullAssemblyName);
			dotNetAssembly = PickAssemblyFile(filePath, sysFilePath, assemblyName);
			if (dotNetAssembly == null)
			{
				// This placeholder has no path, so LoadAssembly returns at once for it.
				dotNetAssembly = new DotNetAssembly(null, false, string.Format("Cannot locate {0}", fullAssemblyName));
			}
			AddAssemblyToCache(dotNetAssembly, fullAssemblyName);
			return dotNetAssembly;
		}

		/// <summary>
		/// With no system file, the user file wins, or null if there is none. With only a system
		/// file, that file is used. When both exist, the user file is loaded and kept only if it
		/// loads cleanly and its simple name equals assemblyName; otherwise the system file is
		/// used.
		/// </summary>
		private DotNetAssembly PickAssemblyFile(string filePath, string sysFilePath, string assemblyName)
		{
			if (string.IsNullOrEmpty(sysFilePath))
			{
				if (string.IsNullOrEmpty(filePath))
				{
					return null;
				}
				return new DotNetAssembly(filePath, false, null);
			}
			else
			{
				if (string.IsNullOrEmpty(filePath))
				{
					return new DotNetAssembly(sysFilePath, true, null);
				}
				DotNetAssembly dotNetAssembly = new DotNetAssembly(filePath, true, null);
				// A kept entry is already loaded, so the later LoadAssembly in
				// FindAndLoadAssemblyDefinition returns immediately.
				this.LoadAssembly(dotNetAssembly);
				if (!dotNetAssembly.IsError() && dotNetAssembly.AssemblyDefinition.Name.Name.Equals(assemblyName))
				{
					return dotNetAssembly;
				}
				return new DotNetAssembly(sysFilePath, true, null);
			}
		}

		private string LocateUserAssembly(string assemblyName)
		{
			// Search order is: folders with .dll, folders with .exe, project with .dll, then
			// project with .exe.
			string text = LocateAssembly(assemblyName + ".dll");
			if (text == null)
			{
				text = LocateAssembly(assemblyName + ".exe");
			}
			if (text == null)
			{
				text = LocateProjectEmbeddedAssembly(assemblyName + ".dll");
			}
			if (text == null)
			{
				text = LocateProjectEmbeddedAssembly(assemblyName + ".exe");
			}
			return text;
		}

		private string LocateAssembly(string assemblyFileName)
		{
			foreach (string text in this.AssemblyPaths)
			{
				string text2 = text + "\\" + assemblyFileName;
				if (File.Exists(text2))
				{
					return text2;
				}
			}
			return null;
		}

		private string LocateSystemAssembly(string fullAssemblyName)
		{
			//try load from installed .NET Core in system location
			if (NetCoreAssembliesFolders != null)
				return LocateSystemCoreAssembly(fullAssemblyName);

			//try load from .NET Framework in system location
			return LocateSystemFrameworkAssembly(fullAssemblyName);
		}

		private string LocateSystemCoreAssembly(string fullAssemblyName)
		{
			// Only the simple name is used, so any version in fullAssemblyName is ignored.
			string assemblyName = AssemblyNameReference.Parse(fullAssemblyName).Name + ".dll";
			foreach (string refPath in NetCoreAssembliesFolders)
			{
				string fullPath = Path.Combine(refPath, assemblyName);
				if (File.Exists(fullPath))
					return fullPath;
			}
			return null;
		}

		private string LocateSystemFrameworkAssembly(string fullAssemblyName)
		{
			try
			{
				// Any load exception, including an unknown name, ends in null.
				System.Reflection.Assembly assembly = System.Reflection.Assembly.ReflectionOnlyLoad(fullAssemblyName);
				if (assembly != null)
				{
					string text = Path.GetDirectoryName(assembly.Location);
					foreach (string text2 in this.AssemblyPaths)
					{
						// An assembly the runtime found inside a registered user folder is not
						// treated as system, so the user copy alone decides.
						if (text.Equals(text2, StringComparison.OrdinalIgnoreCase))
						{
							return null;
						}
					}
					return assembly.Location;
				}
			}
			catch (Exception)
			{
			}
			return null;
		}

		public string GetSatelliteContractVersion(AssemblyDefinition ad)
		{
			// Returns the first single-argument SatelliteContractVersionAttribute value as a
			// string, or null when none exists or reading throws.
			try
			{
				foreach (CustomAttribute customAttribute in ad.CustomAttributes)
				{
					if (customAttribute.ConstructorArguments.Count == 1 && customAttribute.Constructor.DeclaringType.FullName.Equals("System.Resources.SatelliteContractVersionAttribute"))
					{
						return DotNetHelper.GetCustomAttributeConstructorArgumentsValue(customAttribute, 0).ToString();
					}
				}
			}
			catch
			{
			}
			return null;
		}

		private DotNetAssembly GetAssemblyFromCache(string fullAssemblyName)
		{
			// Lowering the key here and in AddAssemblyToCache makes lookups case-insensitive.
			fullAssemblyName = fullAssemblyName.ToLower();
			DotNetAssembly result;
			if (!this.AssemblyNames.TryGetValue(fullAssemblyName, out result))
			{
				return null;
			}
			return result;
		}

		private void AddAssemblyToCache(DotNetAssembly info, string fullAssemblyName)
		{
			fullAssemblyName = fullAssemblyName.ToLower();
			this.AssemblyNames[fullAssemblyName] = info;
		}

		private string LocateProjectEmbeddedAssembly(string fileName)
		{
			CPAIAddIn cpaiaddIn = DnDotNet.ReflectionHelper.GlobalParseData.Singleton().AddIn;
			CPAIProject currentProject = DotNetHelper.GetCurrentProject();
			// Returns null when there is no current project or add-in, or when the resolved file
			// does not exist.
			if (currentProject != null && cpaiaddIn != null)
			{
				string resFile = currentProject.GetResFile(cpaiaddIn, fileName);
				if (resFile != null && File.Exists(resFile))
				{
					return resFile;
				}
			}
			return null;
		}
	}
}
