/*
 * Chooses the IResource implementation for one resource. CreateResource checks the extension
 * first, so formats it cannot read, and .resx or .resw embedded in an assembly, become
 * BinaryResource. Readable inputs get a ResX or .resources reader, and satellites become
 * SatelliteResource. Otherwise the entries are scanned for WinForms keys, a Delphi byte signature
 * and BAML or XAML names to pick the concrete class. CreateMainResource reads a file from disk and
 * either builds an AssemblyResource or passes the bytes to CreateResource.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using Pass.AddIn.Core;
using DnDotNet.ReflectionHelper;
using Mono.Cecil;
using ReflectionHelper;
using ResourceReaderWriter;
using DotNetCoreSupport.Common;

namespace DnDotNet.Parser.Resources
{
	class ResourceFactory
	{
		private static List<IResource> resourceList = new List<IResource>();

		public static IResource CreateResource(string filename, MemoryStream resourceStream, string name, bool isSingleResource, bool isExternal, int langid, bool issatelliteresource, AssemblyDefinition ad, FrameworkVersion framework)
		{
            resourceList.Clear();

			bool isWPFResource = false;
			if(ad != null)
			{
				// Example: "MyApp.Form1.resources" looks up type "MyApp.Form1"; a match whose base
				// type is not System.Object marks the resource as WPF-related.
				string clazzname = Path.GetFileNameWithoutExtension(name);
				TypeDefinition td = ad.MainModule.GetType(clazzname);
				isWPFResource = td != null && td.BaseType != null && td.BaseType.FullName != "System.Object";
			}

			string ext = Path.GetExtension(name);
			if (ext == null) throw new Exception(filename + " has no extension.");
			ext = ext.ToLower();
			bool isXml = (ext.Equals(".resx") || ext.Equals(".resw"));
			bool isReadable = isXml || ext.Equals(".resources");
			// For a resource inside an assembly, anything but .resx, .resw or .resources is kept
			// as opaque bytes.
			if (!isSingleResource && !isReadable)
			{
				return new BinaryResource(name, resourceStream, langid);
			}

			FrameworkVersion version = framework;
			// Only a standalone .resources file gets its framework version from the file itself;
			// other inputs keep the caller's version.
			if ((filename == null ? "" : Path.GetExtension(filename).ToLower()).Equals(".resources"))
			{
				version = DotNetHelper.PrepareFrameworkForResource(filename);
			}

			BaseResourceReader reader = null;
			try
			{
				if (isXml)
				{
					if (!isSingleResource)
					{
						GlobalParseData.Singleton().AppTools.WriteLog(string.Format(Messages.InfoMsgUncompileResxFile, name), ATLogType.Information);
						return new BinaryResource(name, resourceStream, langid);
					}
					reader = new ResourceReaderWriter.ResXReader(filename, resourceStream);
				}
				else
				{
					reader = new ResourceReaderWriter.ResourcesReader(resourceStream, version.Version);
				}
			}
			catch (System.ArgumentException)
			{
				// An ArgumentException is rethrown only for a standalone XML file; otherwise it is
				// swallowed and reader stays null.
				if (isSingleResource && isXml)
				{
					// no binary Xml files, please
					throw;
				}
			}
			catch (InvalidOperationException)
			{
				// Callers must handle a null result here.
				DotNetLog.Error("MemoryStream is invalid", true);
				return null;
			}

			// Satellites are returned before any content scan, so their entries never affect the
			// type chosen.
			if (issatelliteresource)
			{
				return new SatelliteResource(reader, name);
			}

			bool retest4BamlData = false;
			bool retest4XamlData = false;

			IDictionaryEnumerator en = reader.GetResourceEnumerator();
			// Counts values whose type name is Size or Point, taken from the wrapped type name
			// when the value is an IDotNetObject.
			int UnknownWinForms = 0;
            while (en.MoveNext())
			{
				string key = en.Key.ToString();
				if(key.EndsWith(".baml"))
				{
					retest4BamlData = true;
				}
                var obj = en.Value as IDotNetObject;
                // Once a .baml key is seen, the flag stays set and later .xaml keys are no longer
                // examined.
                if (retest4BamlData == false && key.EndsWith(".xaml"))
				{
                    if (en.Value is MemoryStream)
                    {
                        retest4XamlData = true;
                    }
                    else if (obj != null)
                    {
                        DotNetLog.Check("TODO# obj != null && obj.GetTypeName() || en.Value is MemoryStream");
                    }
				}

                if (en.Value != null)
                {
                    string dataTypeName = obj != null ? obj.GetTypeName() : en.Value.GetType().Name;
                    if (dataTypeName == "Size" || dataTypeName == "Point")
                    {
                        UnknownWinForms++;
                    }
                }

                // The first WinForms designer key ends the scan; if a BAML or XAML marker appeared
                // earlier in the enumeration, it throws instead of returning a form resource.
                if (key == ">>$this.Type" || key == "$this.Name" || key == "$this.DisplayName")
                {
                    if (retest4BamlData || retest4XamlData)
                    {
                        throw new Exception("Invalid Baml Resource (must not contain WinForm data)");
                    }

                    return new WFFormResource(name, reader, isSingleResource, isExternal, false, langid);
                }

                if (en.Value is byte[])
				{
					byte[] data = en.Value as byte[];
					// Length > 4 ensures that all five signature bytes exist before they are
					// indexed.
					if (data.Length > 4 && data[0] == 0x54 && data[1] == 0x50 && data[2] == 0x46 && data[3] == 0x30 && data[4] == 0x6)
					{
						if (retest4BamlData || retest4XamlData)
						{
							throw new Exception("Invalid Baml Resource (must not contain Delphi .NET data)");
						}

						return new DelphiResource(name);
					}

				}

			}
			// After a full scan, BAML takes precedence, then XAML, then a WPF-related class with
			// Size or Point values, and finally a string table.
			if (retest4BamlData)
			{
				return new BamlResourceContainer(reader, filename, langid, ad, framework);
			}
			if (retest4XamlData)
			{
				return new XamlResourceContainer(filename, langid);
			}
			if (isWPFResource && UnknownWinForms > 0)
			{
				return new WFFormResource(name, reader, isSingleResource, isExternal, true, langid);
			}
			return new WFStringTableResource(reader, name, isSingleResource, langid);
		}

		public static List<IResource> getResourceList()
		{
			return resourceList;
		}

		public static IResource CreateMainResource(string fileName)
		{
			string ext = Path.GetExtension(fileName);
			if (ext == null) throw new ArgumentException(fileName + " has no extension.");
			ext = ext.ToLower();
			if (ext == ".dll" || ext == ".exe")
			{
				return new AssemblyResource(fileName);
			}
			bool isXml = (ext == ".resx" || ext == ".resw");
			bool isReadable = isXml || ext == ".resources";
			if (!isReadable)
			{
				return null;
			}
			using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
			{
				byte[] data = new byte[stream.Length];
				stream.Read(data, 0, (int)stream.Length);
				using (MemoryStream ms = new MemoryStream(data))
				{
					// isXml doubles as isSingleResource, so a standalone .resources file is passed
					// as not single, with language id 0 and no assembly, which skips the WPF type
					// check.
					return CreateResource(fileName, ms, "SingleResourceFile" + ext, isXml, false, 0, false, null, new FrameworkVersion());
				}
			}
		}

		public static bool IsAssemblyResource(string filename)
		{
			if (!File.Exists(filename))
			{
				// A missing file is logged and counts as not an assembly.
				DotNetLog.Error(string.Format("File does not exist {0}", filename), true);
				return false;
			}
			return filename.EndsWith(".dll", StringComparison.InvariantCultureIgnoreCase) || filename.EndsWith(".exe", StringComparison.InvariantCultureIgnoreCase);
		}

		public static bool IsTargetSatelliteAssembly(string filename, enmParsingTypes action)
		{
			if(!File.Exists(filename))
			{
				// A missing target is logged only for the FromPassolo direction.
				if(action == enmParsingTypes.FromPassolo)
				{
					DotNetLog.Error(string.Format("File does not exist {0}", filename), true);
				}
				return false;
			}
			// The suffix test is case-sensitive: "App.resources.dll" matches, "App.Resources.dll"
			// does not.
			return filename.EndsWith("resources.dll") || filename.EndsWith("resources-sim.dll");
		}
	}
}
