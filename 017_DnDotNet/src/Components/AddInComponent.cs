using System.Windows.Forms;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using DnDotNet.ReflectionHelper;
using DotNetSetup;

namespace DnDotNet.Components
{
	/// <summary>
	/// The add-in's entry: registers the .NET resource parser with the host, hands the host objects to
	/// the parse state every component reads (GlobalParseData), and opens the settings dialog (041).
	/// </summary>
	public class AddInComponent : AddIn
	{
		public override int Initialize(CPAIInit init, CPAIApplicationTools apptools, CPAIAddIn addin)
		{
			init.Ident = "DnDotNet";
			init.Name = ".NET Resource Parser";
			init.Type = AddinType.ADN_PARSER;
			init.ReferFile = "DnDotNet.dll";
			init.InfoText = "Parses .resx, .resw and .resources files and .NET assemblies and writes translated targets.";
			init.Style = enmPAIStyle.StyleCanBeDisabled;

			GlobalParseData gp = GlobalParseData.Singleton();
			gp.AppTools = apptools;
			gp.AddIn = addin;
			return 0;
		}

		/// <summary>The text of the parser's own error code (GlobalParseData.LogError): the message it stored.</summary>
		public override int GetErrorText(long err, ref string text)
		{
			if ((uint)err == 0x8004012D && GlobalParseData.Singleton().Error != null)
			{
				text = GlobalParseData.Singleton().Error;
				return 0;
			}
			return base.GetErrorText(err, ref text);
		}

		public override int Setup()
		{
			using (SetupForm form = new SetupForm(ApplicationTools, PAIAddIn))
			{
				form.ShowDialog();
			}
			return 0;
		}
	}
}
