/*
 * Base class for parser components. Each host interface call goes through an explicit
 * implementation to a public virtual method whose default does nothing and returns 0. An add-in
 * subclass overrides only what it supports, and because ComponentLoader lists the public methods
 * the subclass declares, the host can tell overridden methods from defaults.
 */
using Pass.AddIn.Core;
using System.Windows.Forms;

namespace Pass.AddIn.Framework
{
	/// <summary>
	/// Abstract Parser Component
	/// </summary>
	public abstract class Parser : AddInComponentWithInstance, IPAINetParser
	{
		public virtual int EditCustomFileOptions(CPAIFileOptions[] fileOptions, int select)
		{
			return (0);
		}

		public virtual int GetCustomParserData(ref CPAICustomParserData parserData)
		{
			return (0);
		}

		public virtual int GetTargetPathRule (int index, ref string name, ref string desc, ref string path)
		{
			return (0);
		}

		public virtual long ParseFile(string filename, enmParsingTypes action, CPAICustomFile customFile)
		{
			return (0);
		}

		public virtual int QueryTargetPath (string par, string projectpath, string srcpath, int langid, ref string result)
		{
			return (0);
		}


		/// <summary>
		/// Explicit implementations are not public, so reflection's public search skips them and
		/// only the virtual methods can appear in an add-in's implementation list.
		/// </summary>
		int IPAINetParser.GetCustomParserData(ref CPAICustomParserData parserData)
		{
			return (GetCustomParserData(ref parserData));
		}

		int IPAINetParser.EditCustomFileOptions(CPAIFileOptions[] fileOptions, int select)
		{
			return (EditCustomFileOptions(fileOptions, select));
		}

		int IPAINetParser.EditCustomRscOptions(CPAIResource[] resources)
		{
			return EditCustomRscOptions(resources);
		}

		int IPAINetParser.GetTargetPathRule(int index, ref string name, ref string desc, ref string path)
		{
			return (GetTargetPathRule(index, ref name, ref desc, ref path));
		}

		int IPAINetParser.QueryTargetPath(string par, string projectpath, string srcpath, int langid, ref string result)
		{
			return (QueryTargetPath(par, projectpath, srcpath, langid, ref result));
		}

		public virtual int EditCustomRscOptions(CPAIResource[] resources)
		{
			return (0);
		}

	}
}
