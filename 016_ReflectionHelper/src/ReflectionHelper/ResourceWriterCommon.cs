/*
 * Writes string, object and pre-serialized resources through one of two back ends: the framework
 * ResourceWriter on a file, or a wrapper around a supplied core writer. The outer class can track
 * written keys regardless of case and uses them to skip repeats in the blob and skip-duplicates
 * methods. Close has to be called at the end, and the framework ResourceWriter produces its file
 * then.
 */
using DotNetCoreSupport.Common;
using System;
using System.Resources;
using System.Collections;

/// <summary> 
/// Writes to resources dlls
/// </summary>
namespace ReflectionHelper
{
   /// <summary>
   /// Writes .resources file. Common framework and core implementation.
   /// </summary>
   public class ResourceWriterCommon : IBaseResourceWriter
   {
      IResourceWriter ResWriter;
      /// <summary>
      /// Null unless rememberKeys was set, and then IsKeyWritten is always false, so nothing is
      /// skipped. Keys are stored lowercased, so "Title" and "TITLE" count as one key.
      /// </summary>
      Hashtable KeysWritten = null;
      /// <summary>
      /// Constructor of ResourceWriterCommon.
      /// </summary>
      /// <param name="fileName"> Full file path to write the resources to (framework); null for core</param>
      /// <param name="rememberKeys">Save keys in a hashtable so you cannot write duplicate resources as in Add</param>
      /// <param name="resWriter">The .net core resource writer when there is one configured (core)</param>
      public ResourceWriterCommon(string fileName, bool rememberKeys, IDotNetCoreResourceWriter resWriter)
      {
         // A supplied core writer takes precedence, and fileName is then ignored.
         if (resWriter != null)
         {
            ResWriter = new ResourceWriterCore(resWriter);
         }
         else
         {
            ResWriter = new ResourceWriterFramework(fileName);
         }

         if (rememberKeys)
         {
            KeysWritten = new Hashtable();
         }
      }

      public override void AddResource(string key, string data)
      {
         // No duplicate check happens here. The key is recorded before writing, so a write that
         // throws still marks it as written.
         AddKey(key);
         ResWriter.AddResource(key, data);
      }

      public override void AddResource(string key, object data)
      {
         AddKey(key);
         // An ArgumentException from the writer, such as for a name already added, is swallowed.
         // The resource is dropped but its key stays recorded.
         try
         {
            ResWriter.AddResource(key, data);
         }
         catch (ArgumentException)
         {
         }
      }

      public override void AddBlobResource(string key, string typeString, byte[] serializedData)
      {
         // Repeated keys are skipped silently only when keys are remembered.
         if (!IsKeyWritten(key))
         {
            AddKey(key);
            ResWriter.AddResourceData(key, typeString, serializedData);
         }
      }

      public override void AddResourceButSkipDuplicates(string key, object data)
      {
         if (IsKeyWritten(key) == false)
         {
            AddResource(key, data);
         }
      }

      public override void Close()
      {
         ResWriter.Close();
      }

      void AddKey(string key)
      {
         if (null != KeysWritten)
         {
            // Hashtable.Add throws on an existing key. Catching it lets the same key be recorded
            // again without failing.
            try
            {
               KeysWritten.Add(key.ToLower(), null);
            }
            catch (ArgumentException)
            {
            }
         }
      }

      bool IsKeyWritten(string key)
      {
         return (null != KeysWritten && KeysWritten.Contains(key.ToLower()));
      }

      /// <summary>
      /// Common surface of the two back ends, so the outer class forwards calls without knowing
      /// which one it holds.
      /// </summary>
      public interface IResourceWriter
      {
         void AddResource(string key, string data);

         void AddResource(string key, object data);

         void AddResourceData(string key, string typeString, byte[] serializedData);

         void Close();
      }

      class ResourceWriterFramework : IResourceWriter
      {
         ResourceWriter Writer;
         public ResourceWriterFramework(string fileName)
         {
            Writer = new ResourceWriter(fileName);
         }

         public void AddResource(string key, string data)
         {
            Writer.AddResource(key, data);
         }

         public void AddResource(string key, object data)
         {
            // A wrapped DotNetObject is unwrapped, so the framework writer stores the inner
            // object.
            if (data is DotNetCoreSupport.Common.DotNetObject dnDotObj)
            {
               Writer.AddResource(key, dnDotObj.GetObject());
            }
            else
            {
               Writer.AddResource(key, data);
            }
         }

         public void AddResourceData(string key, string typeString, byte[] serializedData)
         {
            Writer.AddResourceData(key, typeString, serializedData);
         }

         public void Close()
         {
            Writer.Close();
         }
      }
      class ResourceWriterCore : IResourceWriter
      {
         IDotNetCoreResourceWriter Writer;
         public ResourceWriterCore(IDotNetCoreResourceWriter writer)
         {
            Writer = writer;
         }

         public void AddResource(string key, string data)
         {
            Writer.AddResource(key, data);
         }

         public void AddResource(string key, object data)
         {
            // Only wrapped objects, strings, ints and byte arrays are forwarded; an int goes as
            // its decimal string, so 42 becomes "42". Any other value, including null, is logged
            // as an error and not written.
            if (data is IDotNetObject dnDotObj)
            {
               IDotNetObject img = dnDotObj;
               Writer.AddResource(key, img);
            }
            else if (data is string strData)
            {
               Writer.AddResource(key, strData);
            }
            else if (data is int)
            {
               Writer.AddResource(key, data.ToString());
            }
            else if (data is byte[] arrData)
            {
               Writer.AddResource(key, arrData);
            }
            else
            {
               DotNetLog.Error("Unknown type " + key + " " + (data?.ToString()), true);
            }
         }

         public void AddResourceData(string key, string typeString, byte[] serializedData)
         {
            Writer.AddResourceData(key, typeString, serializedData);
         }

         public void Close()
         {
            Writer.Close();
         }
      }
   }
}
