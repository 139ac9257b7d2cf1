/*
 * Writes an HTML-style diagnostic report about a parsed .NET assembly and its resources to a
 * ReportStreamWriter, and raises the public Issues flag whenever a problem is written or detected.
 * Callers can write the header and the software details first. VisitAssemblyResource then prints
 * assembly-wide data from the global ParseInfoCollector and dispatches each contained resource to
 * its matching Visit method, where only the form and XAML container visitors produce output. The
 * resource dictionary given to the constructor lets VisitWFFormResource walk a form's inheritance
 * chain by resource name. Section and indentation state live in the stream, so the order of Write,
 * Indent and Undent calls decides the layout.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Resources;
using System.Reflection;
using ReflectionHelper;
using DnDotNet.ReflectionHelper;	// GlobalParseData
using DnDotNet.Tools;	// ReportGenerator
using ResourceReaderWriter;
using DnDotNet.WFControlModel;	// IWFProperty
using DraviRia;
using DnDotNet.ProblemReport;	// ReportStreamWriter

namespace DnDotNet.Parser.Resources
{
  // Output diagnostic information to stream
  public class ReportVisitor : IVisitor
  {
    /// <summary>
    /// Starts false and is only ever set to true, so after visiting it tells whether any problem
    /// was found; nothing resets it between visits.
    /// </summary>
    public bool Issues { get; private set; }

    /// <summary>
    /// Destination for every line of report output; this class never opens or closes it.
    /// </summary>
    private ReportStreamWriter _Stream;

    /// <summary>
    /// Resources keyed by resource name, used to follow a form's ParentName to its base form; when
    /// null, the inheritance path section is skipped entirely.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, IResource> _Resources;

    /// <summary>
    /// Controls the generation of HTML report config.
    /// </summary>
    private bool _GenerateOutput;

    public ReportVisitor( ReportStreamWriter stream, System.Collections.Generic.Dictionary<string, IResource> resources )
    {
      _Stream = stream;
      _Resources = resources;
      Issues = false;
      // Read once here, so a later change to the project setting does not affect this visitor;
      // only LogMissingTypes consults it.
      _GenerateOutput = GlobalParseData.Singleton().ProjectSettings.IsenableDReport;
    }

    /// <summary>
    /// Writes a titled block naming the parsed file and ends that section at once, so later output
    /// starts in a new section.
    /// </summary>
    public void WriteHeader( string filename )
    {
      ReportGenerator.WriteHeader( "Diagnostic Log", _Stream );
      _Stream.WriteLine( "" );
      _Stream.WriteLine( String.Format( "This file contains diagnostic information about parsing the Microsoft .NET file \"{0}\"", filename ) );
      _Stream.WriteLine( "" );
      _Stream.WriteSectionEnd();
    }

    /// <summary>
    /// Each dump has its own project setting, so both, either or neither may be written.
    /// </summary>
    public void ReportInstalledSoftware()
    {
      if( GlobalParseData.Singleton().ProjectSettings.Islogosdetails )
        Diagnostics.DumpOperatingSystemDetails( _Stream );

      if( GlobalParseData.Singleton().ProjectSettings.Isloginstalledsw )
        Diagnostics.DumpInstalledSoftwareToStream( _Stream );
    }

    /// <summary>
    /// A null exception writes nothing, and any exception thrown while formatting is swallowed, so
    /// reporting an error cannot itself throw.
    /// </summary>
    public void DumpException( System.Exception ex )
    {
      if( ex == null )
        return;
      try
      {
        _Stream.WriteSectionStart( HTMLHelper.TagPair( HTMLHelper.HTMLTag.FONTBAL, HTMLHelper.MakeLink( 3407 ), "Application Error Report" ) );
        _Stream.WriteLine( HTMLHelper.TagPair( HTMLHelper.HTMLTag.ITALIC, "Exception: " + ex.Message ) );
        // Only one level of inner exception is shown, and only when it exists and has a message.
        if( ex.InnerException != null && ex.InnerException.Message != null )
          _Stream.WriteLine( HTMLHelper.TagPair( HTMLHelper.HTMLTag.ITALIC, "InnerException Exception: " + ex.InnerException.Message ) );
        _Stream.WriteLine( HTMLHelper.TagPair( HTMLHelper.HTMLTag.ITALIC, ex.StackTrace ) );
      }
      catch
      {
      }
    }

    /// <summary>
    /// Reads the type names that parsing could not resolve. A non-empty set always sets Issues, but
    /// the list is written only when report output was enabled at construction.
    /// </summary>
    private void LogMissingTypes()
    {
      System.Collections.Generic.HashSet<string> missingTypes = GlobalParseData.Singleton().ParseInfos.GetMissingTypes();
      if( missingTypes.Count > 0 )
      {
        Issues = true;
        if( _GenerateOutput )
        {
          _Stream.WriteLine( "" );
          _Stream.WriteHeader( HTMLHelper.TagPair( HTMLHelper.HTMLTag.FONTBAL, HTMLHelper.MakeLinkV2( "KB0038822" ), "Missing or Erroneous Types" ) );
          _Stream.Indent();
          foreach( string missingType in missingTypes )
            _Stream.WriteLine( HTMLHelper.TagPair( HTMLHelper.HTMLTag.ITALIC, missingType ) );
          _Stream.Undent();
        }
      }
    }

    /// <summary>
    /// Reports the assembly as a whole, then lists missing fonts across all forms, then visits each
    /// contained resource in collection order.
    /// </summary>
    public void VisitAssemblyResource( AssemblyResource ar )
    {
      ParseInfoCollector pic = GlobalParseData.Singleton().ParseInfos;
      _Stream.WriteSectionStart( "Assembly " + ar.Name );
      _Stream.WriteLine( "FullName: " + ar.FullName );
      string loadedFrom = "";
      // Only removable, CD-ROM and network locations add a suffix to the file name line; any other
      // drive type leaves it empty.
      DriveType type = DotNetHelper.CheckFileLocation( ar.FileName );
      if( type == DriveType.Removable )
        loadedFrom = " (loaded from Removable)";
      else if( type == DriveType.CDRom )
        loadedFrom = " (loaded from CDRom)";
      else if( type == DriveType.Network )
        loadedFrom = " (loaded from Network drive)";

      // bold is fixed at 0, so the file name line uses the plain tag.
      int bold = 0;

      string fileName = HTMLHelper.TagPair( bold != 0 ? HTMLHelper.HTMLTag.ITALIC : HTMLHelper.HTMLTag.PLAIN, "Filename: " + ar.FileName + loadedFrom );

      _Stream.WriteLine( fileName );
      _Stream.WriteHeader( "Info" );
      _Stream.Indent();

      // Obfuscated or not
      string obfuscationLevel = pic.GetObfuscationLevel();

      bool wrongObfuscationLevel = !obfuscationLevel.Equals( "None" );

      _Stream.WriteLine( HTMLHelper.TagPair( (wrongObfuscationLevel ? HTMLHelper.HTMLTag.ITALIC : HTMLHelper.HTMLTag.PLAIN),
                                             HTMLHelper.TagPair( (wrongObfuscationLevel ? HTMLHelper.HTMLTag.FONTBAL : HTMLHelper.HTMLTag.PLAIN), HTMLHelper.MakeLink( 3408 ), "ObfuscationLevel: " + obfuscationLevel ) ) );
      
      if( wrongObfuscationLevel )
        Issues = true;

      // Lists the resource reader schemes recorded by the parser.
      _Stream.WriteLine( "Winform ResourceReader Schemes: " + pic.GetResourceReaderScheme() );

      _Stream.WriteLine( "Assembly" );
      _Stream.Indent();

      // Retargetable assembly references are reported as the Compact Framework: the framework line
      // is highlighted, gets the " (Compact Framework)" suffix, and Issues is set.
      bool isInvalidFW = pic.HasRetargetableAssemblyReferences(); 

      _Stream.WriteLine( HTMLHelper.TagPair( (isInvalidFW ? HTMLHelper.HTMLTag.FONTBAL : HTMLHelper.HTMLTag.PLAIN), HTMLHelper.MakeLink( 3409 ), 
                                             HTMLHelper.TagPair( (isInvalidFW ? HTMLHelper.HTMLTag.ITALIC : HTMLHelper.HTMLTag.PLAIN), 
                                             "Target Framework: " + DotNetVersionInfo.GetFrameworkDisplayString( pic.DotNetFrameworkVersion ) + ( isInvalidFW ? " (Compact Framework)" : "" ) ) ) );

      if( isInvalidFW )
        Issues = true;

      _Stream.WriteLine( "PortableExecutableKinds: " + pic.PEKinds.ToString() );
      _Stream.WriteLine( "ImageFileMachine: " + pic.Machine.ToString() );

      if( pic.IsSatelliteAssembly )
        _Stream.WriteLine( "Assembly is a satellite assembly" );

      // The signature is compared by its string form; the name Unknown gets its own message.
      string signature = pic.GetAssemblySignature().ToString();
      if( signature.Equals( "Unknown" ) )
        _Stream.WriteLine( "Signature of assembly could not be determined" );
      else
        _Stream.WriteLine( "Assembly is " + signature );

      // Reuses the signature variable for the key file name; no line is written when it is null.
      signature = pic.KeyFileName;
      if( signature != null )
        _Stream.WriteLine( "Name of keyfile: " + signature );

      // Closes both indents opened above, for Info and for Assembly, before the
      // referenced-assembly dump.
      _Stream.Undent();
      _Stream.Undent();

      // The same DumpAssemblyInfo object is passed to DumpAssemblies and then to both
      // ReportGenerator calls. A true result from DumpAssemblies marks Issues.
      ParseInfoCollector.DumpAssemblyInfo dumpAssemblyInfo = new ParseInfoCollector.DumpAssemblyInfo( ar.FullName, _Stream );
      if( pic.DumpAssemblies( dumpAssemblyInfo ) )
        Issues = true;

      ReportGenerator.AddReferencedAssemblies( dumpAssemblyInfo, _Stream );

      ReportGenerator.AddGlobalReportAssembly( dumpAssemblyInfo, ar.Name, ar.FileName );

      pic.DumpExceptions( _Stream );

      LogMissingTypes();

      _Stream.WriteLine( "" );
      _Stream.WriteHeader( "Missing Fonts" );
      // Tracks whether any missing font was listed, so that a single "None" line can be written
      // when none was.
      bool missingFonts = false;

      System.Collections.Generic.ICollection<IResource> resources = ar.GetResources();
      foreach( IResource r in resources )
      {
        // Only form resources with a reader are scanned here, and only font-not-installed issues
        // are listed. Other issue types are left for ResourcedataReport.
        if( r is WFFormResource )
        {
          WFFormResource res = r as WFFormResource;
          if( res._ResReader != null )
          {
            foreach( System.Collections.DictionaryEntry enm in res._ResReader.GetReadingIssues() )
            {
              ReadingIssue ri = enm.Value as ReadingIssue;
              if( ri != null && ri.IssueType == ReadingIssueType.FONT_NOT_INSTALLED )
              {
                _Stream.WriteLine( HTMLHelper.TagPair( HTMLHelper.HTMLTag.ITALIC, " " + ri.IssueText ) );
                missingFonts = true;
                Issues = true;
              }
            }
          }
        }
      }

      if( !missingFonts )
        _Stream.WriteLine( "    None" );
      // Ends the assembly section before the contained resources are visited.
      _Stream.WriteSectionEnd();

      // Dispatch is by runtime type, checked in this order, so a type deriving from an earlier one
      // would take the earlier branch. A nested AssemblyResource or an unlisted type throws and
      // ends the loop, so the remaining resources are not visited.
      foreach( IResource r in resources )
      {
        if( r is AssemblyResource )
          throw new System.Exception( "AssemblyResource cannot contain AssemblyResource" );
        else if( r is BamlResourceContainer )
          VisitBamlResourceContainer( r as BamlResourceContainer );
        else if( r is BinaryResource )
          VisitBinaryResource( r as BinaryResource );
        else if( r is DelphiResource )
          VisitDelphiResource( r as DelphiResource );
        else if( r is WFFormResource )
          VisitWFFormResource( r as WFFormResource );
        else if( r is WFStringTableResource )
          VisitWFStringTableResource( r as WFStringTableResource );
        else if( r is WFFailedFormResource )
          VisitWFFailedFormResource( r as WFFailedFormResource );
        else if (r is XamlResourceContainer)
          VisitXamlResourceContainer(r as XamlResourceContainer);
        else
          throw new System.Exception( "Unknown resource type" );
      }
    }

    /// <summary>
    /// Writes nothing; it is listed in the dispatch so that this type does not throw.
    /// </summary>
    public void VisitBamlResourceContainer( BamlResourceContainer brc )
    {
    }


    /// <summary>
    /// Writes a shorter assembly section for a XAML container from the same global parse data, with
    /// no drive suffix, framework or machine lines, font list or per-resource pass.
    /// </summary>
    public void VisitXamlResourceContainer(XamlResourceContainer xrc)
    {
      ParseInfoCollector pic = GlobalParseData.Singleton().ParseInfos;
      _Stream.WriteSectionStart("Assembly " + xrc.Name);
      _Stream.WriteLine("FullName: " + xrc.FullName);
      _Stream.WriteLine("Filename: " + xrc.FileName);
      _Stream.WriteHeader("Info");
      _Stream.Indent();

      // Obfuscated or not
      string obfuscationLevel = pic.GetObfuscationLevel();

      bool wrongObfuscationLevel = !obfuscationLevel.Equals("None");

      _Stream.WriteLine(HTMLHelper.TagPair((wrongObfuscationLevel ? HTMLHelper.HTMLTag.ITALIC : HTMLHelper.HTMLTag.PLAIN),
                                             HTMLHelper.TagPair((wrongObfuscationLevel ? HTMLHelper.HTMLTag.FONTBAL : HTMLHelper.HTMLTag.PLAIN), HTMLHelper.MakeLink(3408), "ObfuscationLevel: " + obfuscationLevel)));

      if (wrongObfuscationLevel)
        Issues = true;

      if (pic.IsSatelliteAssembly)
        _Stream.WriteLine("Assembly is a satellite assembly");

      // The signature and key file lines follow the same rules as in VisitAssemblyResource, with a
      // different key file label.
      string signature = pic.GetAssemblySignature().ToString();
      if (signature.Equals("Unknown"))
        _Stream.WriteLine("Signature of assembly could not be determined");
      else
        _Stream.WriteLine("Assembly is " + signature);

      signature = pic.KeyFileName;
      if (signature != null)
        _Stream.WriteLine("Key file name: " + signature);

      _Stream.Undent();
      _Stream.Undent();

      ParseInfoCollector.DumpAssemblyInfo dumpAssemblyInfo = new ParseInfoCollector.DumpAssemblyInfo(xrc.FullName, _Stream);
      // A true result from DumpAssemblies marks Issues, as for a normal assembly.
      if (pic.DumpAssemblies(dumpAssemblyInfo))
        Issues = true;

      // Report missing assemblies if any
      System.Collections.Generic.Dictionary<string, bool> failedassemblies = Pass.Silverlight.SilverlightAddIn.Instance.GetFailedAssemblyList();
      // A null or empty list from the add-in writes nothing; otherwise Issues is set and each
      // failed assembly name is listed in italics.
      if (failedassemblies != null && failedassemblies.Count > 0)
      {
        Issues = true;
        _Stream.WriteLine("");
        _Stream.WriteHeader("Missing or Erroneous References");
        _Stream.Indent();
        foreach (string failedassemblyname in failedassemblies.Keys)
        _Stream.WriteLine(HTMLHelper.TagPair(HTMLHelper.HTMLTag.ITALIC, failedassemblyname));
      }
      // Exceptions gathered by the parser are appended after the reference list.
      pic.DumpExceptions(_Stream);
    }
    /// <summary>
    /// Writes nothing; it is listed in the dispatch so that this type does not throw.
    /// </summary>
    public void VisitBinaryResource( BinaryResource br )
    {
    }

    /// <summary>
    /// Writes nothing; it is listed in the dispatch so that this type does not throw.
    /// </summary>
    public void VisitDelphiResource( DelphiResource dr )
    {
    }

    /// <summary>
    /// Writes the reader's issues under one header that is written on the first reportable issue,
    /// and returns whether anything was written. A null table returns false. Assembly load errors
    /// and issue types without a prefix are never written.
    /// </summary>
    private bool ResourcedataReport(System.Collections.Hashtable readingissues)
    {
      if (readingissues == null)
        return false;

      bool foundIssues = false;
      System.Collections.IDictionaryEnumerator idenm = readingissues.GetEnumerator();
      while (idenm.MoveNext())
      {
        ReadingIssue iss = idenm.Value as ReadingIssue;
        if (iss.IssueType != ReadingIssueType.ASSEMBLY_LOAD_ERROR)
        {
          string prefix = null;
          switch (iss.IssueType)
          {
            case ReadingIssueType.FRAMEWORK_ERROR:
              // Framework errors whose text names mscorlib or System with a version get no prefix
              // and are dropped. For example, text containing ", System, Version=" is skipped,
              // while other framework errors are printed as "Original framework:".
              if (!iss.IssueText.Contains(", mscorlib, Version=") && !iss.IssueText.Contains(", System, Version="))
                prefix = "Original framework:";
              break;
            case ReadingIssueType.FONT_NOT_INSTALLED:
              prefix = "Used font is not installed:";
              break;
            case ReadingIssueType.TYPE_LOAD_ERROR:
              prefix = "Type could not be resolved:";
              break;
          }

          if (prefix != null)
          {
            if (!foundIssues)
            {
              _Stream.WriteHeader(HTMLHelper.TagPair(HTMLHelper.HTMLTag.FONTBAL, HTMLHelper.MakeLink(3412), "Issues in Resource Data:"));
              _Stream.Indent();
              foundIssues = true;
            }
            // Each line is key, prefix and text, e.g. "key Type could not be resolved: text".
            _Stream.WriteLine(HTMLHelper.TagPair(HTMLHelper.HTMLTag.ITALIC, String.Format("{0} {1} {2}", idenm.Key as string, prefix, iss.IssueText)));
          }
        }
      }
      // The Undent runs only if the header's Indent ran, which keeps the indentation depth
      // balanced.
      if (foundIssues)
      {
        _Stream.Undent();
        _Stream.WriteLine("");
      }
      return foundIssues;
    }

    /// <summary>
    /// Writes one collapsible section per form: flags, the auto-scale check, the missing-code and
    /// IL messages, parse errors, the inheritance path, base types, reading issues, and optionally
    /// the rebuilt InitializeComponent code. The outer catch swallows any exception.
    /// </summary>
    public void VisitWFFormResource( WFFormResource wr )
    {
      try
      {
        // A null form or form name writes an empty placeholder section and returns.
        if( wr == null || wr.Name == null )
        {
          _Stream.WriteCollapsableSectionStart( "Resource: Invalid data!!!" );
          _Stream.WriteCollapsableSectionEnd();
          return;
        }

        _Stream.WriteCollapsableSectionStart( "Resource: " + wr.Name );

        // Builds e.g. "Resource is external and non-localizable" when both flags are set.
        if( wr.IsExternalForm || wr.IsReadOnlyForm )
        {
          string resLine = "Resource is ";
          if( wr.IsExternalForm )
            resLine += "external";
          if( wr.IsReadOnlyForm )
            resLine += " and non-localizable";

          _Stream.WriteLine( resLine );
        }

        // Looks at the root control "$this". The form is flagged when its AutoScaleDimensions
        // value is not one the helper accepts as the magic dimension and it has no Font property.
        if( wr.IsAutoScaleModeEqualsFontFound )
        {
          WFControl thisHead = wr._Controls["$this"];
          if( thisHead != null )
          {
            IWFProperty AutoScaleDimensionsProperty = thisHead.SimpleProperties["AutoScaleDimensions"];
            if( AutoScaleDimensionsProperty != null && AutoScaleDimensionsProperty.Obj != null )
            {
              string autoScaleDimensions = DotNetHelper.GetObjectValue( AutoScaleDimensionsProperty.Obj, "AutoScaleDimensions", true ).Text;
              if( !DotNetHelper.IsAutoScaleMagicDimension(autoScaleDimensions) && !thisHead.SimpleProperties.ContainsKey( "Font" ) )
              {
                Issues = true;
                _Stream.WriteLine( HTMLHelper.TagPair( HTMLHelper.HTMLTag.ITALIC, HTMLHelper.TagPair( HTMLHelper.HTMLTag.FONTBAL, HTMLHelper.MakeLink( 3577 ), "AutoScaleMode and AutoScaleDimensions are found but no Font. Rendering can be wrong. Visual editing is disabled." ) ) );
                _Stream.WriteLine( "" );
              }
            }
          }
        }

        // A missing InitializeComponent, invalid IL text and parse errors each set Issues and are
        // written in italics.
        if( wr.MissingInitializeComponent )
        {
          Issues = true;
          _Stream.WriteLine( HTMLHelper.TagPair( HTMLHelper.HTMLTag.ITALIC, HTMLHelper.TagPair( HTMLHelper.HTMLTag.FONTBAL, HTMLHelper.MakeLinkV2( "KB0038822" ), "InitializeComponent() code not found" ) ) );
          _Stream.WriteLine( "" );
        }

        if( wr.InvalidILCode != null )
        {
          Issues = true;
          _Stream.WriteLine( HTMLHelper.TagPair( HTMLHelper.HTMLTag.ITALIC, HTMLHelper.TagPair( HTMLHelper.HTMLTag.FONTBAL, HTMLHelper.MakeLink( 3414 ), wr.InvalidILCode ) ) );
          _Stream.WriteLine( "" );
        }

        if( wr._ParseErrors.Count > 0 )
        {
          Issues = true;
          _Stream.WriteLine( "" );
          _Stream.WriteHeader(  "Parse Errors" );
          _Stream.Indent();
          foreach( string err in wr._ParseErrors )
            _Stream.WriteLine( HTMLHelper.TagPair( HTMLHelper.HTMLTag.ITALIC, err ) );
          _Stream.Undent();
          _Stream.WriteLine( "" );
        }

        // currForm starts at this form and moves to each parent as the path is walked.
        WFFormResource currForm = wr;
        if( _Resources != null )
        {
          _Stream.WriteHeader( "Inheritance Path:" );
          _Stream.Indent();

          string intend = "";
          // A root form prints only its own ParentName. The name is highlighted and suffixed when
          // the base type is unresolved, meaning WFBaseType is None.
          if( currForm.IsRootForm )
          {
            if( currForm.ParentName == null )
            {
              Issues = true;
              _Stream.WriteLine( HTMLHelper.TagPair( HTMLHelper.HTMLTag.ITALIC, intend + "Missing ParentName" ) );
            }
            else
            {
              bool unresolvedComponent = ( currForm.WFBaseType == WinFormBaseType.None );
              if( unresolvedComponent )
                Issues = true;

              _Stream.WriteLine( HTMLHelper.TagPair( (unresolvedComponent ? HTMLHelper.HTMLTag.ITALIC : HTMLHelper.HTMLTag.PLAIN),
                                                    HTMLHelper.TagPair( (unresolvedComponent ? HTMLHelper.HTMLTag.FONTBAL : HTMLHelper.HTMLTag.PLAIN), HTMLHelper.MakeLink( 3377 ), 
                                                    intend + currForm.ParentName + (unresolvedComponent ? " (unresolved base component)": "") ) ) );
            }
          }
          else
          {
            // Maps each ParentName to a resource name, looks it up, prints the parent and indents
            // two more spaces. The walk stops at a missing ParentName, a name absent from
            // _Resources, a resource that is not a form, or the first root parent. For example,
            // with parent B whose parent C is a resolved root, it prints "B" and then "  C
            // (root)".
            while( true )
            {
              if( currForm.ParentName == null )
              {
                Issues = true;
                _Stream.WriteLine( HTMLHelper.TagPair( HTMLHelper.HTMLTag.ITALIC, intend + "Missing ParentName" ) );
                break;
              }
              else
              {
                string resname = ResNameMapper.FullQualifiedAssmblyNameToResName( currForm.ParentName );
                if( !_Resources.ContainsKey( resname ) )
                {
                  // Add to diagnostic
                  Issues = true;
                  _Stream.WriteLine( HTMLHelper.TagPair( HTMLHelper.HTMLTag.ITALIC, intend + "Unexpected end of trace" ) );
                  _Stream.WriteLine( "" );
                  break;
                }

                // A resource that is not a form ends the walk without setting Issues.
                currForm = _Resources[resname] as WFFormResource;
                if( currForm == null )
                {
                  break;
                }

                _Stream.WriteStart( intend + currForm.Name );
                // The bracket joins root, external and readonly with commas. A root form whose
                // base type is None gets the brackets without the word root, e.g. " (external)" or
                // " ()".
                if( currForm.IsRootForm || currForm.IsReadOnlyForm || currForm.IsExternalForm )
                {
                  bool needSp = false;
                  _Stream.Write( " (" );
                  if( currForm.IsRootForm && currForm.WFBaseType != WinFormBaseType.None )
                  {
                    _Stream.Write( "root" );
                    needSp = true;
                  }
                  if( currForm.IsExternalForm )
                  {
                    _Stream.Write( ( needSp ? ", external" : "external" ) );
                    needSp = true;
                  }
                  if( currForm.IsReadOnlyForm )
                  {
                    _Stream.Write( ( needSp ? ", readonly" : "readonly" ) );
                    needSp = true;
                  }
                  _Stream.Write( ")" );
                  // A root parent closes its own line with WriteEnd before breaking, because the
                  // WriteEnd below is skipped.
                  if( currForm.IsRootForm )
                  {
                    _Stream.WriteEnd();
                    break;
                  }
                }
                intend += "  ";
                _Stream.WriteEnd();
              }
            }
          }
          _Stream.Undent();
          _Stream.WriteLine( "" );
        }

        // Prints both the resolved base type and the hint taken from resource data, so the two can
        // be compared.
        _Stream.WriteLine( "Root class type is " + wr.WFBaseType.ToString() );
        _Stream.WriteLine( "Root class type hint from resource data is " + wr.WFBaseTypeHint.ToString() );

        // Appends the parser's own report for this form name.
        GlobalParseData.Singleton().ParseInfos.GenerateReport( wr.Name, _Stream );

        if( wr._ResReader != null )
        {
          // The return value is ignored. Issues is set when the reader has any issue at all,
          // including kinds ResourcedataReport does not print, such as assembly load errors.
          ResourcedataReport( wr._ResReader.GetReadingIssues() );
          if( wr._ResReader.GetReadingIssues().Count > 0 )
            Issues = true;
        }

        // Runs only when code data exists and the project setting is on. The code is rebuilt as C#
        // text from its block and token container, indented by the stream's current spacing, and
        // framed as a method body.
        if( wr.CodeData != null && GlobalParseData.Singleton().ProjectSettings.Isloginitilaizedcomcode )
        {
          string vhTag = HTMLHelper.TagPair( HTMLHelper.HTMLTag.BLUE, "void " ) + "InitializeComponentCode()";
          _Stream.WriteLine( vhTag );
          _Stream.WriteLine( "{" );
          _Stream.Indent();
          CodeDataContainer codedata = new CodeDataContainer( wr.CodeData );
          string cscode = new DraviRia.CSharpWriterVisitor( codedata.MetadataTokenContainer ).ToCSharp( codedata.Block, _Stream.GetSpaces() );
          _Stream.Write( cscode );
          _Stream.Undent();
          _Stream.WriteLine( "" );
          _Stream.WriteLine( "}" );
          _Stream.WriteLine( "" );
        }
        _Stream.WriteCollapsableSectionEnd();
      }
      catch{}
    }

    /// <summary>
    /// Writes nothing; it is listed in the dispatch so that this type does not throw.
    /// </summary>
    public void VisitWFStringTableResource( WFStringTableResource str )
    {
    }

    /// <summary>
    /// Writes nothing; it is listed in the dispatch so that this type does not throw.
    /// </summary>
    public void VisitWFFailedFormResource( WFFailedFormResource ffr )
    {
    }
  }
}
