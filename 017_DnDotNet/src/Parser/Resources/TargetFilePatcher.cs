/*
 * Rewrites a generated ResX target file so that its header and core assembly references match the
 * framework version named in the source file's reader entry. PatchTargetFile reads that version
 * and returns early when it is 4.0 or when any expected marker is missing. Otherwise it replaces
 * everything up to the 4.0 header end with the matching older header and rewrites the remaining
 * lines, in the encoding detected from the source's byte order mark.
 */
using System.IO;
using System.Text;

using ReflectionHelper;

namespace DnDotNet.Parser.Resources
{
  public class TargetFilePatcher
  {
    public static void PatchTargetFile( string sourcefile, string targetfile )
    {

      // The encoding is taken from a separate stream on the source, so the byte order mark found
      // by GetEncodingType decides the output encoding.
      StreamReader sr = new StreamReader( sourcefile );
      Encoding outencoding;
      using(FileStream fs = new FileStream( sourcefile, FileMode.Open, FileAccess.Read ))
      {
        outencoding = GetEncodingType( fs );
      }
      string sourcecontent = sr.ReadToEnd();
      sr.Close();

      // Find the reader entry in the source file
      string startofstring = "<resheader name=\"reader\">\r\n";
      int posstart = sourcecontent.IndexOf(startofstring );

      if(posstart < 0 )
        return;

      // Only the 200 characters after the reader entry are searched for the reader type and
      // version.
      string readerstring = sourcecontent.Substring( posstart, 200 );

      startofstring = "<value>System.Resources.ResXResourceReader, System.Windows.Forms, Version=";
      posstart = readerstring.IndexOf( startofstring );
      if(posstart < 0 )
        return;

      string version = readerstring.Substring( posstart + startofstring.Length, 20 );
      posstart = version.IndexOf( ',' );
      if(posstart < 0 )
        return;
      
      version = version.Substring( 0, posstart );
      
      DotNetCoreSupport.Common.DotNetVersion sourceframework = DotNetVersionInfo.GetFrameworkType( version );
      // No patching needed
      if(sourceframework == DotNetCoreSupport.Common.DotNetVersion.Framework40)
        return;

      // Replace the start of the target file
      startofstring = ResXHeaders.ResX40HeaderEnd;
      StreamReader targetsr = new StreamReader( targetfile );
      string targetcontent = targetsr.ReadToEnd();
      targetsr.Close();
      // If the target lacks the 4.0 header end marker, it is left unchanged.
      int postargetstart = targetcontent.IndexOf( startofstring );

      if(postargetstart < 0)
        return;

      // Versions 1.0 and 1.1 get their own headers; every other version other than 4.0 gets the
      // 2.0 header.
      string newheader;
      switch(sourceframework)
      {
        case DotNetCoreSupport.Common.DotNetVersion.Framework10:
          newheader = ResXHeaders.ResX10Header;
          break;
        case DotNetCoreSupport.Common.DotNetVersion.Framework11:
          newheader = ResXHeaders.ResX11Header;
          break;
        default:
          newheader = ResXHeaders.ResX20Header;
          break;
      }
      // Overwrites the target file rather than appending, using the source's encoding.
      StreamWriter sw = new StreamWriter( targetfile, false, outencoding );

      sw.Write( newheader );
      sw.WriteLine( "" );
      // Skip the old header and copy the rest of the file
      StreamReader ssr = new StreamReader( new System.IO.MemoryStream( System.Text.Encoding.UTF8.GetBytes( targetcontent.Substring( postargetstart + startofstring.Length + 2) ) ) );

      // The rest of the target, starting 2 characters past the header end marker, is read back
      // line by line from a UTF-8 copy and rewritten below.
      while( !ssr.EndOfStream )
      {
        targetcontent = ssr.ReadLine();
        if( targetcontent.StartsWith( "  <assembly alias=\"" ) && targetcontent.Contains(", Version=4.0.0.0, ") )
        {
          if( targetcontent.StartsWith( "  <assembly alias=\"mscorlib\"" )
              || targetcontent.StartsWith( "  <assembly alias=\"System.Windows.Forms\"" )
              || targetcontent.StartsWith( "  <assembly alias=\"System.Drawing\"" ) )
          {
            if( sourceframework != DotNetCoreSupport.Common.DotNetVersion.Framework10 )
            {
              if( sourceframework == DotNetCoreSupport.Common.DotNetVersion.Framework11 )
                sw.WriteLine( targetcontent.Replace( ", Version=4.0.0.0, ", ResXHeaders.Net11Version ) );
              else
                sw.WriteLine( targetcontent.Replace( ", Version=4.0.0.0, ", ResXHeaders.Net20Version ) );
            }
          }
          else
            sw.WriteLine( targetcontent );
        }
        else
        {
          // For 1.0 and 1.1 the xml:space="preserve" attribute is removed; later versions keep it.
          if( targetcontent.Contains( "xml:space=\"preserve\"" ) )
          {
            switch(sourceframework)
            {
              case DotNetCoreSupport.Common.DotNetVersion.Framework10:
                sw.WriteLine( targetcontent.Replace( " xml:space=\"preserve\"", "" ) );
                break;
              case DotNetCoreSupport.Common.DotNetVersion.Framework11:
                sw.WriteLine( targetcontent.Replace( " xml:space=\"preserve\"", "" ) );
                break;
              default:
                sw.WriteLine( targetcontent );
                break;
            }
          }
          else
            sw.WriteLine( targetcontent );
        }
      }

      sw.Close();
    }

    /// <summary>
    /// Checks for a byte order mark: FE FF gives big-endian UTF-16, FF FE little-endian UTF-16, and
    /// EF BB BF UTF-8 with a BOM. Any other start gives UTF-8 without a BOM, and files shorter than
    /// 3 bytes use Encoding.Default.
    /// </summary>
    private static Encoding GetEncodingType( FileStream filestream )
    {
      if( filestream.Length < 3 )
        return Encoding.Default;

      // Disposing the BinaryReader also closes the passed FileStream; the caller's using block
      // then disposes it again, which FileStream permits.
      using( BinaryReader binaryReader = new BinaryReader( filestream, Encoding.Default ) )
      {
        byte[] firstBytes = binaryReader.ReadBytes( 3 );

        if( ( firstBytes[0] == 0xFE ) && ( firstBytes[1] == 0xFF ) )
          return Encoding.BigEndianUnicode;
        if( ( firstBytes[0] == 0xFF ) && ( firstBytes[1] == 0xFE ) )
          return Encoding.Unicode;
        if( ( firstBytes[0] == 0xEF ) && ( firstBytes[1] == 0xBB ) && ( firstBytes[2] == 0xBF ) )
          return new UTF8Encoding( true );
      }

      return new UTF8Encoding( false );
    }
  }
}
