/*
 * Builds a Frame and loads its Source by finding the referenced page's BAML in the main assembly,
 * then building it as the frame's content. Other value properties use the base behavior.
 */
using System;
using System.Windows.Controls;
using System.IO;

namespace Pass.BamlParser
{
  class FrameBuilder : ClrObjectBuilder
  {
    public FrameBuilder(BamlElement element, object parent, ClrObjectBuilder parentBuilder): base(element, parent, parentBuilder)
    {
    }

    protected override void SetValueProperty(BamlProperty property)
    {
      if (property.PropertyDeclaration.Name == "Source")
      {
        string val = property.Value.ToString();
        // Every "xaml" in the path becomes "baml" and backslashes become slashes, so
        // Pages\Start.xaml turns into "Pages/Start.baml".
        val = val.Replace("xaml", "baml");
        val = val.Replace("\\", "/");
        Parse(val);
      }
      else
      {
        base.SetValueProperty(property);
      }
    }

    private void Parse(string bamlLocation)
    {
      string src = Location.ToString();
			// The path is resolved against the folder of Location. For example, Location
			// "views/Main.baml" with "Pages/Start.baml" gives "views/Pages/Start.baml". When
			// Location has no slash after its first character, the path is used on its own.
			int index = src.LastIndexOf("/");
			if (index > 0)
			{
				src = src.Substring(0, index + 1);
				src += bamlLocation;

			}
			else
			{
				src = bamlLocation;
			}
      src = src.Trim('/');

      BamlAssemblyReader assemblyReader = new BamlAssemblyReader(App.BamlHelper.BamlAssemblyManager.GetMainAssembly());
      foreach (BamlStream stream in assemblyReader.BamlStreams)
      {
				// Matching is a case-insensitive substring test. Every matching stream is built
				// and assigned in turn, so the last match becomes Content.
				if (stream.ResourceLocation.ToString().ToLower().Contains(src.ToLower()))
        {
			    IWpfParser parser = ParserFactory.GetParser(stream.Stream, SupportedFormats.Baml);
					ClrObjectBuilder rootContainerBuilder = RequestObjectBuilder(parser.RootElement, null, true);
					(Instance as Frame).Content= rootContainerBuilder.BuildObject();
        }
      }
    }
  }
}
