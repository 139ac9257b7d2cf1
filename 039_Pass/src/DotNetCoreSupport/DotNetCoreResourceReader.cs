/*
 * Reads a serialized resource stream entry by entry through DeserializingResourceReader. Each
 * non-null value is handed to the server, which wraps it as an IDotNetObject, and the keys are
 * joined into one newline-separated string whose order matches the object array.
 * DotNetCoreResourceWriter goes the other way: it forwards strings, byte arrays, wrapped objects
 * and pre-serialized data to a PreserializedResourceWriterAlt until Close is called.
 */
using DotNetCoreSupport.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Resources;


namespace DotNetCoreSupport
{
    class DotNetCoreResourceReader
    {
        public static DotNetCoreSupportResultObjects Deserialize(System.IO.MemoryStream stream,IDotNetCoreSupportServerX server)
        {
            // Suppresses the separator before the first key, so keys "a" and "b" give "a\nb" with
            // no leading newline.
            bool first = true;
            StringBuilder sb = new StringBuilder();
            List<IDotNetObject> m_vec = new List<IDotNetObject>();
            using (System.Resources.Extensions.DeserializingResourceReader d_reader = new System.Resources.Extensions.DeserializingResourceReader(stream))
            {
                IDictionaryEnumerator d_c_enum = d_reader.GetEnumerator();
                while (d_c_enum.MoveNext())
                {
                    object c = d_c_enum.Key;
                    // If reading the value or allocating it throws, neither the key nor an object
                    // is added, so the i-th line of Value still lines up with Vec[i].
                    try
                    {
                        object obj = d_c_enum.Value;

                        // A null value is kept as a null slot in Vec, so its key still has a
                        // matching position.
                        IDotNetObject obj_i = null;
                        if(obj != null)
                        {
                            obj_i = server.AllocObject(obj);
                        }
                       
                        if(first)
                        {
                            first = false;
                        }
                        else
                        {
                            sb.Append('\n');
                        }
                        sb.Append(c);
                        m_vec.Add(obj_i);
                    }
                    catch (Exception)
                    {
                    }
                }
                
            }
            return new DotNetCoreSupportResultObjects() { Value = sb.ToString(), Vec = m_vec.ToArray() };
        }

       
    }

        public class DotNetCoreResourceWriter : IDotNetCoreResourceWriter
    {
        private Serialization.PreserializedResourceWriterAlt Writer;
        public DotNetCoreResourceWriter(string fileName)
        {
            Writer = new Serialization.PreserializedResourceWriterAlt(fileName);

        }

        public void AddResource(string key,string data)
        {
            Writer.AddResource(key, data);
        }

        public void AddResource(string key, byte[] data)
        {
            Writer.AddResource(key, data);
        }

        public void AddResource(string key,IDotNetObject dotNetObj)
        {
            // The wrapper is unwrapped to its underlying object, and the encoder decides how that
            // object is written.
            object obj = (dotNetObj as DotNetObject).GetObject();

            Serialization.PreserializedResourceWriterEncoder.AddResource(Writer, key, obj);
        }

        public void AddResourceData(string key, string typeString, byte[] serializedData)
        {
            // The writer takes the serialized bytes before the type string, the reverse of this
            // method's parameter order.
            Writer.AddTypeConverterResource(key, serializedData, typeString);
        }

        public void Close()
        {
            // Call once, after every resource has been added.
            Writer.Close();
        }
    }
}
