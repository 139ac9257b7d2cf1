/*
 * Loads a XAML resource into an XmlDocument, builds a XamlDom over it with a Silverlight assembly
 * resolver shared across calls, runs the localization walk that may rewrite strings in place, and
 * optionally serializes the changed document.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;


using Mono.Cecil;

namespace Pass.Silverlight
{
	class XamlParser
	{
		private AssemblyDefinition _assembly;
		private IAssemblyResolver _resolver;
		private bool _writeTranslation;
		private string _filename;

		public XamlParser(AssemblyDefinition assembly, string filename, bool writeTranslation)
		{
			_assembly = assembly;
			_writeTranslation = writeTranslation;
			_filename = filename;

			_resolver = new SilverlightAssemblyResolver(filename);
		}

		public Stream ParseResource(XamlResource resource, ParseStringHandler callback)
		{
			Stream stream = null;

			XmlDocument doc = new XmlDocument();
			// No external resources are fetched; PreserveWhitespace keeps the layout for the
			// rewritten output.
			doc.XmlResolver = null;
			doc.PreserveWhitespace = true;
			doc.Load(resource.Data);

			XamlDom dom = new XamlDom(doc, _assembly, _resolver);

			XamlDomLocalization localization = new XamlDomLocalization(callback);
			localization.Traverse(dom.RootObject);

			// Returns null unless writeTranslation was set; after writing, the MemoryStream's
			// Position is left at its end.
			if (_writeTranslation)
			{
				stream = new MemoryStream();
				XmlWriter writer = new XmlTextWriter(stream, Encoding.UTF8);
				doc.WriteContentTo(writer);
				writer.Flush();
			}

			return stream;
		}
		
		/// <summary>
		/// Passes through the resolver's record of failed assemblies, kept across every resource
		/// parsed with this instance.
		/// </summary>
		public Dictionary<string, bool> GetFailedAssemblyList()
		{
			return (_resolver as SilverlightAssemblyResolver).GetFailedAssemblyList();
		}
	}
}
