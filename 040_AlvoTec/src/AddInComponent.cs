/*
 * Registers the add-in with the host and resolves one assembly it depends on. Initialize stores
 * the host's application tools and add-in objects in static properties, which other classes read;
 * AddInSettings, for example, uses AddIn to find its data folder. It then fills in the add-in
 * description, declines to load in the designer edition, and hooks an assembly resolver. Setup
 * loads the saved settings into a SetupForm and writes them back.
 */
using System;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using Garletor.FileTypeSupport.Framework.Integration;
using System.Windows.Forms;
using System.IO;
using DnGroupShareExportTool;

namespace AlvoTec
{
	internal class AddInComponent : AddIn
	{
		public static CPAIApplicationTools AppTools { get; private set; }

		public static CPAIAddIn AddIn { get; private set; }

		public override int Initialize(CPAIInit init, CPAIApplicationTools apptools, CPAIAddIn addin)
		{
			// These statics stay null until Initialize runs, so any settings load or save before
			// then fails on the null AddIn.
			AddInComponent.AppTools = apptools;
			AddInComponent.AddIn = addin;

			init.Name = Resources.strAddInName;
			init.Type = AddinType.eIAT_Filefilter;
			init.Ident = "SDLXLIFF Export/Import";
			init.InfoText = Resources.strAddInInfo;
			init.Style = enmPAIStyle.PAISTYLE_EXTERNAL;

			// The edition check comes before the resolver is hooked, so a declined load never
			// subscribes to AssemblyResolve.
			object prop = apptools.GetProperty(ATProperties.ApplicationTypeNET);
			if (prop != null)
			{
				if ((PassoloEdition)prop == PassoloEdition.DesignerEdition)
				{
					return -2147221384;  // no error but addin will not be loaded
				}
			}

			AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(ResolveAssembliesHandler);

			return 0;
		}

		private System.Reflection.Assembly ResolveAssembliesHandler(object sender, ResolveEventArgs args)
		{
			string dll_name;
			// Example: a request for "DnGroupShareExportTool, Version=..., Culture=neutral" is cut
			// at the first comma to give "DnGroupShareExportTool.dll". Any other name, and any
			// exception, makes the handler return null.
			if (args.Name.IndexOf(",") > 0)
				dll_name = args.Name.Substring(0, args.Name.IndexOf(",")) + ".dll";
			else
				dll_name = args.Name + ".dll";
			try
			{
				string extn_path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
				if ((dll_name == "DnGroupShareExportTool.dll"))
				{
					// The path is relative to this assembly's folder, so the tool is looked for in
					// a sibling DnGroupShareExportTool folder one level up.
					string assembly_path = System.IO.Path.Combine(extn_path, @"..\DnGroupShareExportTool\DnGroupShareExportTool.dll");
					System.Reflection.AssemblyName asmb_name = System.Reflection.AssemblyName.GetAssemblyName(assembly_path);
					return System.Reflection.Assembly.Load(asmb_name);
				}
			}
			catch (Exception)
			{ }
			return null;
		}

		/// <summary>
		/// A null lease gives this remoted object an unlimited lifetime.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}
		public static void DoSetup()
		{

		}
		public override int Setup()
		{
			SetupForm sf = new SetupForm();
			AddInSettings filter = new AddInSettings();

			filter.Load();
			sf.SetFilter(filter);

			// Edited values are copied back and saved only on OK, so Cancel leaves the settings
			// file unchanged.
			if (sf.ShowDialog() == DialogResult.OK)
			{
				sf.GetFilter(filter);
				filter.Save();
			}

			return 0;
		}
		public override int GetErrorText(long err, ref string text)
		{
			// The text is set before the base call, so the base implementation receives "Import
			// failed" for every error code.
			text = "Import failed";
			return base.GetErrorText(err, ref text);
		}
	}
}
