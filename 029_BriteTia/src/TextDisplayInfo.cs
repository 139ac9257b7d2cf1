using System.Data;
using System.IO;
using Pass.AddIn.Core;

namespace BriteTia
{
    ///<summary>
    /// Provides the source file of a resource for text display
    ///</summary>
    public class TextDisplayInfo : IPAINetStandardResourceInfo
    {
        /// <summary>
        /// Creates a new TextDisplayInfo object
        /// </summary>
        /// <param name="resource">resource to display</param>
        /// <param name="addin">current add-in</param>
        public TextDisplayInfo(CPAIResource resource, CPAIAddIn addin)
        {
            _resource = resource;
            _addin = addin;
        }

        /// <summary>
        /// Releases the object
        /// </summary>
        public int Destroy()
        {
            return 0;
        }

        /// <summary>
        /// Returns the path of the file to display
        /// </summary>
        /// <param name="filepath">path of the file</param>
        /// <param name="bTemporary">true if the file is a temporary file</param>
        public int GetData(ref string filepath, ref bool bTemporary)
        {
            // Both provider names are read: the current one for resources parsed by this add-in
            // and the original one for resources taken over by another provider.
            string sOriginalProviderName = _resource.GetProperty(enmDefaultResourceProperties.DEF_RESPROP_ORG_PROVIDER_NAME).ToString();
            string sProviderName = _resource.GetProperty(enmDefaultResourceProperties.DEF_RESPROP_PROVIDER_NAME).ToString();

            if (sProviderName == "AddIn:HTML Parser")
            {
                CPAIStringList strList = _resource.GetStringList();
                // A resource parsed by this add-in already has its source stored as a file, so
                // that file is shown directly and is not temporary.
                filepath = strList.GetResFile(_addin, enmResFileStoreType.FST_ORG_SUFFIX, "file");
                bTemporary = false;
            }
            else if (sOriginalProviderName == "AddIn:HTML Parser")
            {
                //reprovided resource

                filepath = Path.GetTempFileName();
                // A taken-over resource has no stored file, so the page bytes are written to a new
                // temporary file and the caller is told it is temporary.
                byte[] htmlPage = _resource.GetProperty("HTMLPage") as byte[];

                // GetTempFileName has already created an empty file, so OpenOrCreate opens that
                // file.
                FileStream fileStream = new FileStream(filepath, FileMode.OpenOrCreate);

                fileStream.Write(htmlPage, 0, htmlPage.Length);
                fileStream.Flush();
                fileStream.Close();

                bTemporary = true;
            }

            // Zero is returned for every provider; when neither name matches, filepath and
            // bTemporary stay as the caller passed them.
            return 0;
        }

        /// <summary>
        /// Returns the text position of a token
        /// </summary>
        public int GetTokenTextPosition(CPAIToken token, ref int line, ref int col, ref int len)
        {
            return 0;
        }

        /// <summary>
        /// Returns the display type
        /// </summary>
        public int GetType()
        {
            return 0;
        }

        #region Private Fields

        private CPAIAddIn _addin = null;
        private CPAIResource _resource = null;

        #endregion // Private Fields

        #region IPAINetStandardResourceInfo Members

        int IPAINetStandardResourceInfo.GetData(ref string filepath, ref bool bTemporary)
        {
            return GetData(ref filepath, ref bTemporary);
        }

        int IPAINetStandardResourceInfo.GetTokenTextPosition(CPAIToken token, ref int line, ref int col, ref int len)
        {
            return GetTokenTextPosition(token, ref line, ref col, ref len);
        }

        int IPAINetStandardResourceInfo.Destroy()
        {
            return Destroy();
        }
        #endregion
    } // TextDisplayInfo
}
