/*
 * Sorts the entries of a compiled resources table into three groups keyed by entry name. Entries
 * named *.baml become BamlStream objects that carry a component URI, memory-stream values become
 * BinData byte copies, and all other values are kept as raw objects. UpdateResourceData swaps in
 * satellite values by matching name. ToFromPassolo hands the BAML group to BamlToFromPassolo and
 * passes each binary entry through BinaryResourceHelper. GenerateTarget writes all three groups
 * back into one new resources file, so the constructor's sorting decides how every entry is later
 * handled and written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using DnDotNet.Parser.WPFParser;
using DnDotNet.ProblemReport;
using DnDotNet.ReflectionHelper;
using DnDotNet.Tools;
using Mono.Cecil;
using Pass.AddIn.Core;
using Pass.BamlParser;
using ReflectionHelper;
using ResourceReaderWriter;
using DotNetCoreSupport.Common;

namespace DnDotNet.Parser.Resources
{
	public class BamlResourceContainer : IResource
	{
		#region private
		private AssemblyDefinition AsmDefinition;
		private int _LangId;
		/// <summary>
		/// Keyed by original entry name; ListContent reports these keys, and GenerateTarget writes
		/// each value under its BamlStream name.
		/// </summary>
		private Dictionary<string, BamlStream> _BamlStreams;
		/// <summary>
		/// Only entries whose value BinData recognises as a memory stream; values it types as Null
		/// go to _UnhandledData instead.
		/// </summary>
		private Dictionary<string, BinData> _BinaryData;
        /// <summary>
        /// Values this class cannot process; GenerateTarget writes them back unchanged.
        /// </summary>
        private Dictionary<string, object> _UnhandledData;
        private FrameworkVersion Framework;
		#endregion private

        public string Filename { get; private set; }

		public BamlResourceContainer(BaseResourceReader reader, string filename, int langid, AssemblyDefinition assemblyDefinition, FrameworkVersion framework)
		{
			this.Filename = filename;
			this._LangId = langid;
			this._BamlStreams = new Dictionary<string, BamlStream>();
			this._BinaryData = new Dictionary<string, BinData>();
            this._UnhandledData = new Dictionary<string, object>();
			this.AsmDefinition = assemblyDefinition;
			Framework = framework;

			IDictionaryEnumerator resourceEnum = reader.GetResourceEnumerator();
			// Reset positions the enumerator before the first entry, so the loop visits every
			// entry once.
			resourceEnum.Reset();
			while (resourceEnum.MoveNext())
			{
				string name = resourceEnum.Key.ToString();
				// The test ignores case here, but the keys are stored with their original case;
				// UpdateResourceData looks them up with their original case too.
				if (name.ToLower().EndsWith(".baml"))
				{
					string blasename = name;
					IDotNetStream stream = resourceEnum.Value.GetDotNetStream();
					// A .baml entry without a stream aborts construction with an exception that
					// names the entry.
					if( stream == null )
					{
						throw new Exception("no stream - " + name);
					}
					BamlStream bstream = new BamlStream(stream, blasename);
					string asmname = this.AsmDefinition.Name.FullName;
					// For an assembly whose full name is A and an entry x.baml, the location is
					// "/A;component/x.baml"; RelativeOrAbsolute lets this slash-leading form
					// parse.
					Uri loc = new Uri("/" + asmname + ";component/" + blasename, UriKind.RelativeOrAbsolute);
					bstream.ResourceLocation = loc;

					// Add throws ArgumentException if the same name appears twice.
					this._BamlStreams.Add(name, bstream);
				}
				else
				{
					BinData bindata = new BinData(resourceEnum.Value);
					if(bindata.SerializationType != BinData.EStreamType.Null)
					{
						this._BinaryData.Add(name, bindata);
					}
					else
					{
						this._UnhandledData.Add(name, resourceEnum.Value);
					}
				}
			}
		}

		public long Parse()
		{
			return 0;
		}

		public long Reduce()
		{
			return 0;
		}

		public void UpdateResourceData(IResource satellite)
		{
			// Only a SatelliteResource supplies replacement values; any other IResource leaves
			// this container unchanged.
			if( satellite is SatelliteResource == false )
			{
				return;
			}
			System.Collections.IDictionaryEnumerator resourceEnum = ((SatelliteResource)satellite).ResReader.GetResourceEnumerator();
			while(resourceEnum.MoveNext())
			{
				// Keys are looked up with their original case, so a satellite entry replaces the
				// stored entry of the same name; otherwise it falls to the assert
				// branch.
				string name = resourceEnum.Key.ToString();
				if (this._BamlStreams.ContainsKey(name)) 
				{
					string blasename = name;
					IDotNetStream stream = resourceEnum.Value.GetDotNetStream();
					if (stream == null) 
					{
						throw new Exception("no stream - " + name);
					}
					// The satellite BAML replaces the stored BamlStream, and its location is
					// rebuilt exactly as in the constructor.
					BamlStream bstream = new BamlStream(stream, blasename);
					string asmname = this.AsmDefinition.Name.FullName;
					Uri loc = new Uri("/" + asmname + ";component/" + blasename, UriKind.RelativeOrAbsolute);
					bstream.ResourceLocation = loc;

					this._BamlStreams[name] = bstream;
				} 
				else if(_BinaryData.ContainsKey(name))
				{
					// The BinData object is kept and rereads its bytes; if the satellite value is
					// not a memory stream, it becomes Null with no data, and GenerateTarget then
					// skips it.
					this._BinaryData[name].UpdateNativeData(resourceEnum.Value);
				}
                else if (_UnhandledData.ContainsKey(name))
                {
                    // can't do anything with this data, so just copy it along.
                    this._UnhandledData[name] = resourceEnum.Value;
                }
                else
                {
                    // Debug builds stop on a satellite name that none of the three groups holds;
                    // in release builds the assert is compiled out and the entry is ignored.
                    System.Diagnostics.Debug.Assert(false, "nothing matched");
                }
			}
			return;
		}

		public bool ResourceContainsStrings()
		{
			return true;
		}

		public bool IsValidResource()
		{
			return false;
		}

		public long ListContent()
		{
			// Only BAML entries are reported, each under the "BAML" type with this container's
			// language id; binary and unhandled entries are not listed.
			foreach(string id in _BamlStreams.Keys)
			{
				GlobalParseData gpd = GlobalParseData.Singleton();
				gpd.CustomFile.HandleResource("BAML", id, this._LangId, 0);
			}
			return 0;
		}

		public long ToFromPassolo()
		{
			enmParsingTypes action = GlobalParseData.Singleton().Action;

			BamlToFromPassolo bap = new BamlToFromPassolo();
			// The whole BAML dictionary is handed over at once, and the error count returned
			// becomes this method's result.
			long errCount = bap.HandleBamlResources(this.Filename, this._BamlStreams, this._LangId, this.Framework);

			// With write-only-changed on, a binary entry whose returned bytes SafeCompare reports
			// as equal gets null Data, so GenerateTarget omits it; with the setting off, every
			// entry takes the returned bytes.
			bool IsWriteOnly = GlobalParseData.Singleton().ProjectSettings.IsWriteOnlyChanged;
			foreach(string key in this._BinaryData.Keys)
			{
				byte[] tmpdata = this.BinaryBamlDataToFromPassolo(key, this._BinaryData[key].Data, action);
				// In the other direction the returned bytes are discarded and the stored data
				// stays as it is.
				if(action == enmParsingTypes.FromPassolo)
				{
					if (!IsWriteOnly || ByteArrayComparer.SafeCompare(this._BinaryData[key].Data, tmpdata) == false)
					{
						this._BinaryData[key].Data = tmpdata;
					}
					else
					{
						this._BinaryData[key].Data = null;
					}
				}
			}

			DotNetHelper.ShowBamlErrors();
			return errCount;
		}

		private byte[] BinaryBamlDataToFromPassolo(string id, byte[] data, enmParsingTypes action)
		{
			return BinaryResourceHelper.BinaryResourceToFromPassolo(id, data, action, false);
		}

		public bool GenerateReport(ReportStreamWriter stream)
		{
			return false;
		}

		public long GenerateTarget(string sourcefile, string targetfile)
		{
			// Writes BAML, then binary, then unhandled entries into one new file at targetfile;
			// sourcefile is not used.
			ResourcesWriter rw = new ResourcesWriter(targetfile);
			foreach(BamlStream bs in this._BamlStreams.Values)
			{
				// Streams flagged IsExcludedFromTarget are left out of the target entirely.
				if (bs.IsExcludedFromTarget == false)
				{
					// Copies the stream's full length into a byte array and wraps it in a fresh
					// MemoryStream for the writer.
					long len = bs.Stream.Length;
					byte[] data = new byte[len];
					bs.Stream.Read(ref data, 0, (int)len);
					System.IO.MemoryStream ms = new MemoryStream(data);
					rw.AddResource(bs.Name, ms);
				}
			}
			foreach(KeyValuePair<string, BinData> kvp in this._BinaryData)
			{
				object obj = kvp.Value.GetNativeData();
				// A null result covers both Null-typed entries and entries that ToFromPassolo
				// cleared.
				if (obj != null) 
				{
					rw.AddResource(kvp.Key, obj);
				}
			}
            foreach (KeyValuePair<string, object> kvp in this._UnhandledData)
            {
                rw.AddResource(kvp.Key, kvp.Value);
            }
            // Close must come after every AddResource call so that the collected entries are
            // written out.
            rw.Close();
			return 0;
		}

		public void Accept(IVisitor visitor)
		{
			visitor.VisitBamlResourceContainer(this);
		}

        public bool IsModified()
        {
            return true;
        }

        public string GetResourceId()
        {
            return null;
        }

		/// <summary>
		/// Holds a byte copy of one memory-stream resource and records how GetNativeData rebuilds
		/// it: Normal gives a MemoryStream, Unmanaged the raw array, Null nothing.
		/// </summary>
		private class BinData
		{
			internal byte[] Data;
			internal enum EStreamType
			{
				Unmanaged,
				Normal,
				Null
			}
			internal EStreamType SerializationType;

			internal BinData(object data)
			{
				UpdateNativeData(data);
			}

			internal void UpdateNativeData(object newdata)
			{
				// Both unmanaged and managed memory streams are typed Normal, so GetNativeData
				// rebuilds each of them as a MemoryStream.
				if (newdata.ObjectTypeIs("UnmanagedMemoryStream"))
				{
					this.SerializationType = EStreamType.Normal;
				}
				else if (newdata.ObjectTypeIs("MemoryStream"))
				{
					this.SerializationType = EStreamType.Normal;
				}
				else
				{
					this.Data = null;
					this.SerializationType = EStreamType.Null;
					return;
				}
				var stream = newdata.GetDotNetStream();
				this.Data = new byte[stream.Length];
				// Rewinds to position 0 before copying, so the array holds the whole stream
				// wherever earlier reads left its position.
				stream.SetPosition(0);
				stream.Read(ref Data, 0, (int)stream.Length);
			}

			internal object GetNativeData()
			{
				if (this.SerializationType == EStreamType.Null || this.Data == null)
				{
					return null;
				}
				else if (this.SerializationType == EStreamType.Unmanaged)
				{
					return this.Data;
				}
				else if (this.SerializationType == EStreamType.Normal)
				{
					// Each call builds a new MemoryStream from Data, so separate calls never share
					// a stream.
					MemoryStream ms = new MemoryStream();
					ms.Write(this.Data, 0, this.Data.Length);
					ms.Flush();
					return ms;
				}
				return null;
			}
		}
	}
}
