/*
 * Reads zero-terminated strings from a strings stream at a byte offset, decoding them as code page
 * 1252. The second overload first reads that offset as an Int32 from another reader and returns an
 * empty string for offset zero without seeking.
 */
using System;
using System.IO;

namespace HtmlHelpProject
{
    internal class ProjectFileTools
    {                  
         internal static string ReadFromStringsFile(int offset, BinaryReader stringsfile)
         {
             stringsfile.BaseStream.Seek(offset, SeekOrigin.Begin);
             System.Text.StringBuilder sb = new System.Text.StringBuilder();             
             
             MemoryStream bytes = new MemoryStream();
             while (true)
             {
                 // ReadByte throws EndOfStreamException if no zero byte follows; the callers shown
                 // catch it.
                 byte b = stringsfile.ReadByte();
                 if (b == 0)
                     break;
                 bytes.WriteByte(b);
             }
             foreach (char ch in System.Text.Encoding.GetEncoding(1252).GetString(bytes.ToArray()))
             {
                 sb.Append(ch);                 
             }
             return sb.ToString(); 
         }

        internal static string ReadFromStringsFile(BinaryReader file, BinaryReader stringsfile)
        {
            Int32 offset = file.ReadInt32();
            if (offset == 0)
                return string.Empty;
            return ReadFromStringsFile(offset, stringsfile); 
        }

   }
}
