/*
 * Feeds a resource's source display in the host. GetData copies the file's original source to a
 * temporary file and marks it as temporary. GetTokenTextPosition reads the token's Line, Column
 * and Length properties and uses -1 for any that is missing.
 */
using Pass.AddIn.Core;
using System;
using System.IO;

namespace PeldeZo.Components
{
    public class TextDisplayInfo : IPAINetStandardResourceInfo
    {
        private CPAIAddIn _addin;
        private readonly CPAIResource _resource;

        public TextDisplayInfo(CPAIResource resource, CPAIAddIn paiAddIn)
        {
            _addin = paiAddIn;
            _resource = resource;
        }

        public int Destroy()
        {
            return 0;
        }

        public int GetData(ref string filepath, ref bool bTemporary)
        {
            // The source path comes from the file options of the resource's string list; a null or
            // non-string value skips the copy.
            var original = _resource.GetStringList().GetFileOptions().GetProperty(CustFileProperty.pcpSrcFile) as string;
            if (original != null)
            {
                try
                {
                    // The overwrite flag is needed because GetTempFileName has already created an
                    // empty file at that path.
                    string tempFile = Path.GetTempFileName();
                    File.Copy(original, tempFile, true);
                    filepath = tempFile;
                    bTemporary = true;
                    return 0;
                }
                catch (Exception e)
                {
                    Tools.WriteWarningLog(e.Message);
                }
            }

            filepath = null;
            bTemporary = false;


            return -1;
        }

        public int GetTokenTextPosition(CPAIToken token, ref int line, ref int col, ref int len)
        {
            line = GetTextPosition(token, PropertyNames.Line);
            col = GetTextPosition(token, PropertyNames.Column);
            len = GetTextPosition(token, PropertyNames.Length);

            return 0;
        }

        private int GetTextPosition(CPAIToken token, string property)
        {
            var value = token.GetProperty(property, PropSelectionType.pstSelectDefault);
            if (value != null)
            {
                // The unboxing expects an int; any other boxed type throws InvalidCastException.
                return (int)value;
            }
            return -1;
        }

        public int GetType()
        {
            return 0;
        }

        /// <summary>
        /// The explicit interface members forward to the public methods, so both ways of calling
        /// behave the same.
        /// </summary>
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
    }
}
