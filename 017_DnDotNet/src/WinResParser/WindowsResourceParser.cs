using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Pass.AddIn.Core;
using DnDotNet.ReflectionHelper;

namespace WinResParser
{
	/// <summary>
	/// Win32 resources of a .NET assembly (the PE ".rsrc" section): string tables are listed as
	/// "StringTable" resources with their strings; bitmaps, icons/cursors and other binaries only when
	/// the project asks for them, as "Binary" resources without strings. Satellite assemblies carry no
	/// Win32 resources of their own and are skipped. The target's Win32 resources are not rewritten.
	/// </summary>
	public static class WindowsResourceParser
	{
		private const int RT_CURSOR = 1, RT_BITMAP = 2, RT_ICON = 3, RT_STRING = 6, RT_GROUP_CURSOR = 12, RT_GROUP_ICON = 14, RT_VERSION = 16, RT_MANIFEST = 24;

		public static void HandleWindowsResources(string filename, enmParsingTypes action, int codepage, CPAICustomFile customFile,
			bool extractBitmaps, bool extractIconsCursors, bool extractBinaries, bool issatelliteassembly)
		{
			if (issatelliteassembly || action == enmParsingTypes.Pts_Textgeneration || action == enmParsingTypes.Pts_Validate)
			{
				return;
			}
			foreach (Win32Resource res in Read(File.ReadAllBytes(filename)))
			{
				if (res.Type == RT_STRING)
				{
					CPAIResource resource = customFile.HandleResource("StringTable", res.Id.ToString(), res.Lang, 0);
					if (resource == null || action == enmParsingTypes.Pts_ListResources)
					{
						continue;
					}
					// A block holds 16 counted UTF-16 strings; block n holds ids (n-1)*16 .. (n-1)*16+15.
					int pos = 0;
					for (int i = 0; i < 16 && pos + 2 <= res.Data.Length; i++)
					{
						int len = BitConverter.ToUInt16(res.Data, pos);
						pos += 2;
						string text = Encoding.Unicode.GetString(res.Data, pos, Math.Min(len * 2, res.Data.Length - pos));
						pos += len * 2;
						if (len == 0)
						{
							continue;
						}
						CPAIToken token = resource.GetToken(0, true);
						token.SetProperty(enmTokenProperties.tpcElement, ((res.Id - 1) * 16 + i).ToString());
						token.SetProperty(enmTokenProperties.tpcText, text);
						resource.HandleToken();
					}
				}
				else if (((res.Type == RT_BITMAP) && extractBitmaps)
					|| ((res.Type == RT_ICON || res.Type == RT_GROUP_ICON || res.Type == RT_CURSOR || res.Type == RT_GROUP_CURSOR) && extractIconsCursors)
					|| (res.Type != RT_STRING && res.Type != RT_VERSION && res.Type != RT_MANIFEST && res.Type > RT_GROUP_ICON && extractBinaries))
				{
					customFile.HandleResource("Binary", res.Type + "." + res.Id, res.Lang, 0);
				}
			}
		}

		internal class Win32Resource
		{
			public int Type;
			public int Id;
			public int Lang;
			public byte[] Data;
		}

		/// <summary>Reads the three-level resource directory (type, name, language) of a PE image; named entries are skipped.</summary>
		internal static List<Win32Resource> Read(byte[] pe)
		{
			List<Win32Resource> list = new List<Win32Resource>();
			int peOffset = BitConverter.ToInt32(pe, 0x3c);
			int sections = BitConverter.ToUInt16(pe, peOffset + 6);
			int optSize = BitConverter.ToUInt16(pe, peOffset + 20);
			int sectionTable = peOffset + 24 + optSize;
			for (int s = 0; s < sections; s++)
			{
				int sh = sectionTable + s * 40;
				if (Encoding.ASCII.GetString(pe, sh, 8).TrimEnd('\0') != ".rsrc")
				{
					continue;
				}
				int va = BitConverter.ToInt32(pe, sh + 12);
				int raw = BitConverter.ToInt32(pe, sh + 20);
				foreach (KeyValuePair<int, int> type in Entries(pe, raw, 0))
				{
					foreach (KeyValuePair<int, int> name in Entries(pe, raw, type.Value & 0x7fffffff))
					{
						foreach (KeyValuePair<int, int> lang in Entries(pe, raw, name.Value & 0x7fffffff))
						{
							int entry = raw + lang.Value;
							int dataRva = BitConverter.ToInt32(pe, entry);
							int size = BitConverter.ToInt32(pe, entry + 4);
							byte[] data = new byte[size];
							Array.Copy(pe, raw + dataRva - va, data, 0, size);
							list.Add(new Win32Resource { Type = type.Key, Id = name.Key, Lang = lang.Key, Data = data });
						}
					}
				}
			}
			return list;
		}

		private static IEnumerable<KeyValuePair<int, int>> Entries(byte[] pe, int raw, int dir)
		{
			int named = BitConverter.ToUInt16(pe, raw + dir + 12);
			int ids = BitConverter.ToUInt16(pe, raw + dir + 14);
			for (int i = named; i < named + ids; i++)
			{
				int e = raw + dir + 16 + i * 8;
				yield return new KeyValuePair<int, int>(BitConverter.ToInt32(pe, e), BitConverter.ToInt32(pe, e + 4));
			}
		}
	}
}
