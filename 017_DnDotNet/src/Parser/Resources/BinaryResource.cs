/*
 * Keeps a resource as an opaque byte array copied from a memory stream. A satellite of the same
 * type can replace the array. ToFromPassolo passes the bytes through BinaryResourceHelper and
 * records whether the returned bytes differ. GenerateTarget writes the current bytes to the target
 * file, but skips the write when nothing changed and the project writes only changed files.
 */
using System;
using Pass.AddIn.Core;
using System.IO;
using System.Resources;
using DnDotNet.ReflectionHelper;
using DnDotNet.Tools;
using DnDotNet.ProblemReport;

namespace DnDotNet.Parser.Resources
{
	public class BinaryResource : IResource
	{
		public string Name { get; private set; }
		#region private
		private int _LangID;
		private byte[] _data;
		/// <summary>
		/// Set only in ToFromPassolo for the FromPassolo direction; UpdateResourceData leaves it
		/// untouched.
		/// </summary>
		private bool _isModified;
		#endregion private

		public BinaryResource(string name, MemoryStream resourceStream, int langid)
		{
			Name = name;
			this._LangID = langid;
			this._data = new byte[resourceStream.Length];
			// Seeks to the start, so the full stream is copied even if the caller left the
			// position elsewhere.
			resourceStream.Seek(0, SeekOrigin.Begin);
			resourceStream.Read(_data, 0, (int)resourceStream.Length);
		}

		public long Parse()
		{
			return 0;
		}

		public void UpdateResourceData(IResource satellite)
		{
			if (satellite is BinaryResource)
			{
				// The satellite's array reference is shared, not copied.
				this._data = ((BinaryResource)satellite)._data;
			}
		}

		public bool ResourceContainsStrings()
		{
			return false;
		}

		public bool IsValidResource()
		{
			return false;
		}

		public long ListContent()
		{
			return 0;
		}

		public long ToFromPassolo()
		{
			enmParsingTypes action = GlobalParseData.Singleton().Action;

			byte[] tmpdata = BinaryResourceHelper.BinaryResourceToFromPassolo(this.Name, this._data, action, false);
			if (action == enmParsingTypes.FromPassolo)
			{
				// The comparison runs before _data is overwritten, so it measures the returned
				// bytes against the old ones.
				this._isModified = !ByteArrayComparer.SafeCompare(this._data, tmpdata);
				this._data = tmpdata;
			}
			return 0;
		}

		public long Reduce()
		{
			return 0;
		}

		public bool GenerateReport(ReportStreamWriter stream)
		{
			return true;
		}

		public long GenerateTarget(string sourcefile, string targetfile)
		{
			// The write is skipped only when the data is unchanged and write-only-changed is on;
			// otherwise FileMode.Create truncates or creates the target.
			if (this._isModified == false)
			{
				// only overwrite the resource, if we`re allowed to
				if (GlobalParseData.Singleton().ProjectSettings.IsWriteOnlyChanged)
				{
					return 0;
				}
			}
			FileStream txtStream = null;
			try
			{
				txtStream = new FileStream(targetfile, FileMode.Create, FileAccess.Write);
				txtStream.Write(this._data, 0, this._data.Length);
			}
			catch
			{
				throw;
			}
			finally
			{
				// Runs even when Write throws, so the file handle is closed while the rethrown
				// exception propagates.
				if (txtStream != null)
				{
					txtStream.Close();
				}
			}
			return 0;
		}

		public void Accept(IVisitor visitor)
		{
			visitor.VisitBinaryResource(this);
		}

        public bool IsModified()
        {
            return this._isModified;
        }

        public string GetResourceId()
        {
            return null;
        }
	}
}
