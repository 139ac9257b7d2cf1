using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Win32Mapi
{
  /// <summary>
  /// Simple MAPI (MAPI32.DLL, Windows only): one message at a time, built with SetSender, AddRecip and
  /// Attach, sent by Send, which then starts the next message.
  /// </summary>
  public class Mapi
  {
    const int MAPI_LOGON_UI = 0x1;
    const int MAPI_DIALOG = 0x8;
    const int MAPI_ORIG = 0;
    const int MAPI_TO = 1;

    IntPtr _session = IntPtr.Zero;
    MapiRecipDesc _sender;
    readonly List<MapiRecipDesc> _recipients = new List<MapiRecipDesc>();
    readonly List<string> _attachments = new List<string>();

    public bool ShowDialog { get; set; }

    public bool Logon(IntPtr hwnd)
    {
      return MAPILogon(hwnd, null, null, MAPI_LOGON_UI, 0, ref _session) == 0;
    }

    public void Logoff()
    {
      if (_session != IntPtr.Zero)
        MAPILogoff(_session, IntPtr.Zero, 0, 0);
      _session = IntPtr.Zero;
    }

    public void SetSender(string address, string name)
    {
      _sender = new MapiRecipDesc { recipClass = MAPI_ORIG, name = name ?? address, address = "SMTP:" + address };
    }

    public void AddRecip(string address, string name, bool cc)
    {
      _recipients.Add(new MapiRecipDesc { recipClass = cc ? 2 : MAPI_TO, name = name ?? address, address = "SMTP:" + address });
    }

    public void Attach(string path)
    {
      _attachments.Add(path);
    }

    public bool Send(string subject, string body)
    {
      MapiMessage message = new MapiMessage { subject = subject, noteText = body };
      List<IntPtr> blocks = new List<IntPtr>();
      try
      {
        if (_sender != null)
          message.originator = Block(blocks, new[] { _sender });
        message.recipCount = _recipients.Count;
        message.recips = Block(blocks, _recipients.ToArray());
        MapiFileDesc[] files = _attachments.ConvertAll(p => new MapiFileDesc { position = -1, path = p, name = System.IO.Path.GetFileName(p) }).ToArray();
        message.fileCount = files.Length;
        message.files = Block(blocks, files);
        return MAPISendMail(_session, IntPtr.Zero, message, ShowDialog ? MAPI_DIALOG : 0, 0) == 0;
      }
      finally
      {
        foreach (IntPtr block in blocks)
          Marshal.FreeHGlobal(block);
        _recipients.Clear();
        _attachments.Clear();
      }
    }

    static IntPtr Block<T>(List<IntPtr> blocks, T[] items)
    {
      if (items.Length == 0)
        return IntPtr.Zero;
      int size = Marshal.SizeOf(typeof(T));
      IntPtr block = Marshal.AllocHGlobal(size * items.Length);
      blocks.Add(block);
      for (int i = 0; i < items.Length; i++)
        Marshal.StructureToPtr(items[i], block + i * size, false);
      return block;
    }

    [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
    static extern int MAPILogon(IntPtr hwnd, string profileName, string password, int flags, int reserved, ref IntPtr session);

    [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
    static extern int MAPILogoff(IntPtr session, IntPtr hwnd, int flags, int reserved);

    [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
    static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    class MapiMessage
    {
      public int reserved;
      public string subject;
      public string noteText;
      public string messageType;
      public string dateReceived;
      public string conversationID;
      public int flags;
      public IntPtr originator;
      public int recipCount;
      public IntPtr recips;
      public int fileCount;
      public IntPtr files;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    class MapiRecipDesc
    {
      public int reserved;
      public int recipClass;
      public string name;
      public string address;
      public int eIDSize;
      public IntPtr entryID;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    class MapiFileDesc
    {
      public int reserved;
      public int flags;
      public int position;
      public string path;
      public string name;
      public IntPtr type;
    }
  }
}
