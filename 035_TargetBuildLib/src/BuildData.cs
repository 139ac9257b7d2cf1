/*
 * Holds the settings for one build and writes them to, or reads them from, a file: source and
 * target file names, target language, flags, and a list of resources. Serialize writes the object
 * with BinaryFormatter to "__builddata.$$$" under ResourceDataPath and returns that path.
 * LoadBuildData reads such a file back through a nested binder that resolves only a fixed list of
 * types. Both methods catch every exception and return null instead.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using ReflectionHelper.Assembly;

namespace TargetBuildLib
{
	/// <summary>
	/// One resource entry; it is Serializable so it can be written inside BuildData's Resources
	/// list.
	/// </summary>
	[Serializable]
	public class ResourceData
	{
		public string ResourceName;
		public string FileName;
		public bool TunnelStream;
		public ResourceData(string resourcename, string filename, bool tunnelstream)
		{
			this.ResourceName = resourcename;
			this.FileName = filename;
			this.TunnelStream = tunnelstream;
		}
	}

	[Serializable]
	public class BuildData
	{
		public string SourceFileName;
		public string TargetFileName;
		public int TargetLanguage;
		public bool SourceSatelliteAssembly;
		public bool WriteDifferences;
		public bool IsSingleResourceFile;
		public uint PEKinds;
		public uint Machine;
		public string SatelliteContractVersion;
		public ArrayList Resources;
		public string ResourceDataPath;
		public StringCollection AsmPaths;

		/// <summary>
		/// Constructor for builds with several resources: IsSingleResourceFile is false, and
		/// PEKinds, Machine, SatelliteContractVersion and AsmPaths keep their default values until
		/// set elsewhere.
		/// </summary>
		public BuildData(string sourcefilename, string targetfilename, string resourcedatapath, int targetlanguage, bool sourceSatelliteAssembly, bool writedifferences)
		{
			this.SourceFileName = sourcefilename;
			this.TargetFileName = targetfilename;
			this.ResourceDataPath = resourcedatapath;
			this.TargetLanguage = targetlanguage;
			this.SourceSatelliteAssembly = sourceSatelliteAssembly;
			this.WriteDifferences = writedifferences;
			this.IsSingleResourceFile = false;
			this.Resources = new ArrayList();
		}

		/// <summary>
		/// Single-resource-file variant: SourceSatelliteAssembly is always false and
		/// IsSingleResourceFile always true.
		/// </summary>
		public BuildData(string sourcefilename, string targetfilename, string resourcedatapath, int targetlanguage, bool writedifferences)
		{
			this.SourceFileName = sourcefilename;
			this.TargetFileName = targetfilename;
			this.ResourceDataPath = resourcedatapath;
			this.TargetLanguage = targetlanguage;
			this.SourceSatelliteAssembly = false;
			this.WriteDifferences = writedifferences;
			this.IsSingleResourceFile = true;
			this.Resources = new ArrayList();
		}

		public void AddResource(string resourcename, string filename, bool tunnelstream)
		{
			Resources.Add(new ResourceData(resourcename, filename, tunnelstream));
		}
		
		public string Serialize()
		{
			try
			{
				// AsmPaths is filled just before writing, so the saved file carries the assembly
				// paths current at that moment.
				this.AsmPaths = DotNetAssemblyManager.Definitions.GetAssemblyPaths();
				MemoryStream memstream = new MemoryStream();
				BinaryFormatter fm = new BinaryFormatter();
				fm.Serialize(memstream, this);
				// The path is built with a backslash separator, and FileMode.Create replaces any
				// file already there.
				string path = this.ResourceDataPath + "\\__builddata.$$$";
				memstream.Flush();
				byte[] bytes = memstream.GetBuffer();
				FileStream fs = File.Open(path, FileMode.Create, FileAccess.Write);
				fs.Write(bytes, 0, bytes.Length);
				fs.Close();
				return path;
			}
			catch
			{
			}
			return null;
		}

		public static BuildData LoadBuildData(string filepath)
		{
			try
			{
				FileStream fs = File.Open(filepath, FileMode.Open, FileAccess.Read);
				byte[] bytes = new byte[fs.Length];
				// The whole file is read in one call, with its length cast to int.
				fs.Read(bytes, 0, (int)fs.Length);
				fs.Close();
				MemoryStream memstream = new MemoryStream(bytes);
				BinaryFormatter fm = new BinaryFormatter();
				fm.Binder = new BuildDataBinder();
				// The "as" cast yields null when the stream's root object is not a BuildData.
				return fm.Deserialize(memstream) as BuildData;
			}
			catch
			{
			}
			return null;
		}

		private sealed class BuildDataBinder : SerializationBinder
		{
			/// <summary>
			/// Names are matched by full type name only; the assembly name is ignored. The array
			/// and string types are listed because the collections' contents are serialized with
			/// them.
			/// </summary>
			private static readonly Type[] AllowedTypes =
			{
				typeof(BuildData), typeof(ResourceData), typeof(ArrayList), typeof(StringCollection),
				typeof(object[]), typeof(string[]), typeof(string)
			};

			public override Type BindToType(string assemblyName, string typeName)
			{
				foreach (Type allowed in AllowedTypes)
				{
					if (allowed.FullName == typeName)
						return allowed;
				}
				// This exception stops Deserialize, and LoadBuildData's catch then returns null.
				throw new SerializationException("Unexpected type in build data: " + typeName);
			}
		}

	}
}
