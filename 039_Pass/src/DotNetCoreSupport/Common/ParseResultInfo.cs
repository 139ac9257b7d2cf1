/*
 * Carries the outcome of a parse: the element tree, the resource tree, the root type, and whether
 * a UID was missing and for which type.
 */
using System.Resources;

namespace DotNetCoreSupport.Common
{
	public struct ParseResultInfo
	{
		public bool MissingUID { get; private set; }

		public string MissingUIDType { get; private set; }

		public ElementRootType RootType { get; private set; }

		public IResourceTree ResourceTree { get; private set; }

		public IBamlElement ParseTree { get; private set; }

		/// <summary>
		/// Emptiness depends only on the parse tree, so a result with a resource tree but no parse
		/// tree still counts as null.
		/// </summary>
		public bool IsNull => ParseTree == null;

		public ParseResultInfo(ElementRootType rootType = ElementRootType.Unknown)
		{
			ParseTree = null;
			ResourceTree = null;
			RootType = rootType;
			MissingUIDType = "";
			MissingUID = false;
		}

		public ParseResultInfo(IBamlElement parseTree, IResourceTree resourceTree, ElementRootType rootType, string missingUIDType, bool missingUID)
		{
			ParseTree = parseTree;
			ResourceTree = resourceTree;
			RootType = rootType;
			MissingUIDType = missingUIDType;
			MissingUID = missingUID;
		}
	}
}
