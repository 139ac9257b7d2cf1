using System;
using System.Collections;
using System.IO;
using System.Xml;
using Pass.AddIn.Core;

namespace BelviVel.Components
{
    /// <summary>
    /// Class to manage my files. It creates the resources compatible with files.
    /// </summary>
    class StringListsManager
    {
        private ArrayList _stringlistTypes;
        private CPAICustomFile _customFile;

        #region Methods
        /// <summary>
        /// Create an object to manage Android strings type file.
        /// </summary>
        /// <param name="customFile">Current project</param>
        internal StringListsManager(CPAICustomFile customFile)
        {
            _customFile = customFile;
            // A file qualifies if any element at depth 1, meaning a direct child of the root, has
            // one of these names.
            _stringlistTypes = new ArrayList();
            _stringlistTypes.Add("string");
            _stringlistTypes.Add("string-array");
            _stringlistTypes.Add("plurals");
        }

        /// <summary>
        /// List all xml string files inside a given folder
        /// </summary>
        /// <param name="stringlistsFolderPath">Absolute path to folder that contain lists of strings xml files</param>
        /// <param name="languageID">Language to TRANSLATE into</param>
        internal void ListContent(string stringlistsFolderPath, int languageID)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(stringlistsFolderPath);
            FileInfo[] fileInfos = directoryInfo.GetFiles();

            foreach (FileInfo fileInfo in fileInfos)
            {
                //check if is a string xml
                if (ValidateStringsXML(fileInfo.FullName))
                {
                    // One resource is handled per qualifying file, all under the same parent node
                    // and language.
                    CPAIResource resource =
                        _customFile.HandleResource
                        (
                            "Android Strings", // added to parent node
                            "Strings", // resource have to be compatible with Strings node kind
                            languageID,
                            0
                        );
                    if (resource != null)
                    {
                        resource.SetProperty(enmResourceProperties.rpViewerID, "Android Strings Parser:Android");
                        resource.SetProperty(enmResourceProperties.rpKind, (int)ResourceKindTypes.rkString);
                    }
                }
            }
        }

        /// <summary>
        /// Parse all xml string files inside a given folder.
        /// </summary>
        /// <param name="androidParser">Android managers that will create resources in Passolo into associated project.</param>
        /// <param name="stringlistsFolderPath">Absolute path to folder that contains strings xml</param>
        /// <param name="languageID">Language to TRANSLATETO</param>
        internal void ParseContent(AndroidParser androidParser, string stringlistsFolderPath, int languageID)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(stringlistsFolderPath);
            FileInfo[] fileInfos = directoryInfo.GetFiles();

            foreach (FileInfo fileInfo in fileInfos)
            {
                // check if is a string xml
                if (ValidateStringsXML(fileInfo.FullName))
                {
                    // Parses with the same check as ListContent, so the same files are listed and
                    // parsed.
                    androidParser.ParseFile(fileInfo.FullName, true);
                }
            }
        }

        /// <summary>
        /// Verify if xml file is an Android string resources listing.
        /// </summary>
        /// <param name="filename">Absolute path to the xml file to validate</param>
        /// <returns>
        /// True if xml file is an Android string listing, false otherwise.
        /// </returns>
        private bool ValidateStringsXML(string filename)
        {
            // Depth 1 assumes a single <resources> root, so items nested deeper are never checked.
            // Malformed XML throws.
            using (XmlReader xmlReader = XmlReader.Create(filename))
            {
                while (xmlReader.Read())
                {
                    if (_stringlistTypes.Contains(xmlReader.Name) && (xmlReader.Depth == 1))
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
