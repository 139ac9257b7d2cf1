namespace DnDotNet.Components
{
	using System;
	using System.Runtime.InteropServices;
	using Pass.AddIn.Core;
	using Pass.AddIn.Framework;
	using DnDotNet.Properties;
	using DnDotNet.ReflectionHelper;
	using System.IO;

	/// <summary>
	/// <seealso cref="Pass.AddIn.Framework.Parser"/>
	/// Add-Ins are implemented as COM components using the Component Object Model (COM) to define its binary interface. 
	/// Add-In developers must export the IParser interface to identify the component as an Add-In interface (IParser). 
	/// The Client (i.e. PassMaker Engine) need not know which programming language Add-In developers used to implement the behavior 
	/// of the component's interface. In fact, the Client can use the component without knowing the implementation language.
	/// </summary>
	public class ParserComponent : Parser
	{
		#region IParser Members

		/// <summary>
		/// @see Pass.AddIn.Framework.Parser
		/// </summary>
		/// <param name="parserData"></param>
		/// <returns></returns>
		public override int GetCustomParserData(ref CPAICustomParserData parserData)
		{
			// The extension list is semicolon-separated with no dots; assemblies are listed
			// because satellite resources can be read from compiled dll and exe files.
			parserData.FileExt = "resx;resw;resources;dll;exe";
			parserData.FileDesc = "DotNet Resource Files";
			parserData.Flags = 2;
			return 0;
		}

		/// <summary>
		/// @see Pass.AddIn.Framework.Parser
		/// </summary>
		/// <param name="index"></param>
		/// <param name="name"></param>
		/// <param name="desc"></param>
		/// <param name="path"></param>
		/// <returns></returns>
		public override int GetTargetPathRule(int index, ref string name, ref string desc, ref string path)
		{
			// The host enumerates rules by calling with increasing index until a negative result;
			// any new rule must keep the indices contiguous from 0.
			switch (index)
			{
				case 0:
					path = "<SrcDir>|\\<LangRgnCode>|\\<SrcTitle>.resources.dll";
					name = ResData.SLAssemblyRule;
					desc = ResData.SLAssemblyRuleDesc;
					break;
				case 1:
					path = "<SrcDir>\\..\\|\\<LangRgnCode>|\\<SrcTitle>.dll";
					name = ResData.SLSatelliteAssemblyRule;
					desc = ResData.SLSatelliteAssemblyRuleDesc;
					break;
				case 2:
					// This rule delegates the target name to the add-in, so the host calls
					// QueryTargetPath to build it.
					path = "<SrcDir>||\\<QueryAddIn>";
					name = ResData.SLResxRule;
					desc = ResData.SLResXRuleDesc;
					break;
				case 3:
					path = "<SrcDir>|\\..\\<LangRgnCode>|\\<SrcName>";
					name = ResData.SLReswRule;
					desc = ResData.SLReswRuleDesc;
					break;
				default:
					return -1;
			}
			return 0;
		}

		/// <summary>
		/// @see Pass.AddIn.Framework.Parser
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="action"></param>
		/// <param name="customFile"></param>
		/// <returns></returns>
		public override long ParseFile(string fileName, enmParsingTypes action, CPAICustomFile customFile)
		{
			return DnDotNet.Parser.WFParser.ParserAppDomain.ParseDotNetFile(fileName, action, customFile);
		}

		/// <summary>
		/// @see Pass.AddIn.Framework.Parser
		/// </summary>
		/// <param name="par"></param>
		/// <param name="projectpath"></param>
		/// <param name="srcpath"></param>
		/// <param name="langid"></param>
		/// <param name="result"></param>
		/// <returns></returns>
		public override int QueryTargetPath(string par, string projectpath, string srcpath, int langid, ref string result)
		{
			var filename = System.IO.Path.GetFileName(srcpath);
			var directory = System.IO.Path.GetDirectoryName(srcpath);
			var ext = System.IO.Path.GetExtension(filename);
			filename = System.IO.Path.GetFileNameWithoutExtension(filename);
			// A second extension survives only for names like "Form1.de.resx"; "Form1.resx" yields
			// an empty refExt and skips the language test.
			var refExt = System.IO.Path.GetExtension(filename);
			try
			{
				if (!string.IsNullOrEmpty(refExt))
				{
					// Only a suffix the host recognises as a language code is stripped, so
					// "Form1.de.resx" becomes "Form1" while "My.Form.resx" keeps "My.Form".
					if (GlobalParseData.Singleton().AppTools.GetLangID(refExt.Substring(1), LanguageCodeTypes.LCT_DEFAULT_HTML) != 0)
					{
						//localized filesname containing two .
						filename = System.IO.Path.GetFileNameWithoutExtension(filename);
					}
				}
			}
			catch {} //tolerate errors here silently
			// Example: srcpath "C:\p\Form1.de.resx" with a French langid gives "Form1.fr.resx" if
			// the host's code for that language is "fr"; the directory is dropped.
			var code = GlobalParseData.Singleton().AppTools.GetLangCode(langid, LanguageCodeTypes.LCT_DEFAULT_HTML);
			result = filename + "." + code + ext;
			return 0;
		}
		#endregion
	}
}//end namespace DnDotNet.Components
