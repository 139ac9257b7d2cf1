using Pass.AddIn.Core;
using System;
using System.Collections;
using System.IO;
using System.Xml;

namespace BelviVel.Components
{
    /// <summary>
    /// Class to manage my files. It creates the resources compatible with files.
    /// </summary>
    class LayoutsManager
    {
        private ArrayList _layoutTypes;
        private CPAICustomFile _customFile;

        #region Methods
        /// <summary>
        /// Create an object to manage Android Layouts type file.
        /// </summary>
        /// <param name="customFile">Current project</param>
        internal LayoutsManager(CPAICustomFile customFile)
        {
            _customFile = customFile;

            // A file counts as a layout only if its root element is one of these exact names;
            // custom or fully qualified roots are not listed.
            _layoutTypes = new ArrayList();
            _layoutTypes.Add("TableLayout");
            _layoutTypes.Add("LinearLayout");
            _layoutTypes.Add("AbsoluteLayout");
            _layoutTypes.Add("RelativeLayout");
            _layoutTypes.Add("ScrollView");
            _layoutTypes.Add("TabHost");
        }

        /// <summary>
        /// List all xml layout files inside a given folder
        /// </summary>
        /// <param name="layoutsFolderPath">Absolute path to folder that contain layouts xml files</param>
        internal void ListContent(string layoutsFolderPath)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(layoutsFolderPath);
            FileInfo[] fileInfos = directoryInfo.GetFiles();

            foreach (FileInfo fileInfo in fileInfos)
            {
                if (ValidateLayoutXML(fileInfo.FullName))
                {
                    // Every layout file ends up in the same "Android Layouts" node with language
                    // 0, and the file itself is identified by the LayoutData path.
                    CPAIResource resource =
                        _customFile.HandleResource
                        (
                            "Android Layouts", // added to parent node
                            Path.GetFileNameWithoutExtension(fileInfo.Name), // one resource a layout file
                            0,
                            0
                        );
                    if (resource != null)
                    {
                        resource.SetProperty(enmResourceProperties.rpViewerID, "Android Layout Parser:Android");
                        resource.SetProperty(enmResourceProperties.rpKind, (int)ResourceKindTypes.rkText);
                        // A relative path inside the unpacked package, such as
                        // res\layout\main.xml, that the viewer resolves later.
                        resource.SetProperty("LayoutData", Path.Combine("res\\layout", Path.GetFileName(fileInfo.FullName)));
                    }
                }
            }
        }
        /// <summary>
        /// Verify if xml file is an Android Layout.
        /// </summary>
        /// <param name="filename">Absolute path to the xml file to validate</param>
        /// <returns>
        /// True if xml file is an Android Layout, false otherwise.
        /// </returns>
        private bool ValidateLayoutXML(string filename)
        {
            // Any file that is not well-formed XML will throw here and stop the whole listing.
            using (XmlReader xmlReader = XmlReader.Create(filename))
            {
                while (xmlReader.Read())
                {
                    // Stops at the first element found at depth 0, so only the root element
                    // matters.
                    if (_layoutTypes.Contains(xmlReader.Name) && (xmlReader.Depth == 0))
                    {
                        return true;
                    }
                }
                return false;
            }
        }      
        #endregion
    }
}
