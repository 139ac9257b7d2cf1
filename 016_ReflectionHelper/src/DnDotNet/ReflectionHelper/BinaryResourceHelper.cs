/*
 * Turns file names into binary resource types and passes binary resource data through the host's
 * custom resource file. The public entry points first find the type's class and check the
 * project's extraction setting for that class. They then either return the data untouched or
 * register it as a custom resource. A registered resource is marked excluded when its setting is
 * off, and Check runs get the resource data's contents back.
 */
namespace DnDotNet.ReflectionHelper
{
    using System;
    using System.IO;
    using Pass.AddIn.Core;
    using DotNetSetup;
    using System.CodeDom.Compiler;

    public class BinaryResourceHelper
    {
        /// <summary>
        /// Compares the lowercased extension without its dot. For example, "Logo.PNG" gives "png"
        /// and PNG, "photo.jpeg" gives JPEG, "data.dat" gives Binary, and a name with no extension
        /// gives Other. TXT, Cursor and ImageStream are never returned here.
        /// </summary>
        public static enmBinaryType FilenameExtensionToBinaryType(string filename)
        {
            string imagetype = Path.GetExtension(filename).ToLower();

            if (string.IsNullOrEmpty(imagetype))
            {
                return enmBinaryType.Other;
            }
            else
            {
                // GetExtension includes the leading dot, which Substring(1) removes before the
                // comparisons.
                imagetype = imagetype.Substring(1);
                if (imagetype.Equals("xml"))
                {
                    return enmBinaryType.XML;
                }
                else if (imagetype.Equals("htm"))
                {
                    return enmBinaryType.HTM;
                }
                else if (imagetype.Equals("gif"))
                {
                    return enmBinaryType.GIF;
                }
                else if (imagetype.Equals("png"))
                {
                    return enmBinaryType.PNG;
                }
                else if (imagetype.Equals("bmp"))
                {
                    return enmBinaryType.Bitmap;
                }
                else if (imagetype.Equals("jpg") || imagetype.Equals("jpeg"))
                {
                    return enmBinaryType.JPEG;
                }
                else if (imagetype.Equals("wmf"))
                {
                    return enmBinaryType.WMF;
                }
                else if (imagetype.Equals("emf"))
                {
                    return enmBinaryType.EMF;
                }
                else if (imagetype.Equals("ico"))
                {
                    return enmBinaryType.Icon;
                }
                else
                {
                    return enmBinaryType.Binary;
                }
            }
        }

        /// <summary>
        /// Folds types into three classes for choosing an extraction setting. Raster and metafile
        /// images map to Bitmap, cursors and icons map to Icon, and everything else, including XML,
        /// HTM, TXT and Other, maps to Binary.
        /// </summary>
        public static enmBinaryType GetBinaryTypeClass(enmBinaryType bintype)
        {
            switch (bintype)
            {
                case enmBinaryType.Bitmap:
                case enmBinaryType.GIF:
                case enmBinaryType.EMF:
                case enmBinaryType.JPEG:
                case enmBinaryType.PNG:
                case enmBinaryType.WMF:
                    return enmBinaryType.Bitmap;
                case enmBinaryType.Cursor:
                case enmBinaryType.Icon:
                    return enmBinaryType.Icon;
                default:
                    return enmBinaryType.Binary;
            }
        }

        /// <summary>
        /// Returns the type key for the custom resource: a number for some types and a name for
        /// others. For types without a case, the name comes from the extension of bintypeasstring,
        /// which must then be non-null. "data.dat" gives "Dat", while no extension, or one longer
        /// than three letters such as ".json", gives "Binary".
        /// </summary>
        private static object ResourceTypeMapping(enmBinaryType bintype, string bintypeasstring = null)
        {
            switch (bintype)
            {
                case enmBinaryType.Icon:
                    return 231; // CPAIResource.Types.TYPE_ICON;
                case enmBinaryType.Cursor:
                    return 1; // CPAIResource.Types.TYPE_CURSOR;
                case enmBinaryType.Bitmap:
                    return 233; // CPAIResource.Types.TYPE_BITMAP;
                case enmBinaryType.GIF:
                    return "Gif"; // CPAIResource.Types.TYPE_GIF;
                case enmBinaryType.EMF:
                    return "EMF"; // CPAIResource.Types.TYPE_EMF;
                case enmBinaryType.WMF:
                    return "Wmf"; // CPAIResource.Types.TYPE_WMF;
                case enmBinaryType.JPEG:
                    return "Jpeg"; // CPAIResource.Types.TYPE_JPEG;
                case enmBinaryType.PNG:
                    return "Png"; // Not really MS, new Maui Nugget
                case enmBinaryType.XML:
                    return "Xml"; // Not really MS, new Maui Nugget
                case enmBinaryType.TXT:
                    return "Txt"; // Not really MS, new Maui Nugget
                case enmBinaryType.HTM:
                    return 23; // CPAIResource.Types.TYPE_HTML;
                case enmBinaryType.ImageStream:
                    return "ImageStream"; // Not really MS, new Maui Nugget
                default:
                    {
                        string ext = Path.GetExtension(bintypeasstring.ToLower());
                        if (string.IsNullOrEmpty(ext) || ext.Length > 4)
                        {
                            return "Binary";
                        }
                        else
                        {
                            // Make first letter uppercase
                            return (ext.Substring(1, 1).ToUpper() + ext.Substring(2));
                        }
                    }
            }
        }

        #region public methods

        /// <summary>
        /// Derives the type from the extension of id, so id also serves as the file name for the
        /// default type key in ResourceTypeMapping.
        /// </summary>
        public static byte[] BinaryResourceToFromPassolo(string id, byte[] data, enmParsingTypes action, bool writealways = false)
        {
            return BinaryResourceToFromPassolo(BinaryResourceHelper.FilenameExtensionToBinaryType(id), id, data, action, writealways);
        }

        /// <summary>
        /// Relies on the GlobalParseData singleton holding the project settings and the custom file
        /// used below.
        /// </summary>
        public static byte[] BinaryResourceToFromPassolo(enmBinaryType bintype, string id, byte[] data, enmParsingTypes action, bool writealways = false)
        {
            ProjectSettings ps = GlobalParseData.Singleton().ProjectSettings;

            // Check if we should skip extracting this according to the settings
            enmBinaryType typeClass = BinaryResourceHelper.GetBinaryTypeClass(bintype);
            // Skip follows the setting for the type's class: images use IsExtractBitmaps, icons
            // and cursors use IsExtractIconsCursors, and everything else uses IsExtractBinaries.
            bool skip = false;
            if (typeClass == enmBinaryType.Bitmap)
            {
                if (!ps.IsExtractBitmaps)
                {
                    skip = true;
                }
            }
            else if (typeClass == enmBinaryType.Icon)
            {
                if (!ps.IsExtractIconsCursors)
                {
                    skip = true;
                }
            }
            else
            {
                if (!ps.IsExtractBinaries)
                {
                    skip = true;
                }
            }

            // Without writealways, a skipped resource is never registered and its bytes come back
            // as given. With writealways it is registered but flagged as excluded.
            if (skip && !writealways)
            {
                return data; // Unchanged
            }

            // Convert to customresource
            bool unicode = (action == enmParsingTypes.Check);
            // The unicode flag passed to CreateResData is true only for Check runs.
            Pass.AddIn.Core.CPAIResData rd = GlobalParseData.Singleton().CustomFile.CreateResData(data, data.Length, unicode);

            Pass.AddIn.Core.CPAIResource customres = GlobalParseData.Singleton().CustomFile.HandleInternalResourceG(ResourceTypeMapping(bintype, id), id, rd);
            // A null resource aborts with an exception naming the id.
            if (customres == null)
            {
                throw new Exception(string.Format(" Error handling binary resource {0}", id));
            }

            // Set skip property if needed
            customres.SetProperty(enmResourceProperties.BinaryResource_Excluded, skip ? 1 : 0);

            // Get data back into string if specified and not skipped (No use in getting or sending that 'thing' back in when skipping)
            if (action == enmParsingTypes.Check && !skip)
            {
                // Only a Check run on a non-skipped resource replaces data with the resource
                // data's contents; every other path returns the input array.
                data = rd.GetMem();
            }

            // Cleanup
            GlobalParseData.Singleton().CustomFile.DestroyResData(rd);

            return data; // Might have changed!
        }

        #endregion
    }
}
