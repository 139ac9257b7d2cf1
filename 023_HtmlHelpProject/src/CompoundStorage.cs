/*
 * Opens a compound (structured storage) file read-only through ITStorage and mirrors its tree in
 * memory. On construction, each CompoundStorage enumerates its elements: sub-storages become
 * nested CompoundStorage objects, built recursively, and streams become CompoundStream objects.
 * Each child gets a folder path made by appending its name to the parent's path. Save rebuilds
 * that tree as folders on disk, and Dispose walks the same children.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Runtime.InteropServices;
using System.IO;
using System.Runtime.InteropServices.ComTypes;

namespace HtmlHelpProject
{
	public enum ECompactionLev
	{
		COMPACT_DATA			   = 0,
		COMPACT_DATA_AND_PATH      = 1,
	}

	/// <summary>
	/// Declared by hand so that Next, Skip and Reset return their HRESULT as an int instead of
	/// throwing.
	/// </summary>
	[ComImport]
	[Guid("0000000D-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[SuppressUnmanagedCodeSecurity]
	public interface IEnumSTATSTG
	{
		[PreserveSig]
		int Next(int celt, 
		out System.Runtime.InteropServices.ComTypes.STATSTG rgVar,
		out int pceltFetched);

		[PreserveSig]
		int Skip(int celt);

		[PreserveSig]
		int Reset();

		/// <summary>
		/// Without PreserveSig, a failing HRESULT here surfaces as an exception.
		/// </summary>
		int Clone(out IEnumSTATSTG newEnum);
	}

    public class CompoundStorage : IDisposable
    {
        private IStorage _storage;
        private string _name;
        private string _path;

        private List<CompoundStorage> _storages = new List<CompoundStorage>();
        private List<CompoundStream> _streams = new List<CompoundStream>();


        public CompoundStorage(string name, string path)
        {
            _name = name;
            _path = path;

            ITStorage itstg = (new ITStorageClass());
            // The root is opened for reading with deny-write sharing, and its whole tree is then
            // loaded at once.
            _storage = itstg.StgOpenStorage(_name, IntPtr.Zero, (uint)STGM.STGM_READ | (uint)STGM.STGM_SHARE_DENY_WRITE, IntPtr.Zero, 0);

            Load();

        }

        /// <summary>
        /// Used only by Load, for a child storage its parent has already opened.
        /// </summary>
        private CompoundStorage(string name, string path, IStorage storage)
        {
            _name = name;
            _path = path;
            _storage = storage;

            Load();
        }

        private void Load()
        {
            IEnumSTATSTG enumstatstg;
            System.Runtime.InteropServices.ComTypes.STATSTG element;
            int elementsFetched;

            _storage.EnumElements(0, IntPtr.Zero, 0, out enumstatstg);
            enumstatstg.Reset();

            // Fetches one element per call; the loop stops on any nonzero HRESULT, such as 1 when
            // enumeration ends.
            while (enumstatstg.Next(1, out element, out elementsFetched) == 0)
            {
                string elementName = element.pwcsName;
                // For example, with _path "C:\out", the name "..\x" resolves to "C:\x", which
                // lacks the "C:\out\" prefix and throws.
                if (!System.IO.Path.GetFullPath(_path + "\\" + elementName).StartsWith(System.IO.Path.GetFullPath(_path).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar, StringComparison.Ordinal))
                    throw new InvalidDataException("Element name leaves its folder: " + elementName);
                // Children open with exclusive sharing, and element types other than storage and
                // stream are skipped.
                if ((STGTY)element.type == STGTY.STGTY_STORAGE)
                    _storages.Add(new CompoundStorage(elementName, _path + "\\" + elementName, _storage.OpenStorage(elementName, IntPtr.Zero, (uint)STGM.STGM_READ | (uint)STGM.STGM_SHARE_EXCLUSIVE, IntPtr.Zero, 0)));
                else
                if ((STGTY)element.type == STGTY.STGTY_STREAM)
                    _streams.Add(new CompoundStream(elementName, _path + "\\" + elementName, _storage.OpenStream(elementName, IntPtr.Zero, (uint)STGM.STGM_READ | (uint)STGM.STGM_SHARE_EXCLUSIVE, 0)));

            }
        }

        public List<CompoundStorage> Storages { get { return _storages; } }
        public List<CompoundStream> Streams { get { return _streams; } }

        public string Name { get { return _name; } }
        public string Path { get { return _path; } }

        public void Save()
        {

            // Any existing folder is deleted recursively first, so no old files remain among the
            // written ones.
            if (Directory.Exists(_path))
                Directory.Delete(_path, true);

            Directory.CreateDirectory(_path);

            foreach (CompoundStream stream in _streams)
                stream.Save();

            foreach (CompoundStorage substorage in _storages)
                substorage.Save();
        }

        /// <summary>
        /// Recurses into sub-storages before closing this level's streams, and clears both lists.
        /// </summary>
        public void Dispose()
        {
            foreach (CompoundStorage substorage in _storages)
                substorage.Dispose();
            _storages.Clear();

            foreach (CompoundStream stream in _streams)
                stream.Close();
            _streams.Clear();

        }
    }

}
