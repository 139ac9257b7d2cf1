using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using System;
using System.IO;
using System.Windows.Forms;

namespace BelviVel.Components
{
    /// <summary>
    /// Supplies the preview file and the token positions for one resource.
    /// </summary>
    public class TextDisplayInfo : IPAINetStandardResourceInfo
    {
        private CPAIAddIn _addin;
        private readonly CPAIResource _resource;

        public TextDisplayInfo(CPAIResource resource, CPAIAddIn paiAddIn)
        {
            _addin = paiAddIn;
            _resource = resource;
        }

        /// <summary>
        /// The explicit interface members forward to the public methods of the same name.
        /// </summary>
        int IPAINetStandardResourceInfo.GetData(ref string filepath, ref bool bTemporary) {
            return GetData(ref filepath, ref bTemporary);
        }

        int IPAINetStandardResourceInfo.GetTokenTextPosition(CPAIToken token, ref int line, ref int col, ref int len) {
            return GetTokenTextPosition(token, ref line, ref col, ref len);
        }

        int IPAINetStandardResourceInfo.Destroy() {
            return Destroy();
        }

        public int Destroy() {
            return NetConstants.PAIOK;
        }

        /// <summary>
        /// Indicates the source file to show.
        /// </summary>
        /// <param name="filepath">The reply with the full path.</param>
        /// <param name="bTemporary">The reply if the file has to be deleted after use.</param>
        /// <returns>PAIOK</returns>
        public int GetData(ref string filepath, ref bool bTemporary) {
            // The host receives a temp copy flagged as temporary, so deleting it after use leaves
            // the source and the unpacked files in place.
            string sourceFile = _resource.GetStringList().GetFileOptions().GetProperty(CustFileProperty.SourceFile) as string;
            if (sourceFile != null) {
                try {
                    if (APKTools.IsApk(sourceFile)) { //unpack ebedded source files first
                        Cursor.Current = Cursors.WaitCursor;
                        string unpackPath;
                        // For APK sources the preview file is the resource's StringListFile below
                        // res in the unpacked archive.
                        unpackPath = EnsureApkSources(sourceFile);
                        string subPath = (string)_resource.GetProperty("StringListFile");
                        sourceFile = Path.Combine(unpackPath, "res", subPath);
                        Cursor.Current = Cursors.Default;
                    }
                    string tempFile = Path.GetTempFileName();
                    File.Copy(sourceFile, tempFile, true);

                    filepath = tempFile;
                    bTemporary = true;
                    return NetConstants.PAIOK;
                }
                catch (Exception) { }
            }
            // Any failure, including a missing source property, returns -1 with no path.
            filepath = null;
            bTemporary = false;
            return -1;
        }

        /// <summary>
        /// Indicates the relative position in domain of the given token.
        /// </summary>
        /// <param name="token">The token to query.</param>
        /// <param name="line">The reply with line number.</param>
        /// <param name="col">The reply with the column number.</param>
        /// <param name="len">The reply with the length of token.</param>
        /// <returns>PAIOK</returns>
        public int GetTokenTextPosition(CPAIToken token, ref int line, ref int col, ref int len) {
            line = GetTextPosition(token, "Line");
            col = GetTextPosition(token, "Column");
            len = GetTextPosition(token, "Length");
            return NetConstants.PAIOK;
        }

        private int GetTextPosition(CPAIToken token, string property) {
            object o = token.GetProperty(property);
            if (o != null) {
                return (int)o;
            }
            // A token without the property reports -1.
            return -1;
        }

        /// <summary>
        /// Indicates the resource type to display.
        /// </summary>
        /// <returns>0 = single resource</returns>
        public int GetType() {
            return 0; //we want the single resource here
        }

        ///<summary>
        /// Checks if source apk file must be unpacked or refreshed. 
        /// Source apk files must be unpacked first to get access to resource files. 
        ///</summary>
        /// <param name="sourceFile">the source file to check</param>
        private string EnsureApkSources(string sourceFile) {
            string packedPath = "";
            string packPath = "";
            if (APKTools.IsApk(sourceFile)) { //unpack sources first
                Cursor.Current = Cursors.WaitCursor;
                // Reads back the archive stored as "ApkSource" during media processing, passing
                // 512 as the buffer length. If nothing is stored, an empty path is returned.
                if (_resource.GetResFile("ApkSource", ref packedPath, 512) == NetConstants.PAIOK) { //read resource first
                    packPath = APKTools.GetUnpackedAPKPath(sourceFile, false);
                    APKTools.UnpackAPK(packedPath, packPath, false);
                }
                Cursor.Current = Cursors.Default;
            }
            return packPath;
        }
    }
}
