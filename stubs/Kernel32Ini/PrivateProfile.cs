// Stand-in for the Windows INI functions of kernel32 (WritePrivateProfileString, GetPrivateProfileString),
// which don't exist under Mono on this machine: the same file format ([section], key=value, UTF-8),
// section and key names matched without regard to case, as kernel32 does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Kernel32Ini
{
    public static class PrivateProfile
    {
        static readonly object Lock = new object();

        /// <summary>Sets key in section (a null value deletes the key, a null key the section); creates the file.</summary>
        public static bool WritePrivateProfileString(string section, string key, string value, string file)
        {
            lock (Lock)
            {
                List<string> lines = File.Exists(file) ? new List<string>(File.ReadAllLines(file, Encoding.UTF8)) : new List<string>();
                int start = FindSection(lines, section);
                if (start < 0)
                {
                    if (key == null || value == null)
                        return true;
                    lines.Add("[" + section + "]");
                    lines.Add(key + "=" + value);
                }
                else
                {
                    int end = start + 1;
                    while (end < lines.Count && !lines[end].TrimStart().StartsWith("["))
                        end++;
                    if (key == null)
                        lines.RemoveRange(start, end - start);
                    else
                    {
                        int at = FindKey(lines, start + 1, end, key);
                        if (at >= 0 && value == null)
                            lines.RemoveAt(at);
                        else if (at >= 0)
                            lines[at] = key + "=" + value;
                        else if (value != null)
                            lines.Insert(end, key + "=" + value);
                    }
                }
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
                File.WriteAllLines(file, lines, new UTF8Encoding(false));
                return true;
            }
        }

        /// <summary>Copies the value (else the default) into buffer, cut to size - 1 characters; returns its length.</summary>
        public static uint GetPrivateProfileString(string section, string key, string def, StringBuilder buffer, uint size, string file)
        {
            string value = def ?? "";
            lock (Lock)
            {
                if (File.Exists(file))
                {
                    List<string> lines = new List<string>(File.ReadAllLines(file, Encoding.UTF8));
                    int start = FindSection(lines, section);
                    if (start >= 0)
                    {
                        int end = start + 1;
                        while (end < lines.Count && !lines[end].TrimStart().StartsWith("["))
                            end++;
                        int at = FindKey(lines, start + 1, end, key);
                        if (at >= 0)
                            value = lines[at].Substring(lines[at].IndexOf('=') + 1).Trim();
                    }
                }
            }
            if (size > 0 && value.Length > size - 1)
                value = value.Substring(0, (int)size - 1);
            buffer.Clear();
            buffer.Append(value);
            return (uint)value.Length;
        }

        static int FindSection(List<string> lines, string section)
        {
            for (int i = 0; i < lines.Count; i++)
                if (string.Equals(lines[i].Trim(), "[" + section + "]", StringComparison.OrdinalIgnoreCase))
                    return i;
            return -1;
        }

        static int FindKey(List<string> lines, int from, int to, string key)
        {
            for (int i = from; i < to; i++)
            {
                int eq = lines[i].IndexOf('=');
                if (eq > 0 && string.Equals(lines[i].Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }
    }
}
