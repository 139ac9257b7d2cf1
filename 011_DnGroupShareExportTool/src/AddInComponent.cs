/*
 * Registers the add-in with the host and keeps what the host hands over. Initialize stores the
 * application tools and add-in handle in static properties and fills in the identification fields.
 * It then loads settings from the add-in's data folder and checks the license flag. Setup opens
 * the servers dialog. The static properties can be read without an instance, but they stay null
 * until Initialize has run.
 */
using DnGroupShareExportTool.UI;
using Pass.AddIn.Core;
using PassLib;
using System;
using System.Collections.Generic;

namespace DnGroupShareExportTool
{
	internal class AddInComponent : Pass.AddIn.Framework.AddIn
	{
		public static CPAIApplicationTools AppTools
		{
			get;
			private set;
		}

		public static CPAIAddIn AddIn
		{
			get;
			private set;
		}

		public static Settings GroupShareSettings
		{
			get;
			private set;
		}

		public static List<Session> sessions = new List<Session>();

		public override int Initialize(CPAIInit init, CPAIApplicationTools apptools, CPAIAddIn addin)
		{
			AppTools = apptools;
			AddIn = addin;
			init.Ident = "GroupShareExportTool";
			init.InfoText = GroupShareExportToolResources.AddInDescription;
			init.Name = GroupShareExportToolResources.AddInName;
			init.Type = AddinType.Export;
			init.Style = enmPAIStyle.Config;
			// Settings are read before the license check, so they are loaded even when Initialize
			// goes on to return the failure code.
			GroupShareSettings = new Settings(AddIn.GetDataFolder());
			GroupShareSettings.loadSettings();
			// A licensed property of zero makes Initialize return the nonzero code below instead
			// of 0.
			if ((int)apptools.GetProperty(ATProperties.AddInLicensed) == 0)
			{
				return -2147221384;
			}
			return 0;
		}

		private System.Reflection.Assembly ResolveBinaryEventHandler(object sender, ResolveEventArgs args)
		{
			System.Reflection.Assembly result = null;
			string text = string.Empty;
			try
			{
				if (args.Name.IndexOf(",") > 0)
				{
					text = args.Name.Substring(0, args.Name.IndexOf(",")) + ".dll";
				}
				else
				{
					text = args.Name + ".dll";
				}
				string currentDirectory = System.IO.Directory.GetCurrentDirectory();
				// The path is relative to the current directory. Any load failure is swallowed,
				// and null is returned.
				result = System.Reflection.Assembly.LoadFrom(currentDirectory + "\\System\\DnGroupShareExportTool\\" + text);
			}
			catch (Exception)
			{
			}
			return result;
		}

		public static void DoSetup()
		{
		}

		public override int Setup()
		{
			ServersForm serversForm = new ServersForm();
			serversForm.ShowDialog();
			return 0;
		}

		public override int OnMacroMessage(string command, int lPar, string strPar)
		{
			// Points PlProfile at settings.dat in the data folder. The command and its parameters
			// are not read.
			PlProfile.SetProfileName(AddIn.GetDataFolder() + "\\settings.dat", PlProfile.ProfileType.Key);
			return 0;
		}
	}
}
