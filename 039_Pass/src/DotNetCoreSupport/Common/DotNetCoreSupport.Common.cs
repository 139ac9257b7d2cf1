/*
 * Wraps raw .NET objects, streams and types behind the IDotNet* interfaces, so callers hold opaque
 * handles instead of WinForms objects. Before any reflection call, DotNetType.GetObject and
 * GetObjects turn those handles back into raw objects, and results are wrapped again in
 * DotNetObject. DotNetSerializer and ObjectPack turn property values into byte blobs and read them
 * back. Each blob is UTF-8 text: a signature, a type tag, a newline, then either a form binary
 * reference or a TypeConverter invariant string. Image lists use their own length-prefixed binary
 * layout. DotNetType also answers design-time questions about a type, and keeps a static
 * per-type-name cache of whether constructing it succeeded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Windows.Forms;
using System.Text;

using DotNetCoreSupport.Common.Editor;

namespace DotNetCoreSupport.Common
{
    /// <summary>
    /// Handle around any object, null included, that callers pass back through the interface;
    /// members that delegate to DotNetCoreFrameworkCommon hand it the wrapped object as is.
    /// </summary>
    public class DotNetObject : IDotNetObject
    {
		/// <summary>
		/// The wrapped value; the SetObjectValue overloads replace it, so one wrapper can point at
		/// different objects over its life.
		/// </summary>
		private object Object;

        public DotNetObject(object @object)
        {
            this.Object = @object;
        }

        public bool IsNull()
        {
            return (this.Object == null);
        }

        public object GetObject()
        {
			return Object;
        }
        
        /// <summary>
        /// A null wrapped object gives the literal text "null" here and in GetTypeFullName instead
        /// of throwing.
        /// </summary>
        public string GetTypeName()
        {
			if(Object != null)
				return Object.GetType().Name;
			return "null";
        }
        
        public string GetTypeFullName()
        {
			if(Object != null)
				return Object.GetType().FullName;
			return "null";
        }

        public string GetTypeAssemblyQualifiedName()
        {
            return Object.GetType().AssemblyQualifiedName;
        }

        public string GetToString()
        {
			return Object.ToString();
        }
        
        public int GetToInt()
        {
			return Convert.ToInt32(Object);
        }
        
        /// <summary>
        /// Array covariance makes a string[] pass the object[] test too, so its length is returned;
        /// any non-array or value-type array gives -1.
        /// </summary>
        public int GetToObjectArrayLength()
        {
			if(Object is object[])
	        	return ((object[]) Object).Length;
	        return -1;
        }
       
        /// <summary>
        /// Each item comes back in a fresh wrapper, null items included; an index out of range
        /// throws from the array access.
        /// </summary>
        public object GetToObjectArrayItem(int index)
        {
			if(Object is object[])
	        	return new DotNetObject( ((object[]) Object)[index] );
	        return null;
        }
        
        public byte[] GetToByteArray()
        {
			return (byte[]) Object;
        }
        
        public string GetObjectIsComplexProperty()
        {
            return DotNetCoreFrameworkCommon.GetObjectIsComplexProperty(Object);
        }
       
        public DotNetObjectValue GetObjectValue(string id, bool localizable)
        {
            return DotNetCoreFrameworkCommon.GetObjectValue(Object, id, localizable);
        }

        /// <summary>
        /// The helper computes the replacement value and receives the changed flag by reference, so
        /// the caller's flag reflects whatever the helper sets.
        /// </summary>
        public void SetObjectValue(DotNetObjectValue val, ref bool changed)
        {
            Object = DotNetCoreFrameworkCommon.GetChangedValue(Object, val, ref changed);
        }

        public void SetObjectValue(IDotNetObject dotNetObj, ref bool changed)
        {
            Object = DotNetCoreFrameworkCommon.GetChangedValue(Object, dotNetObj, ref changed);
        }

        public bool GetFormIsAssignableFromObject()
        {
            return DotNetCoreFrameworkCommon.GetFormIsAssignableFromObject(Object);
        }

        public bool GetTypeIsDerivedFromControl()
        {
            return GetTypeIsDerivedFromControl(Object.GetType());
        }

        public static bool GetTypeIsDerivedFromControl(System.Type type)
        {
            return IsDerivedFrom(type, typeof(Control));
        }

        /// <summary>
        /// Walks the base-type chain comparing exact types, so only classes count; interfaces are
        /// never matched. For example, Button reaches Control through ButtonBase, so the check
        /// returns true.
        /// </summary>
        private static bool IsDerivedFrom(Type t, Type basetype)
        {
            while (t != null)
            {
                if (t.Equals(basetype))
                    return true;
                t = t.BaseType;
            }
            return false;
        }

        public IDotNetType GetObjectType()
        {
            System.Type type = this.Object.GetType();
            if (type == null) return null;
            return new DotNetType(type);
        }

        /// <summary>
        /// When no conversion happens the same reference comes back, so this wrapper is returned
        /// rather than a new one.
        /// </summary>
        public IDotNetObject ConvertFromInvariantString(string componentTypeName, string property)
        {
            object res = ConvertFromInvariantString(Object, componentTypeName, property);
            if (res == Object) return this;
            return new DotNetObject(res);
        }

        /// <summary>
        /// Only string values are converted. The property is looked up on the component type
        /// resolved from its name, and a string-typed property keeps the text. For example, type
        /// name of Button, property "Enabled" and value "False" give the boolean false through its
        /// TypeConverter.
        /// </summary>
        private object ConvertFromInvariantString(object value, string componentTypeName, string property)
        {
            if (!(value is string))
                return value;


            Type compType = null;
            PropertyInfo propInfo = null;

            // Type.GetType needs an assembly-qualified name for types outside the calling assembly
            // and core library; an unresolved name leaves propInfo null and the string unchanged.
            compType = System.Type.GetType(componentTypeName);

            if (compType != null)
                propInfo = compType.GetProperty(property);

            // Converter failures are swallowed so a bad string falls back to the original text
            // instead of aborting.
            try
            {
                if (propInfo != null && !(propInfo.PropertyType == typeof(string)))
                    value = TypeDescriptor.GetConverter(propInfo.PropertyType).ConvertFromInvariantString(value as string);
            }
            catch (Exception)
            {
            }

            return value;
        }

        /// <summary>
        /// A StringObjectPair gives its Value handle; anything else gives this wrapper, so callers
        /// can always use the result as the value.
        /// </summary>
        public IDotNetObject GetStringObjectPairValueIfAny()
        {
            DotNetCoreSupport.Common.Editor.StringObjectPair p = Object as DotNetCoreSupport.Common.Editor.StringObjectPair;
            if (p != null)
                return p.Value;
            return this;
        }

        public string GetStringObjectPairKeyIfAny()
        {
            DotNetCoreSupport.Common.Editor.StringObjectPair p = Object as DotNetCoreSupport.Common.Editor.StringObjectPair;
            if (p != null)
                return p.Key;
            return null;
        }

        /// <summary>
        /// Only a wrapped MethodInfo can be invoked; a ConstructorInfo is not a MethodInfo, so one
        /// from GetConstructorInfo yields null here. The target and arguments are unwrapped through
        /// DotNetType, and a null target suits static methods.
        /// </summary>
        public IDotNetObject InvokeMethod(IDotNetBase dotNetTarget, object[] dotNetArgs)
        {
            System.Reflection.MethodInfo minfo = Object as System.Reflection.MethodInfo;
            if (minfo != null)
            {
                object tg = DotNetType.GetObject(dotNetTarget);
                object[] args = DotNetType.GetObjects(dotNetArgs);
                object res = minfo.Invoke(tg, args);
                // A void or null return gives null rather than a wrapper around null.
                if (res == null)
                    return null;
                return new DotNetObject(res);
            }
            return null;
        }

        public bool IsString()
        {
            return Object is string;
        }

        public byte[] SerializeImageListStreamer()
        {
            return DotNetCoreFrameworkCommon.SerializeImageListStreamer(Object);
        }

        public byte[] ConvertImageToBytes(string typeString)
        {
            return DotNetCoreFrameworkCommon.ConvertImageToBytes(Object, typeString);
        }

        /// <summary>
        /// The converter for the wrapped object's runtime type builds a new object from the bytes;
        /// the wrapped object itself is left unchanged.
        /// </summary>
        public IDotNetObject ConvertImageFromBytes(byte[] data)
        {
            TypeConverter conv = TypeDescriptor.GetConverter(this.Object.GetType());
            if (conv == null) return null;
            return new DotNetObject(conv.ConvertFrom(data));
        }

        public string GetImageBinaryType()
        {
            return DotNetCoreFrameworkCommon.GetImageBinaryType(Object);
        }

        public IDotNetStream GetStream()
        {
            Stream s = Object as System.IO.Stream;
            if (s != null) return new DotNetStream(s);
            return null;
        }


        public bool TypeIs(string typeName)
        {
            return DotNetCoreFrameworkCommon.ObjectTypeIs(Object, typeName);
        }

        /// <summary>
        /// The ok flag comes from DotNetSerializer.CloneObject and tells whether a copy path was
        /// available for the runtime type.
        /// </summary>
        public IDotNetObject SerializeObject(ref bool ok)
        {
            return DotNetSerializer.CloneObject(Object, out ok);
        }

        public IDotNetComponent GetAsControl()
        {
            Control ctrl = Object as Control;
            if (ctrl == null) return null;
            return DotNetComponent.WrapComponent(ctrl);
        }

        /// <summary>
        /// Non-null only when the wrapped object implements IDotNetFormBinaryReference, which is
        /// also what StoreObjectAsBytes packs as a reference.
        /// </summary>
        public string GetFormBinaryReference()
        {
            IDotNetFormBinaryReference v = Object as IDotNetFormBinaryReference;
            if (v != null) return v.Reference;
            return null;
        }
    }

    /// <summary>
    /// Thin pass-through over a Stream; every member reads or moves the same underlying stream, so
    /// reads and SetPosition affect each other.
    /// </summary>
    public class DotNetStream : IDotNetStream
    {
        private System.IO.Stream Stream;

        public DotNetStream(System.IO.Stream stream)
        {
		    this.Stream = stream;
        }

        public bool CanRead
        {
            get
            {
                return this.Stream.CanRead;
            }
        }

        public long Length
        {
            get
            {
                return this.Stream.Length;
            }
        }

        public long Position
        {
            get
            {
                return this.Stream.Position;
            }
        }

        public System.IO.Stream GetStream()
        {
		    return this.Stream;
        }

        /// <summary>
        /// The buffer is passed by reference but never reassigned; the count actually read comes
        /// from Stream.Read and may be less than count.
        /// </summary>
        public int Read(ref byte[] buffer, int offset, int count)
        {
            return this.Stream.Read(buffer, offset, count);
        }

        public void SetPosition(long pos)
        {
            this.Stream.Position = pos;
        }

		/// <summary>
		/// The reader receives this wrapper, not the raw stream, so it shares the current position
		/// with other users of the wrapper.
		/// </summary>
		public IDotNetBinaryReader CreateDotNetBinaryReader(bool unicodeEncoding)
		{
			return new DotNetBinaryReader(this, unicodeEncoding);
		}
    }

    /// <summary>
    /// Static helpers that move values between live objects and byte blobs: packed property values,
    /// resources and image-list streams.
    /// </summary>
    public class DotNetSerializer
    {
        /// <summary>
        /// A binary reference is packed with its reference text under the fixed reference tag. Any
        /// other object is packed as its invariant string under an "I#"-prefixed assembly-qualified
        /// type tag. If no packed bytes come back, the value is marked null.
        /// </summary>
        public static DotNetObjectValue StoreObjectAsBytes(object obj)
	    {
            DotNetObjectValue val = new DotNetObjectValue();

            IDotNetFormBinaryReference binRef = obj as IDotNetFormBinaryReference;

            if (binRef != null)
            {
                byte[] bin = ObjectPack.Pack(binRef.Reference);
                val.SetAsBinary(bin);
            }
            else
            {
                byte[] data = ObjectPack.PackAsInvariant(obj);
                if (data == null)
                {
                    val.SetAsNull();
                    return val;
                }
                val.SetAsBinary(data);
            }
            return val;
	    }

        /// <summary>
        /// Only binary values that begin with the pack signature are restored; everything else logs
        /// an error and yields null. UnPack picks a binary reference or an invariant conversion
        /// from the type tag.
        /// </summary>
        public static object RestoreObjectFromBytes(DotNetObjectValue val)
        {
            if (val.IsBinary() == false) return null;

            byte[] bin = val.Data;

            if (ObjectPack.IsPacked(bin) == true)
                return ObjectPack.UnPack(bin);

            DotNetLog.Error("RestoreObjectFromBytes fail", true);

            return null;
        }

        /// <summary>
        /// Every resType other than "ImageStream" and "Binary" is read as a Bitmap from a stream
        /// copy of the data. "ImageStream" is decoded from the raw array. "Binary" is only logged,
        /// and a wrapper around null is returned.
        /// </summary>
        public static IDotNetObject DeserializeResource(byte[] data, string resType)
        {
            bool isPNG = (resType != "ImageStream") && (resType != "Binary");

            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            stream.Write(data, 0, data.Length);
            // The write leaves the stream positioned at its end, so it is rewound before Bitmap
            // reads from it.
            stream.Seek(0, System.IO.SeekOrigin.Begin);
            Object res = null;
            if (isPNG)
            {
                res = new Bitmap(stream);
            }
            else
            if (resType == "ImageStream")
                res = DeserializeImageListStreamer(data);
            else
                DotNetLog.Check("TODO# DeserializeResource type " + resType);
            return new DotNetObject(res);
        }

        internal static byte[] SerializeImageListStreamer(Object obj)
        {
            ImageListStreamer streamer = obj as System.Windows.Forms.ImageListStreamer;
            if (streamer == null) return null;
            return SerializeImageListStreamer(streamer);
        }

        /// <summary>
        /// Copies only through ICloneable, so how deep the copy goes depends on the type's own
        /// Clone; other types log an error and yield null.
        /// </summary>
        public static object CopyObject(object obj)
        {
            ICloneable c = obj as ICloneable;
            if (c == null)
            {
                DotNetLog.Error("Cannot CopyObject", true);
                return null;
    	    }
            return c.Clone();
        }

        /// <summary>
        /// Non-serializable types are cloned through ICloneable if they have it; otherwise ok is
        /// false and null is returned. Serializable types go to CopyObject with ok set to true, and
        /// its result, null included, is wrapped.
        /// </summary>
        internal static IDotNetObject CloneObject(object obj, out bool ok)
        {
            if (obj.GetType().IsSerializable == false)
            {   
                ICloneable c = obj as ICloneable;
                if (c != null)
                {
                    ok = true;
                    return new DotNetObject(c.Clone());
                }
                ok = false;
                return null;
            }
            ok = true;
            return new DotNetObject(DotNetSerializer.CopyObject(obj));
        }

        /// <summary>
        /// Writes width, height and image count as Int32 values, then each image as an Int32 byte
        /// length followed by its bytes. For example, two 16x16 images give a 12-byte header
        /// followed by two length-prefixed blocks.
        /// </summary>
        private static byte[] SerializeImageListStreamer(ImageListStreamer streamer)
        {
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter bw = new BinaryWriter(stream))
            {
                // wrap streamer in an imagelist
                ImageList i = new ImageList();
                // Assigning the streamer to a temporary ImageList exposes its size and its
                // individual Image objects, which the streamer alone does not provide.
                i.ImageStream = streamer;
                bw.Write(i.ImageSize.Width);
                bw.Write(i.ImageSize.Height);
                bw.Write(i.Images.Count);
                ImageConverter conv = new ImageConverter();
                foreach (Image img in i.Images)
                {
                    // convert the image to bytes (in PNG format)
                    Byte[] bits = (Byte[])conv.ConvertTo(img, typeof(Byte[]));
                    bw.Write(bits.Length);
                    bw.Write(bits);
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Reads the layout written by SerializeImageListStreamer in the same order. The size is
        /// set before adding images so that they are stored at the saved dimensions, and the
        /// rebuilt list's ImageStream is returned.
        /// </summary>
        private static ImageListStreamer DeserializeImageListStreamer(byte[] data)
        {
            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryReader br = new BinaryReader(stream))
            {
                int width = br.ReadInt32();
                int height = br.ReadInt32();
                int count = br.ReadInt32();

                // create a new imagelist
                ImageList i = new ImageList();
                i.ImageSize = new Size(width, height);

                ImageConverter conv = new ImageConverter();

                // for each of the images in the imagelist
                for (int j = 0; j < count; j++)
                {
                    int length = br.ReadInt32();
                    // ReadBytes returns fewer bytes than asked if the data ends early; the
                    // converter then gets the short array.
                    byte[] bits = br.ReadBytes(length);
                    // convert from bytes (in PNG format)
                    Image img = (Image)conv.ConvertFrom(bits);
                    // add to the imagelist
                    i.Images.Add(img);
                }
                return i.ImageStream;
            }
        }
    }

    /// <summary>
    /// Text envelope for values stored as bytes: signature, type tag, newline separator, payload,
    /// all encoded as UTF-8.
    /// </summary>
    internal class ObjectPack
    {
        const string Signature = "PSLS#";
        const string Separator = "\n";
        const string BinaryReferenceName = "IDotNetFormBinaryReference";
        /// <summary>
        /// Type tags that begin with this prefix carry an assembly-qualified type name whose
        /// TypeConverter restores the payload.
        /// </summary>
        const string InvariantPrefix = "I#";
        /// <summary>
        /// For example, Pack("x") gives the UTF-8 bytes of the signature, then
        /// "IDotNetFormBinaryReference", then a newline, then "x".
        /// </summary>
        internal static byte[] Pack(string data, string typeName = BinaryReferenceName)
        {
            string packdata = Signature;
            packdata += typeName;
            packdata += Separator;
            packdata += data;
            return Encoding.UTF8.GetBytes(packdata);
        }

        /// <summary>
        /// The exact reference tag yields a DotNetFormBinaryReference. An invariant-prefixed tag
        /// has the prefix stripped and the payload converted back. Any other tag, or data without
        /// the signature, yields null.
        /// </summary>
        internal static object UnPack(byte[] bin)
        {
            string typeNam = null, data = null;
            if (UnPack(bin, ref typeNam, ref data))
            {
                if (typeNam.Equals(BinaryReferenceName))
                    return new DotNetCoreFrameworkCommon.DotNetFormBinaryReference(data);
                else
                if (typeNam.StartsWith(InvariantPrefix))
                    return UnpackInvariant(typeNam.Substring(InvariantPrefix.Length), data);
            }
            return null;
        }

        /// <summary>
        /// Splits at the first separator only, so the type tag must not contain a newline but the
        /// payload may contain any number of them.
        /// </summary>
        private static bool UnPack(byte[] value, ref string typeName, ref string data)
        {
            string packStr = Encoding.UTF8.GetString(value);
            if (packStr.StartsWith(Signature) == false) return false;
            int index = packStr.IndexOf(Separator);

            typeName = packStr.Substring(Signature.Length, index - Signature.Length);
            data = packStr.Substring(index + 1);
            return true;
        }

        /// <summary>
        /// Requires more bytes than signature and separator together, then compares the signature
        /// byte by byte; the signature is ASCII, so its character count equals its UTF-8 byte
        /// count.
        /// </summary>
        internal static bool IsPacked(byte[] data)
        {
            if (data.Length <= Signature.Length + Separator.Length)
                return false;
            byte[] packSig = Encoding.UTF8.GetBytes(Signature);
            for (int i = 0; i < Signature.Length; i++)
            {
                if (packSig[i] != data[i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Uses the runtime type's converter and stores its assembly-qualified name after the
        /// prefix, so UnpackInvariant can resolve the same converter again.
        /// </summary>
        internal static byte[] PackAsInvariant(object obj)
        {
            // check for invariant type information
            TypeConverter conv = TypeDescriptor.GetConverter(obj.GetType());
            if (conv != null)
            {
                string invStr = conv.ConvertToInvariantString(obj);

                string typeNam = InvariantPrefix + obj.GetType().AssemblyQualifiedName;
                return Pack(invStr, typeNam);
            }
            return null;
        }

        /// <summary>
        /// A tag whose type no longer resolves yields null; a converter failure on the payload is
        /// not caught here.
        /// </summary>
        internal static object UnpackInvariant(string typeName, string value)
        {
            Type tp = System.Type.GetType(typeName);
            if (tp != null)
                return TypeDescriptor.GetConverter(tp).ConvertFromInvariantString(value);
            return null;
        }
    }
    /// <summary>
    /// Pairs a value handle with the qualified name of the property it belongs to.
    /// </summary>
    public struct DotNetPropertyValue
    {
        public IDotNetObject Object;
        public string PropertyQualifiedName; // ID.PropertyName
        public DotNetPropertyValue(IDotNetObject obj, string name)
        {
            this.Object = obj;
            this.PropertyQualifiedName = name;
        }
    }


    /// <summary>
    /// Handle around a System.Type that answers reflection and design-time questions for callers
    /// that only see IDotNetType.
    /// </summary>
    public class DotNetType : IDotNetType
    {
        private System.Type NetType;

        public DotNetType(System.Type type)
        {
            NetType = type;
        }

        public System.Type GetTypeValue()
        {
            return NetType;
        }

        public string GetFullName()
        {
            return NetType.FullName;
        }

        public string GetAssemblyQualifiedName()
        {
            return NetType.AssemblyQualifiedName;
        }

        /// <summary>
        /// Shared across all instances and keyed by full type name; it records whether a
        /// construction attempt succeeded, and is only used when the caller does not keep the
        /// instance.
        /// </summary>
        static Dictionary<string, bool> CreateCache = new Dictionary<string, bool>();

        /// <summary>
        /// Unwraps each argument that is a handle and passes other values through unchanged; null
        /// entries stay null because the new array starts filled with null.
        /// </summary>
        public static object[] GetObjects(object[] args)
        {
            object[] res = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == null) continue; // keep null
                IDotNetBase d = args[i] as IDotNetBase;
                if (d != null)
                    res[i] = GetObject(d);
                else
                    res[i] = args[i];
            }
            return res;
        }

        /// <summary>
        /// Every entry must be a DotNetType; anything else, null included, is logged and throws, so
        /// callers wrap this in try blocks.
        /// </summary>
        private Type[] GetTypes(IDotNetType[] args)
        {
            Type[] res = new System.Type[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                IDotNetType o = args[i];
                if (o is DotNetType)
                {
                    DotNetType v = o as DotNetType;
                    res[i] = v.NetType;
                    continue;
                }
                DotNetLog.Error("Expecting DotNetType " + o, true);
                throw new Exception("bad arg type");
            }
            return res;
        }

        /// <summary>
        /// With keepValue false this is only a probe: the first attempt per type name is cached,
        /// later calls answer from the cache, and no instance is returned. A cached failure gives
        /// an error with an empty message. With keepValue true the cache is neither read nor
        /// written, and the new instance is returned wrapped.
        /// </summary>
        public DotNetCoreSupportResult TryActivatorCreateInstance(object[] args, bool keepValue)
        {
            if (!keepValue)
            {
                bool cres;
                if (CreateCache.TryGetValue(NetType.FullName, out cres) == true)
                {
                    if (cres == true)
                        return DotNetCoreSupportResult.GetResult(null);
                    else
                        return DotNetCoreSupportResult.GetError("", DotNetCoreExceptionCode.Exception);
                }
            }

            try
            {
                object[] a = GetObjects(args);
                object val = Activator.CreateInstance(NetType, a);
                if (!keepValue) // enable caching for test
                {
                    CreateCache.Add(NetType.FullName, true);
                    return DotNetCoreSupportResult.GetResult(null);
                }
                return DotNetCoreSupportResult.GetResult(new DotNetObject(val));
            }
            catch (Exception ex)
            {
                if (!keepValue)
                {
                    CreateCache.Add(NetType.FullName, false);
                }
                return DotNetCoreSupportResult.GetError(ex);
            }
        }

        /// <summary>
        /// Values are powers of two, but GetInheritedFrom returns only one of them, and
        /// InheritedFrom passes it on as an int.
        /// </summary>
        internal enum ControlType
        {
            Normal = 0,
            MainMenu = 1,
            PopupMenu = 2,
            MenuItem = 4,
            TabControl = 8,
            TabPage = 16
        }

        /// <summary>
        /// Returns the setting of the first LocalizableAttribute found on any public property of
        /// the type; reflection errors and types without one give false.
        /// </summary>
        public bool IsLocalizable()
        {
            try
            {
                foreach (PropertyInfo Info in NetType.GetProperties())
                    foreach (Attribute Attr in Info.GetCustomAttributes(true))
                        if (Attr.GetType().FullName.Equals("System.ComponentModel.LocalizableAttribute"))
                            return ((LocalizableAttribute)Attr).IsLocalizable;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Returns -1 when the property lookup throws, for example on an ambiguous name. When no
        /// property exists, 1 is returned for "Items" on a nested ObjectCollection type or for
        /// "Nodes", and 0 otherwise. Otherwise the attributes are checked in order and the first
        /// match decides.
        /// </summary>
        public int IsLocalizableProperty(string propertyName)
        {
            try
            {
                PropertyInfo rInfo;
                try
                {
                    rInfo = NetType.GetProperty(propertyName);
                }
                catch (Exception)
                {
                    return -1;
                }

                if (rInfo == null)
                    return ((propertyName.Equals("Items") && NetType.FullName.EndsWith("+ObjectCollection")) ||
                        propertyName.Equals("Nodes")) ? 1 : 0;

                foreach (Attribute Attr in rInfo.GetCustomAttributes(true))
                {
                    string FullName = Attr.GetType().FullName;
                    if (FullName.Equals("System.ComponentModel.DesignerSerializationVisibility"))
                        return 0;
                    else if (FullName.Equals("System.ComponentModel.LocalizableAttribute") &&
                        ((LocalizableAttribute)Attr).IsLocalizable)
                        return 1;
                }
            }
            catch { }
            return 0;
        }

        /// <summary>
        /// Walks the base chain comparing assembly-qualified name prefixes, and stops with false
        /// once System.Object is reached.
        /// </summary>
        public bool IsInheritedFromComponent()
        {
            for (Type type = NetType; type != null; type = type.BaseType)
            {
		        if (type.AssemblyQualifiedName.StartsWith("System.ComponentModel.Component, "))
			        return true;
		        if (type.AssemblyQualifiedName.StartsWith("System.Object, "))
			        return false;
            }
	        return false;
        }

        public int InheritedFrom()
        {
            return (int)GetInheritedFrom(NetType);
        }
        /// <summary>
        /// The trailing ", " in each prefix ends the type name, so "ToolStrip, " does not match
        /// ToolStripMenuItem. The type itself is tested before its bases, so ContextMenuStrip gives
        /// PopupMenu even though it derives from ToolStrip through ToolStripDropDownMenu.
        /// </summary>
        internal static ControlType GetInheritedFrom(Type type)
        {
            for (; type != null; type = type.BaseType)
            {
                string AssemblyQualifiedName = type.AssemblyQualifiedName;

                if (AssemblyQualifiedName.StartsWith("System.Windows.Forms.MainMenu, ") ||
                    AssemblyQualifiedName.StartsWith("System.Windows.Forms.ToolStrip, ") ||
                    AssemblyQualifiedName.StartsWith("System.Windows.Forms.MenuStrip, ") ||
                    AssemblyQualifiedName.StartsWith("System.Windows.Forms.ToolStripDropDownMenu, "))
                    return ControlType.MainMenu;
                else if (AssemblyQualifiedName.StartsWith("System.Windows.Forms.ContextMenu, ") ||
                    AssemblyQualifiedName.StartsWith("System.Windows.Forms.ContextMenuStrip, "))
                    return ControlType.PopupMenu;
                else if (AssemblyQualifiedName.StartsWith("System.Windows.Forms.MenuItem, ") ||
                    AssemblyQualifiedName.StartsWith("System.Windows.Forms.ToolStripButton, ") ||
                    AssemblyQualifiedName.StartsWith("System.Windows.Forms.ToolStripDropDownButton, ") ||
                    AssemblyQualifiedName.StartsWith("System.Windows.Forms.ToolStripComboBox, ") ||
                    AssemblyQualifiedName.StartsWith("System.Windows.Forms.ToolStripMenuItem, ") ||
                    AssemblyQualifiedName.StartsWith("System.Windows.Forms.ToolStripSplitButton, ") ||
                    AssemblyQualifiedName.StartsWith("System.Windows.Forms.ToolStripLabel, ") ||
                    AssemblyQualifiedName.StartsWith("System.Windows.Forms.ToolStripTextBox, ") ||
                    AssemblyQualifiedName.StartsWith("System.Windows.Forms.ToolStripSeparator, ") ||
                    AssemblyQualifiedName.StartsWith("System.Windows.Forms.ToolStripProgressBar, ") ||
                    AssemblyQualifiedName.StartsWith("System.Windows.Forms.ToolStripMenuItem, ") ||
                    AssemblyQualifiedName.StartsWith("System.Windows.Forms.ToolStripSeparator, "))
                    return ControlType.MenuItem;
                else if (AssemblyQualifiedName.StartsWith("System.Object, "))
                    break;
            }
            return ControlType.Normal;
        }

        /// <summary>
        /// Maps each known handle kind to its raw value: a DotNetType gives its System.Type and a
        /// component gives its component. A null handle gives null and any other kind throws.
        /// </summary>
        public static object GetObject(IDotNetBase container)
        {
            if (container == null) return null;

            if (container is DotNetType)
                return (container as DotNetType).NetType;

            if (container is DotNetObject)
                return (container as DotNetObject).GetObject();

            if (container is DotNetComponent)
                return (container as DotNetCoreSupport.Common.Editor.DotNetComponent).GetComponent();

            if (container is IDotNetComponentResourceManagerVirt)
                return (container as IDotNetComponentResourceManagerVirt).GetComponentResourceManager();

            throw new Exception("bad arg type");
        }

        /// <summary>
        /// A null result means no public constructor matched the exact parameter types or the types
        /// could not be unwrapped; exceptions never escape.
        /// </summary>
        public IDotNetObject GetConstructorInfo(IDotNetType[] parameters)
        {
            try
            {
                Type[] argTypes = GetTypes( parameters );
                System.Reflection.ConstructorInfo cinf = NetType.GetConstructor(argTypes);
                if(cinf != null)
                    return new DotNetObject(cinf);
            }
            catch (Exception)
            {
            }
            return null;
        }

        public IDotNetObject GetMethodInfo(string methodName, IDotNetType[] parameters)
        {
            try
            {
                Type[] argTypes = GetTypes( parameters );
                System.Reflection.MethodInfo minf = DotNetCoreFrameworkCommon.TypeGetMethodInfo(NetType, methodName, argTypes);
                if(minf != null)
                    return new DotNetObject(minf);
            }
            catch (Exception)
            {
            }
            return null;
        }
        
        /// <summary>
        /// Arguments and parameter types are unwrapped before the shared helper runs the call, and
        /// any exception comes back as an error result instead of being thrown.
        /// </summary>
        public DotNetObjectCallResult CallMethod(IDotNetBase target, string declaringType, string methodName,
            IDotNetType[] parameters, object[] args)
        {
            try
            {
                object[] a = GetObjects(args); // unbox
                Type[] argTypes = GetTypes(parameters);
                object tg = DotNetType.GetObject(target);
                return DotNetCoreFrameworkCommon.TypeCallMethod(NetType, tg, declaringType, methodName, argTypes, a);
            }
            catch (Exception ex)
            {
                DotNetObjectCallResult res = new DotNetObjectCallResult();
                res.Result = DotNetCoreSupportResult.GetError(ex);
                return res;
            }
        }

        public DotNetCoreSupportAssignableFromInfo AssignableFromInfo()
        {
            return DotNetCoreFrameworkCommon.TypeAssignableFromInfo(NetType);
        }

        /// <summary>
        /// The argument must be a DotNetType, since its System.Type is read directly.
        /// </summary>
        public bool IsAssignableFrom(IDotNetType type)
        {
            return NetType.IsAssignableFrom((type as DotNetType).NetType);
        }

        /// <summary>
        /// Checks run in order: color, bool, enum with Flags, plain enum, and anything else counts
        /// as string. Any exception, including one from a property that is not found, also yields
        /// AttrTypeString.
        /// </summary>
        public PropertyAttrType GetPropertyAttrType(string propertyName)
        {
            PropertyInfo pInfo = NetType.GetProperty(propertyName);

            try
            {
                System.Type type = pInfo.PropertyType;
                if (type == null) return PropertyAttrType.AttrTypeNull;
                if (typeof(Color).IsAssignableFrom(type)) return PropertyAttrType.AttrTypeColor;
                if (typeof(bool).IsAssignableFrom(type)) return PropertyAttrType.AttrTypeBool;
                // Enum types have System.Enum as their base type, so any other base, or none,
                // marks the property as plain string input.
                if (typeof(Enum).IsAssignableFrom(type.BaseType) == false) return PropertyAttrType.AttrTypeString;
                if (type.IsDefined(typeof(System.FlagsAttribute), false)) return PropertyAttrType.AttrTypeFlags;
                return PropertyAttrType.AttrTypeEnum;
            }
            catch
            {
                return PropertyAttrType.AttrTypeString;
            }
        }

        /// <summary>
        /// The property type must be an enum, since Enum.GetValues throws otherwise. Each value's
        /// name is parsed back and converted to Int32. For example, AnchorStyles gives values 0, 1,
        /// 2, 4, 8 with labels None, Top, Bottom, Left, Right.
        /// </summary>
        public bool GetPropertyEnumValues(string propertyName, ref int[] values, ref string[] labels)
        {
            PropertyInfo pInfo = NetType.GetProperty(propertyName);
            if (pInfo == null) return false;

            Type type = pInfo.PropertyType;
            
            Array enumVals = Enum.GetValues(type);
            if (enumVals == null)
                return false;

            List<int> intVals = new List<int>();
            List<string> strVals= new List<string>();

            foreach (object val in enumVals)
            {
                string valStr = val.ToString();
                int intval = Convert.ToInt32(Enum.Parse(type, valStr, false));
                intVals.Add(intval);
                strVals.Add(valStr);
            }

            values = intVals.ToArray();
            labels = strVals.ToArray();

            return true;
        }


        public string GetPropertyTypeAssemblyQualifiedName(string propName)
        {
            PropertyInfo pInfo = NetType.GetProperty(propName);
            if (pInfo == null) return string.Empty;
            return pInfo.PropertyType.AssemblyQualifiedName;
        }


        /// <summary>
        /// Matches the rule in IsLocalizableProperty for a missing property: true only when the
        /// type has no such property and the name is "Items" on a nested ObjectCollection type, or
        /// "Nodes".
        /// </summary>
        public bool IsItemObjectCollection(string propertyname)
        {
            if (this.NetType.GetProperty(propertyname) != null)
                return false;
            return ((propertyname.Equals("Items") && this.NetType.FullName.EndsWith("+ObjectCollection")) ||
                propertyname.Equals("Nodes"));
        }

        public IDotNetType GetBaseType()
        {
            System.Type type = this.NetType.BaseType;
            if (type == null) return null;
            return new DotNetType(type);
        }

        /// <summary>
        /// Uses the public parameterless constructor; unlike TryActivatorCreateInstance it neither
        /// catches exceptions nor touches the cache.
        /// </summary>
        public IDotNetObject ActivatorCreateInstance()
        {
            return new DotNetObject(Activator.CreateInstance(NetType));
        }

        public IDotNetObject EnumToObject(int value)
        {
            return new DotNetObject( System.Enum.ToObject(NetType, value ) );
        }
        /// <summary>
        /// Null is returned both when conversion throws and when the converter yields null.
        /// </summary>
        public IDotNetObject ConvertFromInvariantString(string invariantStr)
        {
            try
            {
                object res = TypeDescriptor.GetConverter(NetType).ConvertFromInvariantString(invariantStr);
                if (res != null) return new DotNetObject(res);
            }
            catch
            {
            }
            return null;
        }
    }

    /// <summary>
    /// Result of loading an assembly; a non-empty Error marks failure, and the other fields are
    /// then not to be relied on.
    /// </summary>
    public class DotNetXAssembly
    {
        public Assembly Assembly;
        public string AssemblyPath;
        public string OriginalAssemblyPath;
        public string Error;
        public bool IsError()
        {
            return !string.IsNullOrEmpty(Error);
        }
    }

    /// <summary>
    /// Result of resolving a type, where a non-empty Error means the Type field did not resolve.
    /// </summary>
    public class DotNetXType
    {
        public Type Type;
        public string Error;
        public bool IsError()
        {
            return !string.IsNullOrEmpty(Error);
        }
    }
}
