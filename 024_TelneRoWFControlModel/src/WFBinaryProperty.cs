/*
 * Models a resource property holding binary data such as a bitmap, icon, cursor, image list
 * stream, byte array or memory stream, and converts it to and from raw bytes. ExtractBinaryData
 * classifies the object and returns its bytes in a BinaryData. SetBinaryData takes bytes back and
 * rebuilds an object of the same kind as the current one. For stream values,
 * loadStreamDataAsString and saveStringDataToStream move the content between the stream and the
 * propertyValueAsString text as UTF-8, and containsXmlData checks that text for an XML
 * declaration.
 */
using DotNetCoreSupport.Common;
using DnDotNet.ReflectionHelper;
using ReflectionHelper;
using System;
using System.ComponentModel;
using System.IO;
using System.Text;

namespace DnDotNet.WFControlModel
{
    #region __WFBinaryReference
    /// <summary>
    /// Immutable once built: Reference has a private setter and is assigned only in the
    /// constructor.
    /// </summary>
    [Serializable]
    public class __WFBinaryReference : IDotNetFormBinaryReference
    {
        /// <summary>
        /// Contains reference to external resx if not empty. All images will be placed there.
        /// </summary>
        public string Reference { get; private set; }

        public __WFBinaryReference(string reference)
        {
            Reference = reference;
        }
    }
    #endregion // __WFBinaryReference

    #region class WFBinaryProperty
    [Serializable]
    public class WFBinaryProperty : WFSimpleProperty
    {
        /// <summary>
        /// Starts false in both constructors; nothing in this class sets it.
        /// </summary>
        public bool Changed { get; set; }
        private enum CopyMode
        {
            OriginalFramework = 0,
            CurrentFramework = 1,
            ByteArray = 2
        }

        public string propertyValueAsString { get; set; }

        public WFBinaryProperty(string id, string type, object obj, bool addbyaddrange = false)
            : base(id, type, obj, addbyaddrange)
        {
            Changed = false;
        }

        public WFBinaryProperty(WFBinaryProperty other, bool deepcopy)
            : base(other, deepcopy)
        {
            Changed = false;
        }

        #region IWFProperty Members

        public override void Accept(ICMVisitor visitor)
        {
            visitor.VisitWFBinaryProperty(this);
        }

        #endregion

        public bool containsXmlData()
        {
            if (propertyValueAsString == null)
            {
                return false;
            }
            else
            {
                // True only when the loaded text begins with an XML declaration, with nothing
                // before it.
                return propertyValueAsString.StartsWith("<?xml");

            }
        }

        public void loadStreamDataAsString()
        {
            if (Obj is System.IO.Stream)
            {
                Stream oStream = Obj as Stream;
                if (Obj != null)
                {
                    // Reads as UTF-8 from the stream's current position to its end; the stream is
                    // not rewound first.
                    StreamReader sr = new StreamReader(oStream, Encoding.UTF8);
                    propertyValueAsString = sr.ReadToEnd();
                }
            }
        }

        public void saveStringDataToStream()
        {
            if (Obj is System.IO.Stream)
            {
                // Works only when the current object is already a Stream; the text replaces it
                // with a new MemoryStream through SetData.
                MemoryStream memStream = new MemoryStream();
                if (Obj != null)
                {
                    // Encoding.UTF8 makes the writer emit a byte order mark at the start of the
                    // new stream, which the StreamReader in loadStreamDataAsString recognises and
                    // drops again.
                    StreamWriter sw = new StreamWriter(memStream, Encoding.UTF8);
                    sw.Write(propertyValueAsString);
                    sw.Flush();
                    SetData(memStream);
                }
            }
        }

        private byte[] ConvertImageToBytes(object data, string imgType)
        {
            string objClassPath = DotNetHelper.GetObjectTypeAssemblyQualifiedName(data);
            // Builds the converter's assembly-qualified name by keeping everything from the first
            // comma of the object's name and swapping the type part, so "System.Drawing.Bitmap,
            // System.Drawing" becomes "System.Drawing.ImageConverter, System.Drawing"; only names
            // ending in ".Icon" get IconConverter, and cursors fall into the ImageConverter case.
            if (imgType.EndsWith(".Icon"))
                objClassPath = "System.Drawing.IconConverter" + objClassPath.Substring(objClassPath.IndexOf(','));
            else
                objClassPath = "System.Drawing.ImageConverter" + objClassPath.Substring(objClassPath.IndexOf(','));
            return DotNetHelper.ConvertImageToBytes(data, objClassPath);
        }

        public BinaryData ExtractBinaryData()
        {
            if (_Obj == null)
                return null;

            BinaryData res = new BinaryData();
            // Stream values are classified by the file extension in the ID rather than by content;
            // extensions that map to Other or Binary give no data at all.
            if (_Type.StartsWith("System.IO.MemoryStream, "))
            {
                enmBinaryType bdt = BinaryResourceHelper.FilenameExtensionToBinaryType(_ID);
                if (bdt == enmBinaryType.Other || bdt == enmBinaryType.Binary)
                    return null;
                DotNetLog.Check("TODO# ExtractBinaryData System.IO.MemoryStream");
                Stream stream = _Obj as Stream;
                if (stream == null)
                    return null;
                // Rewinds a seekable stream to 0 and reads with a single Read call, so it assumes
                // that Read fills the whole buffer.
                if (stream.CanSeek)
                    stream.Position = 0;
                byte[] rv = new byte[stream.Length];
                stream.Read(rv, 0, (int)stream.Length);

                res.DataType = bdt;
                res.Data = rv;
                return res;
            }

            string typeName = DotNetHelper.GetObjectTypeFullName(_Obj);
            // The remaining checks go by the suffix of the runtime object's full type name, not by
            // the declared _Type.
            if (typeName.EndsWith("System.Byte[]"))
            {
                res.DataType = enmBinaryType.Binary;
                res.Data = DotNetHelper.GetObjectToByteArray(_Obj);
                return res;
            }

            if (typeName.EndsWith("System.Windows.Forms.ImageListStreamer"))
            {
                res.DataType = enmBinaryType.ImageStream;

                res.Data = DotNetHelper.SerializeImageListStreamer(_Obj);
                return res;
            }

            if (typeName.EndsWith(".Icon"))
                res.DataType = enmBinaryType.Icon;
            else if (typeName.EndsWith(".Cursor"))
                res.DataType = enmBinaryType.Cursor;
            else if (typeName.EndsWith(".Bitmap"))
                res.DataType = enmBinaryType.Bitmap;
            else
                res.DataType = enmBinaryType.Other;

            res.Data = ConvertImageToBytes(_Obj, typeName);
            // Bitmaps are refined after conversion to the concrete image format reported by
            // DotNetHelper.GetImageBinaryType.
            if (res.DataType == enmBinaryType.Bitmap)
                res.DataType = DotNetHelper.GetImageBinaryType(_Obj);
            return res;
        }

        public void SetBinaryData(byte[] bindata)
        {
            // The type name is taken from the current object, so the new bytes are shaped into
            // whatever kind of value the property held before; null bytes leave it unchanged.
            string objType=DotNetHelper.GetDotNetTypeName(_Obj);
            if (bindata == null)
                return;
            if (objType.EndsWith("System.Byte[]"))
            {
                _Obj = bindata;
                return;
            }
            if (objType.Equals("System.IO.MemoryStream"))
            {
                MemoryStream ms = new MemoryStream();
                // Writing leaves the new stream's position at its end; ExtractBinaryData rewinds
                // seekable streams before reading.
                ms.Write(bindata, 0, bindata.Length);
                ms.Flush();
                
                _Obj = ms;
                return;
            }
            _Obj = ConvertImageFromBytes(bindata, _Obj);
        }

        // cez image type da se konvertne soodvetstvashtoto binarno data
        private object ConvertImageFromBytes(object data, object typereference)
        {
            // When no converter is found, or an exception is caught and passed to DotNetLog.Fail,
            // the object given as type reference is returned, so the property keeps its old value.
            object ret = typereference;

            try
            {
                IDotNetObject dotnetObj = typereference as IDotNetObject;
                if (dotnetObj != null)
                {
                    byte[] bytes = data as byte[];
                    if (bytes != null)
                    {
                        data = dotnetObj.ConvertImageFromBytes(bytes);
                        return data;
                    }
                    DotNetLog.Error("ConvertImageFromBytes bad param", true);
                }

                TypeConverter tc = TypeDescriptor.GetConverter(typereference.GetType());
                if(tc == null)
                    return ret;

                ret = tc.ConvertFrom(data);
                
                return ret;
            }
            catch(Exception ex)
            {
                DotNetLog.Fail(ex, "ConvertImageFromBytes");
                return ret;
            }
        }
    }
    #endregion
}
