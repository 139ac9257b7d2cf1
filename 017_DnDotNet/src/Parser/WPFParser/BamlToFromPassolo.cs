/*
 * Holds a single public AppDomain reference, PersistantAppDomain, with no methods or
 * initialization.
 */
using Pass.AddIn.Core;
using Pass.BamlParser;
using Pass.BamlParser.App;
using DnDotNet.ReflectionHelper;
using DotNetCoreSupport.Common;
using DotNetSetup;
using ReflectionHelper;
using ReflectionHelper.Assembly;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Windows;

namespace DnDotNet.Parser.WPFParser
{
    public class BamlToFromPassolo
    {
        /// <summary>
        /// Wraps the assembly-based resolver for the given file together with the include and
        /// exclude key tables. The combined resolver first drops types and properties on its fixed
        /// ignore lists, then lets an include or exclude entry decide, and only otherwise falls
        /// back to the assembly-based answer.
        /// </summary>
        public static ILocalizabilityResolverEx GetBamlLocalizabilityResolver( string filename, Hashtable includeAttributes, Hashtable excludeAttributes )
        {
            return new Localizibility.LocalizabilityResolver(
                new CecilLocalizabilityResolver( filename ),
                includeAttributes, excludeAttributes );
        }

        /// <summary>
        /// The framework argument is accepted but not passed on; the processor is built only from
        /// the file name and the combined resolver.
        /// </summary>
        private static IBamlProcessing CreateBamlProcessing( string fileName, Hashtable includeAttributes, Hashtable excludeAttributes, FrameworkVersion framework )
        {
            ILocalizabilityResolverEx localizabilityResolver = GetBamlLocalizabilityResolver( fileName, includeAttributes, excludeAttributes );
            return DotNetHelper.BamlApp.CreateBamlProcessing( fileName, localizabilityResolver );
        }

        /// <summary>
        /// Serializes the cache, writes the bytes to a new temporary file and stores that file as a
        /// resource file under the key "$ParserCache". It then sets the global update flag on
        /// BamlHelper. A null cache leaves everything untouched.
        /// </summary>
        private void SetParserCache( ParserCache cache, CPAICustomFile cf )
        {
            if ( cache == null )
                return;

            byte[] buffer = cache.ToBinary();
            string tempFileName = Path.GetTempFileName();
            File.WriteAllBytes(tempFileName, buffer);
            cf.StoreResFile( "$ParserCache", tempFileName );
            Pass.BamlParser.App.BamlHelper.NeedsGlobalUpdate = true;
        }

        /// <summary>
        /// Reads Length bytes from the stream and restores the saved position afterwards, so a
        /// caller that later reads or translates the same stream sees it where it was.
        /// </summary>
        private byte[] ReadStream( IDotNetStream stream )
        {
            long pos = stream.Position;
            byte[] ins = new byte[ stream.Length ];

            stream.Read( ref ins, 0, ins.Length );

            stream.SetPosition( pos );

            return ins;
        }

        /// <summary>
        /// Logs the missing-UID case as two entries: an error naming the element type and resource,
        /// followed by a general information line.
        /// </summary>
        private void WriteMissingUIDMessage( string missingType, string resourceName )
        {
            GlobalParseData.Singleton().AppTools.WriteLog(
                string.Format( Messages.MsgMissingUID1, missingType, resourceName ),
                ATLogType.Error );
            GlobalParseData.Singleton().AppTools.WriteLog( Messages.MsgMissingUID2, ATLogType.Information );
        }

        /// <summary>
        /// Turns each custom and excluded project property into a "Controltype.Property" key. For
        /// example, Controltype "Window" and Property "Title" become "Window.Title". The resolver
        /// looks these keys up either as the full qualified property name or as "*." plus the
        /// property name, so a Controltype of "*" applies to every type. Hashtable.Add throws on a
        /// key that is already present, so a duplicate entry in either settings list raises
        /// ArgumentException.
        /// </summary>
        private void InitCustomProperties( Hashtable includeAttributes, Hashtable excludeAttributes )
        {
            foreach ( CustomProperty customProperty in GlobalParseData.Singleton().ProjectSettings.CustomProperties )
            {
                StringBuilder sb = new StringBuilder();
                sb.Append( customProperty.Controltype );
                sb.Append( "." );
                sb.Append( customProperty.Property );

                includeAttributes.Add( sb.ToString(), null );
            }

            foreach ( ExcludedProperty excludedProperty in GlobalParseData.Singleton().ProjectSettings.ExcludedProperties )
            {
                StringBuilder sb = new StringBuilder();
                sb.Append( excludedProperty.Controltype );
                sb.Append( "." );
                sb.Append( excludedProperty.Property );

                excludeAttributes.Add( sb.ToString(), null );
            }
        }




        /// <summary>
        /// Processes every BAML stream for one language under the current action. A null prInfo
        /// result returns 0 at once, and a stream without a resource tree returns 1 at once; in
        /// both cases the remaining streams, the missing-UID summary and the cache write are
        /// skipped. Otherwise the method returns 0 after the loop.
        /// </summary>
        public long HandleBamlResources(
            string filename,
            Dictionary<string, BamlStream> Streams,
            int langid, FrameworkVersion framework )
        {
            ParseResultInfo prInfo = new ParseResultInfo();

            GlobalParseData globalParseData = GlobalParseData.Singleton();
            enmParsingTypes enmTypeOfParsing = globalParseData.Action;
            Hashtable includeAttributes = new Hashtable();
            Hashtable excludeAttributes = new Hashtable();
            // Collects one cache entry per processed stream; the entry's index is written onto the
            // resource so it can be found again.
            ParserCache currentCache = new ParserCache();
            bool segmInResTable = globalParseData.ProjectSettings.IsEnabledSegmentation;

            InitCustomProperties( includeAttributes, excludeAttributes );

            // If creating the processor throws, only a warning is logged and bamlProc stays null.
            // The later ParseBamlTree call is inside a try that logs and skips the stream.
            IBamlProcessing bamlProc = null;
            try
            {
                bamlProc = CreateBamlProcessing( filename, includeAttributes, excludeAttributes, framework );
            }
            catch ( NotSupportedException e )
            {
                globalParseData.AppTools.WriteLog( e.Message, ATLogType.Warning );
            }
            catch ( Exception )
            {
                globalParseData.AppTools.WriteLog( "An error occurred while parsing assembly.", ATLogType.Warning );
            }

            List<string> localizedBamlProperties = globalParseData.ProjectSettings.BamlProperties;
            List<string> excludedBamlProperties = globalParseData.ProjectSettings.ExcludedBamlProperties;
            // Grows as streams are parsed, so a linked-resource lookup can only see trees from
            // streams handled earlier in this call.
            List<ResourceIDs> resourceIDs = new List<ResourceIDs>();

            bool isDisabledMissingUIDWarn = globalParseData.ProjectSettings.IsDisabledMissingUidWarn;
            bool isHiddenBAMLexcluded = globalParseData.ProjectSettings.IsHiddenBAMLExcluded;

            ////////////////////////////////////////////
            // Count how many x:Uid are missing to determine why
            // missing translations occur.
            int nMissingUIDs = 0;

          

            foreach ( BamlStream bamlStream in Streams.Values )
            {
                DotNetLog.Info( "HandleBamlResources", bamlStream.Name );

                // Finds or creates the resource-table entry for this stream in the given language.
                // Null means the table has no entry for it.
                CPAIResource cpaiResource = globalParseData.CustomFile.HandleResource( "BAML", bamlStream.Name, langid, 0 );

                // When translating, a stream with no table entry is only reported and is not
                // parsed or written.
                if ( cpaiResource == null /* Resource not found in table */&& enmTypeOfParsing == enmParsingTypes.Translating )
                {
                    String description = string.Format( Messages.InfoMsgResNotFoundInTL, bamlStream.Name );
                    globalParseData.AppTools.WriteLog( description, ATLogType.Information );
                }
                else if ( enmTypeOfParsing == enmParsingTypes.Translating && isHiddenBAMLexcluded && (int) cpaiResource.GetProperty( enmDefaultResourceProperties.tkpHiddenResource ) == 1 )
                {
                    bamlStream.IsExcludedFromTarget = true;
                }
                else
                {
                    // Parsing happens only for populate, translate and validate runs. A parse
                    // failure logs the message and stack trace and moves on to the next stream.
                    if ( enmTypeOfParsing == enmParsingTypes.PopulateTable
                        || enmTypeOfParsing == enmParsingTypes.Translating
                        || enmTypeOfParsing == enmParsingTypes.Validating )
                    {
                        try
                        {
                            prInfo = bamlProc.ParseBamlTree( bamlStream.Stream, bamlStream.Name );
                        }
                        catch ( Exception e )
                        {
                            DotNetLog.Fail( e, "HandleBamlResources " + bamlStream.Name );
                            String error = string.Format( Messages.ErrMsgParseBamlTree, bamlStream.Name, e.Message );
                            error += Environment.NewLine + e.StackTrace;
                            globalParseData.AppTools.WriteLog( error, ATLogType.Warning );
                            continue;
                        }
                    }

                    if ( prInfo.IsNull )
                    {
                        return 0;
                    }

                    // Missing UIDs are reported only for populate and validate runs. With
                    // per-stream warnings disabled they are counted for one summary line at the
                    // end; otherwise each stream logs its own message.
                    if ( prInfo.MissingUID )
                    {
                        if ( enmTypeOfParsing == enmParsingTypes.PopulateTable ||
                             enmTypeOfParsing == enmParsingTypes.Validating )
                        {
                            if ( isDisabledMissingUIDWarn )
                            {
                                ++nMissingUIDs;
                            }
                            else
                            {
                                WriteMissingUIDMessage(
                                    prInfo.MissingUIDType,
                                    bamlStream.Name );
                            }
                        }
                    }

                    IResourceTree resourceTree = prInfo.ResourceTree;
                    IBamlElement parseTree = prInfo.ParseTree;

                    // Only streams that yield a resource tree are remembered for later linked-name
                    // matching.
                    if ( resourceTree != null )
                    {
                        ResourceIDs rids = new ResourceIDs( bamlStream.Name, resourceTree );
                        resourceIDs.Add( rids );
                    }

                    // Stores the root type under a numeric property id. TreatAsString becomes 1
                    // for any nonzero root type, and every parsed BAML resource is marked as text.
                    cpaiResource.SetProperty(
                        3840,
                        (int) prInfo.RootType );
                    cpaiResource.SetProperty(
                        enmResourceProperties.tkpTreatAsString,
                        ( prInfo.RootType != 0 ? 1 : 0 ) );
                    cpaiResource.SetProperty(
                        enmResourceProperties.tkpResIsText,
                        1 );

                    if ( resourceTree == null )
                    {
                        return 1;
                    }

                    int tokenIndex = 0;

                    // The application-definition flag is recorded in the cache only during
                    // populate runs; other actions always store false.
                    bool isAppDefinition = false;
                    if ( enmTypeOfParsing == enmParsingTypes.PopulateTable
                        && resourceTree.IsApplicationDefinition )
                    {
                        isAppDefinition = true;
                    }

                    bool isRootToken = true;
                    int elementIndex = 0;
                    IResourceElement resourceTreeElement;
                    // elementIndex advances in the loop condition, so an element skipped by
                    // continue still moves the loop forward. The loop ends when GetElement returns
                    // null.
                    while ( ( resourceTreeElement = resourceTree.GetElement( elementIndex++ ) ) != null )
                    {
                        // The token is fetched before the exclusion check. An excluded element
                        // therefore skips the tokenIndex increment at the bottom, and the next
                        // element reuses the same token slot.
                        CPAIToken token = cpaiResource.GetToken( tokenIndex, true );

                        if ( resourceTreeElement.ElementPropertyName != null &&
                            excludedBamlProperties.Contains( resourceTreeElement.ElementPropertyName ) )
                        {
                            continue;
                        }

                        // The element's own definition is kept in binary form under "$$" on the
                        // token.
                        if ( resourceTreeElement.ElementDefinition != null )
                        {
                            byte[] bytes = resourceTreeElement.ElementDefinition.ToBinary();
                            token.SetProperty( "$$", bytes );
                        }

                        // keep track of the 1st element
                        if ( isRootToken )
                        {
                            // The mark goes to the first element that survives the exclusion
                            // check, not necessarily element 0.
                            token.SetProperty( "$IsRootToken", 1 );
                            isRootToken = false;
                        }

                        token.SetProperty( enmTokenProperties.eptObjectName, resourceTreeElement.DisplayId );

                        token.SetProperty( enmTokenProperties.eptSegmented, segmInResTable ? 1 : 0 );

                        // Read-only and list index are written only when the element carries a
                        // value, so tokens without one keep whatever the token already holds.
                        if ( !resourceTreeElement.IsReadOnlyIsNull )
                            token.SetProperty( enmTokenProperties.eptReadOnly,
                                resourceTreeElement.IsReadOnlyValue ? 1 : 0 );

                        string textvalue = resourceTreeElement.TextValue;
                        token.SetProperty( enmTokenProperties.eptSourceValue, textvalue );

                        if ( !resourceTreeElement.ListIndexIsNull )
                            token.SetProperty( "$ListIndex",
                                resourceTreeElement.ListIndexValue );

                        // Document-side custom properties receive one entry per ordinary BAML
                        // property below.
                        CPAICustomProperties customProperties =
                                token.GetCustomProperties( PropSelectionType.Document );

                        if ( !resourceTreeElement.LinkedResourceNameIsNull )
                        {
                            // check if this is a styling or template element, in this case, it should link to itself
                            if (resourceTreeElement.LinkedResourceNameName.Contains("<<L1nkedR3sourc3>>" + "."))
                            {
                                // Strips the marker prefix to get the bare name. It then searches
                                // the elements of earlier streams, excluding this one, for a
                                // DisplayId that contains that name as a whole dot-separated part.
                                string lNameSelf = resourceTreeElement.LinkedResourceNameName.Replace(
                                    "<<L1nkedR3sourc3>>" + ".", string.Empty);
                                bool streamFound = false;
                                foreach (ResourceIDs streamResIds in resourceIDs.Where(n => n.ResourceName != bamlStream.Name ))
                                {
                                    int streamElementsIndex = 0;
                                    IResourceElement streamResElement;
                                    while ((streamResElement = streamResIds.ResourceTreeElements.GetElement(streamElementsIndex++)) != null)
                                    {
                                        string streamElementName = streamResElement.DisplayId;
                                        if (streamElementName.Length >= lNameSelf.Length &&
                                            streamElementName.Contains(lNameSelf))
                                        {
                                            // For lNameSelf "Style1", the ids "Style1",
                                            // "Style1.Text", "Win.Style1" and "Win.Style1.Text"
                                            // match, but "MyStyle1" does not. The first match
                                            // links the token to "streamName.DisplayId" read-only
                                            // and ends both loops. With no match, no link is
                                            // defined.
                                            if ((streamElementName == lNameSelf || 
                                                streamElementName.StartsWith(lNameSelf + ".") ||
                                                streamElementName.EndsWith("." + lNameSelf) ||
                                                streamElementName.Contains("." + lNameSelf + ".")))
                                            {
                                                token.DefineProperty("LinkedResourceName",
                                                    streamResIds.ResourceName + "." + streamResElement.DisplayId,
                                                    PropertyFlags.ReadOnly);
                                                streamFound = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (streamFound)
                                        break;
                                }
                            }
                            else
                                token.DefineProperty("LinkedResourceName",
                                    resourceTreeElement.LinkedResourceNameFullName, PropertyFlags.ReadOnly);
                        }

                        // Properties named in the BAML property setting are set aside to become
                        // separate tokens after this one. Every other property becomes a custom
                        // property with its text value, plus a binary copy on the token under "$"
                        // and its name.
                        int lpropindex = 0;
                        List<string> defaultPropOnToken = new List<string>();
                        int nPropIndex = 0;
                        IBamlProperty property;
                        while ( ( property = resourceTreeElement.GetProperty( nPropIndex++ ) ) != null )
                        {
                            string propName;
                            if ( property.GetPropertyDeclaration != null )
                            {
                                string prop = property.PropertyDeclarationName;
                                if ( localizedBamlProperties.Contains( prop ) )
                                {
                                    defaultPropOnToken.Add( prop );
                                    continue;
                                }
                            }

                            // Content uses the fixed name "_Content". An attached property is
                            // prefixed with its declaring type's name, so for example Row declared
                            // on Grid becomes "Grid.Row". Any other property uses its plain
                            // declaration name.
                            if ( property.PropertyType == PropertyType.Content )
                            {
                                propName = "_Content";
                            }
                            else
                            {
                                StringBuilder sb = new StringBuilder();
                                if ( property.IsAttachedProperty )
                                {
                                    sb.Append( property.GetPropertyDeclaration.GetTypeDeclaration.Name );
                                    sb.Append( "." );
                                }
                                sb.Append( property.PropertyDeclarationName );
                                propName = sb.ToString();
                            }

                            customProperties.SetProperty( propName, property.ValueToString() );

                            byte[] test = property.ToBinary();
                            token.SetProperty( "$" + propName, test );

                            lpropindex++;
                        }

                        // A localization comment is written both as a custom property and as the
                        // token's comment; localization attributes are written only as a custom
                        // property.
                        if ( !String.IsNullOrEmpty( resourceTreeElement.LocalizationComment ) )
                        {
                            customProperties.SetProperty( "Localization Comment", resourceTreeElement.LocalizationComment );
                            token.SetProperty( enmTokenProperties.eptComment, resourceTreeElement.LocalizationComment );
                        }
                        if ( !String.IsNullOrEmpty( resourceTreeElement.LocalizationAttributes ) )
                        {
                            customProperties.SetProperty( "Localization Attributes", resourceTreeElement.LocalizationAttributes );
                        }

                        // The element's token is handed over before any extra tokens are created,
                        // which keeps the element token ahead of them in the table.
                        cpaiResource.HandleToken();

                        foreach ( string defaultProp in defaultPropOnToken )
                        {
                            // tokenIndex is advanced before each extra token, so the element token
                            // and its extra tokens take consecutive slots.
                            tokenIndex++;
                            CPAIToken defaultToken = cpaiResource.GetToken( tokenIndex, true );
                            // Each extra token is named "DisplayId.PropertyName" and carries a
                            // fixed comment. If FindProperty finds no property of that name on the
                            // element, the token gets no source value and nothing is written back.
                            IBamlProperty bamlDefaultProp = FindProperty( resourceTreeElement, defaultProp );
                            defaultToken.SetProperty(
                                enmTokenProperties.eptObjectName,
                                resourceTreeElement.DisplayId + "." + defaultProp );

                            if ( bamlDefaultProp != null )
                            {
                                defaultToken.SetProperty(
                                    enmTokenProperties.eptSourceValue,
                                    bamlDefaultProp.ValueToString() );
                            }

                            defaultToken.SetProperty( enmTokenProperties.eptComment, "Special BAML Property" );

                            cpaiResource.HandleToken();

                            // During translation the extra token's translated source value is
                            // written straight into the matching BAML property.
                            if ( enmTypeOfParsing == enmParsingTypes.Translating
                                && bamlDefaultProp != null )
                            {
                                bamlDefaultProp.SetValue(
                                    defaultToken.GetProperty(
                                    enmTokenProperties.eptSourceValue,
                                    PropSelectionType.Translation ) as string );
                            }
                        }

                        // Writes the element's translated text back into the tree and then replays
                        // the translated custom properties. Each entry is tied back to a BAML
                        // property through the binary copy stored under "$" and its name. Names
                        // that themselves start with "$" are skipped. EnumProperties returning 0
                        // means an entry was read.
                        if ( enmTypeOfParsing == enmParsingTypes.Translating )
                        {
                            string translatedValue = token.GetProperty( enmTokenProperties.eptSourceValue, PropSelectionType.Translation ).ToString();
                            resourceTreeElement.SetText( translatedValue );

                            customProperties = token.GetCustomProperties( PropSelectionType.Translation );
                            object nameObj = null, valueObj = null;
                            int cnt = 0;
                            while ( customProperties.EnumProperties( cnt++, ref nameObj, ref valueObj ) == 0 )
                            {
                                String customName = nameObj as String;
                                if ( customName != null && !customName.StartsWith( "$" ) )
                                {
                                    token.GetProperty( customName, PropSelectionType.Source );
                                    Byte[] array = customProperties.GetProperty( "$" + nameObj ) as Byte[];
                                    if ( array != null )
                                    {
                                        IBamlProperty prie = bamlProc.GetPropertyFromBinary( array );
                                        // An offset of -1 means the stored property cannot be
                                        // located, so nothing is written for this entry.
                                        if ( prie.Offset != -1 )
                                        {
                                            int nIndex = 0;
                                            IBamlProperty lCurrentProp;
                                            while ( ( lCurrentProp = resourceTreeElement.GetProperty( nIndex++ ) ) != null )
                                            {
                                                if ( lCurrentProp.GetPropertyDeclaration != null &&
                                                    prie.GetPropertyDeclaration != null )
                                                { // WPF

                                                    // The first property with the same declaration name
                                                    // decides. If the translated text fails validation,
                                                    // the property keeps its value and the search stops.
                                                    if ( !lCurrentProp.PropertyDeclarationName.Equals(
                                                            prie.PropertyDeclarationName ) )
                                                        continue;

                                                    if ( !lCurrentProp.IsPropertyTranslationValid( valueObj as string ) )
                                                        break;

                                                    lCurrentProp.SetValue( valueObj as string );
                                                    break;
                                                }
                                                else
                                                { // SL
                                                    // Without declarations, matching is by offset, and
                                                    // only simple properties stored under a "_Content"
                                                    // name are updated. This branch does not break, so
                                                    // every property with that offset is set.
                                                    if ( lCurrentProp.Offset == prie.Offset &&
                                                        lCurrentProp.PropertyType == PropertyType.Simple &&
                                                        customName.StartsWith( "_Content" ) )
                                                    {
                                                        lCurrentProp.SetValue( valueObj as string );
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Advances past the element's token, so after N extra tokens the next
                        // element starts at the following free slot.
                        tokenIndex++;
                    }

                    // The cache gets its own in-memory copy of the stream bytes. ReadStream
                    // restores the position, so the translation step below still reads
                    // bamlStream.Stream from where it was.
                    IDotNetStream resourceStream = DotNetHelper.CreateDotNetStream( new MemoryStream( ReadStream( bamlStream.Stream ) ) );
                    currentCache.AddResource( resourceStream, SupportedFormats.BAML, parseTree, bamlStream.Name, isAppDefinition );
                    // Count - 1 is the index of the entry just added; for example, the third
                    // cached stream gets 2.
                    cpaiResource.SetProperty( "$ParserCacheIdKey", currentCache.Count - 1 );

                    if ( enmTypeOfParsing == enmParsingTypes.Translating )
                    {
                        // The translated tree is written into a new stream that replaces the
                        // original on bamlStream. Every message the processor returns is then
                        // logged until GetMessage returns null.
                        IBamlResultInfo resInfo = bamlProc.TranslateBamlTree(
                                bamlStream.Stream,
                                parseTree,
                                resourceTree );
                        bamlStream.Stream = resInfo.Stream;

                        int resultCount = 0;
                        string resultMessage;
                        while ( ( resultMessage = resInfo.GetMessage( resultCount++ ) ) != null )
                        {
                            globalParseData.AppTools.WriteLog( resultMessage, ATLogType.Return );
                        }
                    }
                }
            }

            //////////////////////////
            ////    MissingUids    ///
            //////////////////////////
            if ( nMissingUIDs != 0  )
            {
                // Only runs that counted UIDs reach this line, which happens when the per-stream
                // warning is disabled.
                GlobalParseData.Singleton().AppTools.WriteLog(
                    string.Format( Messages.MsgMissingUIDS, nMissingUIDs ),
                    ATLogType.Information );
            }

            // Only populate runs persist the cache; translate and validate runs discard the
            // entries built above.
            if ( enmTypeOfParsing == enmParsingTypes.PopulateTable )
            {
                SetParserCache( currentCache, globalParseData.CustomFile );
            }

            return 0;
        }

        /// <summary>
        /// Returns the element's first property whose declaration name equals propertyName,
        /// compared case-sensitively. Returns null when none matches.
        /// </summary>
        private IBamlProperty FindProperty( IResourceElement element, string propertyName )
        {
            int index = 0;
            IBamlProperty property;
            while ( ( property = element.GetProperty( index++ ) ) != null )
            {
                if ( property.PropertyDeclarationName == propertyName )
                {
                    return property;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Pairs a stream name with the resource tree parsed from it, so later streams can match linked
    /// resource names against its elements.
    /// </summary>
    public class ResourceIDs
    {
        public string ResourceName { get; }
        public IResourceTree ResourceTreeElements { get; }


        public ResourceIDs(string resourceName, IResourceTree resTree)
        {
            ResourceName = resourceName;
            ResourceTreeElements = resTree;
        }

    }
}
