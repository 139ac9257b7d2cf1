using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Resources;
using DotNetCoreSupport.Common;

namespace TargetBuildLib
{
	/// <summary>
	/// Builds the target described by a BuildData: a single .resources file, or a satellite assembly
	/// of the source assembly holding the translated resources. Every step returns null on success.
	/// </summary>
	public class TargetBuilder
	{
		private Assembly SourceAssembly;
		private AssemblyBuilder TargetAssembly;
		private ModuleBuilder TargetModule;
		private CultureInfo TargetCulture;

		/// <summary>
		/// Writes the entries of every resource data file into the one .resources target file.
		/// </summary>
		public BuildResult CreateSingleResourceFile(BuildData data)
		{
			try
			{
				ResourceWriter writer = new ResourceWriter(data.TargetFileName);
				foreach (ResourceData res in data.Resources)
				{
					using (ResourceReader reader = new ResourceReader(Path.Combine(data.ResourceDataPath, res.FileName)))
					{
						foreach (DictionaryEntry entry in reader)
						{
							writer.AddResource((string)entry.Key, entry.Value);
						}
					}
				}
				writer.Close();
			}
			catch (Exception ex)
			{
				return new BuildResult(ex);
			}
			return null;
		}

		/// <summary>
		/// Defines the satellite assembly of the source assembly for the target language. PE kind,
		/// machine and satellite contract version are taken from the source where the data has none.
		/// </summary>
		public BuildResult CreateAssembly(BuildData data)
		{
			try
			{
				SourceAssembly = Assembly.ReflectionOnlyLoadFrom(data.SourceFileName);
				AssemblyName source = SourceAssembly.GetName();
				if (data.PEKinds == 0)
				{
					PortableExecutableKinds pekinds;
					ImageFileMachine machine;
					SourceAssembly.ManifestModule.GetPEKind(out pekinds, out machine);
					data.PEKinds = (uint)pekinds;
					data.Machine = (uint)machine;
				}
				if (data.SatelliteContractVersion == null)
				{
					foreach (CustomAttributeData attr in CustomAttributeData.GetCustomAttributes(SourceAssembly))
					{
						if (attr.Constructor.DeclaringType.FullName == typeof(SatelliteContractVersionAttribute).FullName)
						{
							data.SatelliteContractVersion = (string)attr.ConstructorArguments[0].Value;
						}
					}
				}

				TargetCulture = new CultureInfo(data.TargetLanguage);
				AssemblyName target = new AssemblyName();
				// A satellite as source already carries the ".resources" name of its main assembly.
				target.Name = data.SourceSatelliteAssembly ? source.Name : source.Name + ".resources";
				target.Version = data.SatelliteContractVersion != null ? new Version(data.SatelliteContractVersion) : source.Version;
				target.CultureInfo = TargetCulture;
				byte[] publickey = source.GetPublicKey();
				if (publickey != null && publickey.Length > 0)
				{
					target.SetPublicKey(publickey);
				}

				string targetdir = Path.GetDirectoryName(Path.GetFullPath(data.TargetFileName));
				string targetfile = Path.GetFileName(data.TargetFileName);
				Directory.CreateDirectory(targetdir);
				TargetAssembly = AppDomain.CurrentDomain.DefineDynamicAssembly(target, AssemblyBuilderAccess.Save, targetdir);
				TargetModule = TargetAssembly.DefineDynamicModule(targetfile, targetfile);
			}
			catch (Exception ex)
			{
				return new BuildResult(ex);
			}
			return null;
		}

		/// <summary>
		/// Adds each resource data file under its satellite name (the source resource name with the
		/// target culture). Tunnel streams are embedded as they are. With writedifferences only the
		/// entries whose value differs from the source assembly's resource are written; the
		/// ResourceManager falls back to the source for the others.
		/// </summary>
		public BuildResult AddResources(BuildData data, bool writedifferences)
		{
			try
			{
				foreach (ResourceData res in data.Resources)
				{
					string file = Path.Combine(data.ResourceDataPath, res.FileName);
					string name = GetSatelliteResourceName(res.ResourceName, data.SourceSatelliteAssembly);
					if (res.TunnelStream)
					{
						TargetModule.DefineManifestResource(name, new MemoryStream(File.ReadAllBytes(file)), ResourceAttributes.Public);
						continue;
					}
					Hashtable sourceentries = writedifferences ? ReadSourceResource(res.ResourceName) : null;
					IResourceWriter writer = TargetModule.DefineResource(name, name, ResourceAttributes.Public);
					using (ResourceReader reader = new ResourceReader(file))
					{
						foreach (DictionaryEntry entry in reader)
						{
							if (sourceentries == null || !object.Equals(sourceentries[entry.Key], entry.Value))
							{
								writer.AddResource((string)entry.Key, entry.Value);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				return new BuildResult(ex);
			}
			return null;
		}

		/// <summary>
		/// Saves the satellite assembly to the target file with the PE kind and machine of the data.
		/// </summary>
		public BuildResult CloseAssembly(BuildData data)
		{
			try
			{
				string targetfile = Path.GetFileName(data.TargetFileName);
				if (data.PEKinds == 0)
				{
					TargetAssembly.Save(targetfile);
				}
				else
				{
					TargetAssembly.Save(targetfile, (PortableExecutableKinds)data.PEKinds, (ImageFileMachine)data.Machine);
				}
			}
			catch (Exception ex)
			{
				return new BuildResult(ex);
			}
			return null;
		}

		/// <summary>
		/// Saves the build data next to the resource data files and has the builder program build
		/// the target in its own process. The one builder program serves every dependent framework.
		/// </summary>
		public BuildResult BuildTargetAssembly(BuildData data, DotNetVersion dependentframework)
		{
			string path = data.Serialize();
			if (path == null)
			{
				return new BuildResult("Error - Failed to write builddata file", null);
			}
			try
			{
				// The folder this library was loaded from, also when it runs from a shadow copy.
				string builder = Path.Combine(Path.GetDirectoryName(new Uri(typeof(TargetBuilder).Assembly.CodeBase).LocalPath), "Builder.exe");
				string[] lines = RunTool(builder, "\"" + path + "\"").Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
				if (lines.Length > 0 && lines[0].StartsWith("OK - "))
				{
					return null;
				}
				if (lines.Length == 0)
				{
					return new BuildResult("Error - Failed to generate target file", null);
				}
				return new BuildResult(lines.Length > 1 ? lines[1] : lines[0], lines.Length > 2 ? lines[2] : null);
			}
			catch (Exception ex)
			{
				return new BuildResult(ex);
			}
		}

		/// <summary>
		/// Re-signs the generated target assembly with the key file of the source assembly; a key
		/// file given without a folder is looked for in the signing folder, else next to the source.
		/// A delay-signed source has no private key to sign with, so its target stays delay-signed.
		/// The strong name tool's output is appended to the log file.
		/// </summary>
		public static BuildResult SignTargetAssembly(string logfile, string sourcefile, string targetfile, string signingdir, bool delaysign, string keyfile, DotNetVersion framework)
		{
			if (delaysign)
			{
				return null;
			}
			try
			{
				if (string.IsNullOrEmpty(keyfile))
				{
					return new BuildResult("Error - No key file to sign " + targetfile, null);
				}
				if (!Path.IsPathRooted(keyfile))
				{
					keyfile = Path.Combine(!string.IsNullOrEmpty(signingdir) ? signingdir : Path.GetDirectoryName(Path.GetFullPath(sourcefile)), keyfile);
				}
				if (!File.Exists(keyfile))
				{
					return new BuildResult("Error - Cannot locate key file " + keyfile, null);
				}
				int exitcode;
				string output = RunTool("sn", "-R \"" + targetfile + "\" \"" + keyfile + "\"", out exitcode);
				if (!string.IsNullOrEmpty(logfile))
				{
					File.AppendAllText(logfile, output);
				}
				if (exitcode != 0)
				{
					return new BuildResult("Error - Failed to sign " + targetfile, output.Trim());
				}
			}
			catch (Exception ex)
			{
				return new BuildResult(ex);
			}
			return null;
		}

		private string GetSatelliteResourceName(string resourcename, bool sourcesatellite)
		{
			string basename = resourcename.EndsWith(".resources") ? resourcename.Substring(0, resourcename.Length - ".resources".Length) : resourcename;
			if (sourcesatellite)
			{
				// The source satellite's culture stands before ".resources" and is replaced.
				string culture = SourceAssembly.GetName().CultureInfo.Name;
				if (culture.Length > 0 && basename.EndsWith("." + culture))
				{
					basename = basename.Substring(0, basename.Length - culture.Length - 1);
				}
			}
			return basename + "." + TargetCulture.Name + ".resources";
		}

		private Hashtable ReadSourceResource(string resourcename)
		{
			Hashtable entries = new Hashtable();
			Stream stream = SourceAssembly.GetManifestResourceStream(resourcename);
			if (stream != null)
			{
				using (ResourceReader reader = new ResourceReader(stream))
				{
					foreach (DictionaryEntry entry in reader)
					{
						entries[entry.Key] = entry.Value;
					}
				}
			}
			return entries;
		}

		private static string RunTool(string program, string arguments)
		{
			int exitcode;
			return RunTool(program, arguments, out exitcode);
		}

		/// <summary>
		/// Runs a program (a .NET program through mono where this runs on Mono) and returns its output.
		/// </summary>
		private static string RunTool(string program, string arguments, out int exitcode)
		{
			ProcessStartInfo psi = new ProcessStartInfo(program, arguments);
			if (program.EndsWith(".exe") && Type.GetType("Mono.Runtime") != null)
			{
				psi = new ProcessStartInfo("mono", "\"" + program + "\" " + arguments);
			}
			psi.UseShellExecute = false;
			psi.CreateNoWindow = true;
			psi.RedirectStandardOutput = true;
			psi.RedirectStandardError = true;
			using (Process process = Process.Start(psi))
			{
				string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
				process.WaitForExit();
				exitcode = process.ExitCode;
				return output;
			}
		}
	}
}
