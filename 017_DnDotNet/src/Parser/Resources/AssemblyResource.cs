using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Mono.Cecil;
using Pass.AddIn.Core;
using DotNetCoreSupport.Common;
using DnDotNet.ReflectionHelper;
using DnDotNet.Parser.WPFParser;
using ReflectionHelper;
using TargetBuildLib;
using DnDotNet.ProblemReport;

namespace DnDotNet.Parser.Resources
{
	/// <summary>
	/// A .NET assembly (.dll/.exe) as one resource: every embedded .resources/.resx entry becomes one
	/// contained resource (form, string table, BAML, binary); a Silverlight assembly is handed to 018
	/// as one XAML container. The target is rebuilt through 035's TargetBuilder.
	/// </summary>
	public class AssemblyResource : IResource
	{
		private readonly List<IResource> _Resources = new List<IResource>();
		private FrameworkVersion _Framework = new FrameworkVersion();

		public string FileName { get; private set; }
		public string Name { get; private set; }
		public string FullName { get; private set; }
		public int LangId { get; private set; }

		public AssemblyResource(string fileName)
		{
			FileName = fileName;
			Name = Path.GetFileName(fileName);
			FullName = Name;
		}

		public ICollection<IResource> GetResources()
		{
			return _Resources;
		}

		public long Parse()
		{
			GlobalParseData gp = GlobalParseData.Singleton();
			ParseInfoCollector pic = gp.ParseInfos;
			_Resources.Clear();

			AssemblyDefinition ad = AssemblyDefinition.ReadAssembly(FileName);
			FullName = ad.Name.FullName;

			// Silverlight assemblies reference the 2.0.5.0 core; 018 parses them itself.
			foreach (AssemblyNameReference r in ad.MainModule.AssemblyReferences)
			{
				if (r.Version != null && r.Version.ToString() == "2.0.5.0" && (r.Name == "mscorlib" || r.Name == "System.Windows"))
				{
					gp.IsSilverLightAssembly = true;
				}
			}
			if (gp.IsSilverLightAssembly)
			{
				XamlResourceContainer xaml = new XamlResourceContainer(FileName, 0);
				_Resources.Add(xaml);
				return xaml.Parse();
			}

			_Framework = global::ReflectionHelper.DotNetHelper.PrepareFramework(FileName, BamlManager.GetInstance(), new FrameworkVersionStore(ad));
			pic.DotNetFrameworkVersion = _Framework.Version;
			pic.DotNetFrameworkText = ad.MainModule.RuntimeVersion;

			string culture = ad.Name.Culture;
			pic.IsSatelliteAssembly = !string.IsNullOrEmpty(culture);
			if (pic.IsSatelliteAssembly)
			{
				LangId = gp.AppTools.GetLangID(culture, LanguageCodeTypes.LCT_DEFAULT_HTML);
			}
			pic.SatelliteContractVersion = DotNetAssemblyManager().GetSatelliteContractVersion(ad);
			pic.PEKinds = ad.MainModule.Architecture == TargetArchitecture.I386 && (ad.MainModule.Attributes & ModuleAttributes.Required32Bit) != 0
				? PortableExecutableKinds.ILOnly | PortableExecutableKinds.Required32Bit : PortableExecutableKinds.ILOnly;
			pic.Machine = ad.MainModule.Architecture == TargetArchitecture.AMD64 ? ImageFileMachine.AMD64 : ImageFileMachine.I386;

			// Signed: strong name present and the image carries its signature; delay-signed: key only.
			if (!ad.Name.HasPublicKey)
			{
				pic.SetAssemblySignature(EnmAssemblySignature.NoAssembly);
			}
			else if ((ad.MainModule.Attributes & ModuleAttributes.StrongNameSigned) != 0)
			{
				pic.SetAssemblySignature(EnmAssemblySignature.SignedAssembly);
			}
			else
			{
				pic.SetAssemblySignature(EnmAssemblySignature.DelaySignedAssembly);
			}
			foreach (CustomAttribute ca in ad.CustomAttributes)
			{
				if (ca.AttributeType.Name == "AssemblyKeyFileAttribute" && ca.ConstructorArguments.Count == 1)
				{
					pic.KeyFileName = ca.ConstructorArguments[0].Value as string;
				}
			}

			foreach (Mono.Cecil.Resource r in ad.MainModule.Resources)
			{
				EmbeddedResource er = r as EmbeddedResource;
				if (er == null)
				{
					continue;
				}
				MemoryStream ms = new MemoryStream(er.GetResourceData());
				IResource res;
				try
				{
					res = ResourceFactory.CreateResource(FileName, ms, er.Name, false, false, LangId, false, ad, _Framework);
					if (res == null)
					{
						continue;
					}
					WFFormResource form = res as WFFormResource;
					if (form != null)
					{
						TypeDefinition td = ad.MainModule.GetType(Path.GetFileNameWithoutExtension(er.Name));
						if (td != null)
						{
							form.FindInitializeComponent(ad, td);
						}
					}
					res.Parse();
				}
				catch (Exception ex)
				{
					pic.AddExceptionLogEntry(ex, er.Name, "Parse");
					res = new WFFailedFormResource(er.Name, ex.Message);
				}
				_Resources.Add(res);
			}
			return 0;
		}

		private static global::ReflectionHelper.Assembly.AssemblyDefinitionManager DotNetAssemblyManager()
		{
			return global::ReflectionHelper.Assembly.DotNetAssemblyManager.Definitions;
		}

		public void UpdateResourceData(IResource satellite)
		{
		}

		public bool IsValidResource()
		{
			try
			{
				using (AssemblyDefinition.ReadAssembly(FileName))
				{
					return true;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		public bool ResourceContainsStrings()
		{
			foreach (IResource r in _Resources)
			{
				if (r.ResourceContainsStrings())
				{
					return true;
				}
			}
			return false;
		}

		public long ListContent()
		{
			if (_Resources.Count == 0)
			{
				Parse();
			}
			foreach (IResource r in _Resources)
			{
				r.ListContent();
			}
			return 0;
		}

		public long ToFromPassolo()
		{
			long result = 0;
			foreach (IResource r in _Resources)
			{
				long res = r.ToFromPassolo();
				if (res != 0)
				{
					result = res;
				}
			}
			return result;
		}

		public long Reduce()
		{
			foreach (IResource r in _Resources)
			{
				r.Reduce();
			}
			return 0;
		}

		/// <summary>
		/// Writes each contained resource into a temp build folder and hands the list to TargetBuilder,
		/// which writes the satellite (or the translated copy) of the assembly.
		/// </summary>
		public long GenerateTarget(string sourcefile, string targetfile)
		{
			GlobalParseData gp = GlobalParseData.Singleton();
			if (gp.IsSilverLightAssembly)
			{
				foreach (IResource r in _Resources)
				{
					r.GenerateTarget(sourcefile, targetfile);
				}
				return 0;
			}
			string tempfolder = gp.GetTempFolder(Path.GetDirectoryName(sourcefile));
			Directory.CreateDirectory(tempfolder);
			bool writeonlychanged = gp.ProjectSettings.IsWriteOnlyChanged;
			int target = (int)gp.CustomFile.GetProperty(unchecked((CustFileProperty)(-6)), 0);
			BuildData bd = new BuildData(sourcefile, targetfile, tempfolder, target, gp.ParseInfos.IsSatelliteAssembly, writeonlychanged);
			bd.SatelliteContractVersion = gp.ParseInfos.SatelliteContractVersion;
			bd.PEKinds = (uint)gp.ParseInfos.PEKinds;
			bd.Machine = (uint)gp.ParseInfos.Machine;
			int index = 0;
			foreach (IResource r in _Resources)
			{
				string resname = ResourceName(r);
				if (resname == null)
				{
					continue;
				}
				string file = "res" + (index++) + ".resources";
				r.GenerateTarget(null, Path.Combine(tempfolder, file));
				if (File.Exists(Path.Combine(tempfolder, file)))
				{
					bd.AddResource(resname, file, r is BinaryResource);
				}
			}
			BuildResult br = new TargetBuilder().BuildTargetAssembly(bd, _Framework.Version);
			if (br != null)
			{
				return gp.LogError(br.ExceptionMessage);
			}
			return 0;
		}

		private static string ResourceName(IResource r)
		{
			if (r is WFFormResource) return ((WFFormResource)r).Name;
			if (r is WFStringTableResource) return ((WFStringTableResource)r).Name;
			if (r is BinaryResource) return ((BinaryResource)r).Name;
			return null;
		}

		public bool GenerateReport(DnDotNet.ReportStreamWriter stream)
		{
			try
			{
				ReportVisitor rv = new ReportVisitor(stream, null);
				rv.WriteHeader(Name);
				rv.VisitAssemblyResource(this);
				return rv.Issues;
			}
			catch
			{
			}
			return true;
		}

		public void Accept(IVisitor visitor)
		{
			visitor.VisitAssemblyResource(this);
		}

		public bool IsModified()
		{
			return true;
		}

		public string GetResourceId()
		{
			return Name;
		}
	}
}
