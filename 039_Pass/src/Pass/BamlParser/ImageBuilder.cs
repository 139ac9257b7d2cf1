/*
 * Resolves an Image's Source when ordinary property conversion leaves it null, by searching the
 * main assembly's embedded resources for a matching name. The base SetValueProperty is tried
 * first. The search runs only if Source is still null and a main assembly is loaded. Each manifest
 * resource is copied into memory and either matched directly by name suffix or, if it is a
 * .resources container, scanned for an entry of the same name whose value is a stream. A match is
 * decoded into a BitmapImage and assigned to the Image; exceptions go to DotNetLog.Fail.
 */
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Pass.BamlParser.App;
using System.IO;
using System.Resources.Extensions;
using System.Resources;
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
    internal class ImageBuilder : ClrObjectBuilder
    {
        public ImageBuilder(BamlElement element, object parent, ClrObjectBuilder parentBuilder)
            : base(element, parent, parentBuilder)
        {
        }

        protected override void SetValueProperty(BamlProperty property)
        {
            if (property.PropertyDeclaration.Name == "Source")
            {
                base.SetValueProperty(property);

                Image img = Instance as Image;
                if (img == null)
                {
                    return;
                }

                if (img.Source == null)
                {
                    if (BamlHelper.BamlAssemblyManager.HaveMainAssembly() == false)
                    {
                        return;
                    }

                    try
                    {
                        string[] resNames = BamlHelper.BamlAssemblyManager.GetMainAssemblyManifestResourceNames();
                        // The source is lowercased and stripped of leading '/' and '.' characters,
                        // so "/Images/Logo.png" becomes "images/logo.png".
                        string sourceName = property.Value.ToString().ToLower();
                        sourceName = TrimStartPath(sourceName);

                        foreach (string resName in resNames)
                        {
                            IDotNetStream resStream = BamlHelper.BamlAssemblyManager.GetMainAssemblyManifestResourceStream(resName);

                            MemoryStream resMemStream = GetMemStream(resStream);

                            // Manifest names use dots for folders, so "images/logo.png" matches a
                            // manifest name ending in ".images.logo.png". A match loads the image
                            // but the loop continues, so a later match would replace it.
                            if (resName.ToLower().EndsWith("." + sourceName.Replace('/', '.')))
                            {
                                LoadImage(resMemStream, img);
                            }
                            else
                            {
                                string extension = Path.GetExtension(resName);

                                if (!string.IsNullOrEmpty(extension) && extension.Equals(".resources"))
                                {
                                    DeserializingResourceReader reader = new DeserializingResourceReader(resMemStream);

                                    var enumerator = reader.GetEnumerator();

                                    while (enumerator.MoveNext())
                                    {
                                        string entryName = enumerator.Key.ToString();

                                        // Inside a .resources container the whole entry name is
                                        // compared in lowercase with the trimmed source, without
                                        // turning slashes into dots. The first matching entry ends
                                        // the search either way: if it is not a stream, or its
                                        // value is not a Stream, nothing is loaded.
                                        if (entryName.ToLower() == sourceName)
                                        {
                                            if (!IsStreamResource(reader, entryName))
                                            {
                                                return;
                                            }

                                            Stream data = enumerator.Value as Stream;
                                            if (data == null)
                                            {
                                                return;
                                            }

                                            LoadImage(data, img);
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (System.Exception exception)
                    {
                        DotNetLog.Fail(exception, "");
                    }
                }
            }
            else
            {
                base.SetValueProperty(property);
            }
        }

        /// <summary>
        /// Counts leading '/' and '.' characters and drops them: for "../img.png" n reaches 3 and
        /// "img.png" is returned, and a string made only of such characters becomes empty.
        /// </summary>
        private string TrimStartPath(string resourceName)
        {
            int n = 0;

            while ((n < resourceName.Length) && ((resourceName[n] == '/') || (resourceName[n] == '.')))
            {
                n++;
            }

            if (n != 0)
            {
                return resourceName.Substring(n);
            }
            else
            {
                return resourceName;
            }
        }

        /// <summary>
        /// Enumerates the reader again from the start and reports whether the first entry with this
        /// exact name holds a Stream value; a name that is not found gives false.
        /// </summary>
        private bool IsStreamResource(DeserializingResourceReader reader, string resourceName)
        {
            var entries = reader.GetEnumerator();
            while (entries.MoveNext())
            {
                if (entries.Key.ToString() == resourceName)
                    return entries.Value is Stream;
            }
            return false;
        }

        /// <summary>
        /// Copies the whole stream into a byte array with one Read call, with the length cast to
        /// int, and wraps it in a MemoryStream for the resource reader and the bitmap decoder.
        /// </summary>
        private MemoryStream GetMemStream(IDotNetStream stream)
        {
            byte[] bytes = new byte[stream.Length];
            stream.Read(ref bytes, 0, (int)stream.Length);
            return new MemoryStream(bytes);
        }

        /// <summary>
        /// BeginInit and EndInit bracket the StreamSource assignment, so the bitmap is created from
        /// the stream when EndInit runs.
        /// </summary>
        private void LoadImage(Stream data, Image target)
        {
            BitmapImage img = new BitmapImage();
            img.BeginInit();
            img.StreamSource = data;
            img.EndInit();
            target.Source = img;
        }
    }
}
