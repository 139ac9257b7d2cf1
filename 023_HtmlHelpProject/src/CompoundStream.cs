/*
 * Exposes a COM IStream as a .NET Stream and lets a named stream be copied to a file on disk.
 * ComStream forwards Length, SetLength, Seek, Read and Write to the wrapped IStream. For calls
 * that report a count or position through a pointer, it pins a boxed integer, passes its address
 * and reads the value back from the box. Close commits and releases the COM object and clears the
 * reference; after that, Length, SetLength, Seek, Read, Write and Flush throw
 * ObjectDisposedException. CompoundStream adds a name and a target path, and its Save drains the
 * stream from its current position into that path.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Runtime.InteropServices.ComTypes;

namespace HtmlHelpProject
{
     public class CompoundStream : ComStream
      {
                private string _name;
                /// <summary>
                /// Destination file for Save; Name is only stored and exposed.
                /// </summary>
                private string _path;


                internal CompoundStream(string name, string path, System.Runtime.InteropServices.ComTypes.IStream stream)
            : base(stream)
                {
                    _name = name;
                    _path = path;
                }
        
        
                public string Name { get { return _name; } }
                public string Path { get { return _path; } }
        
                
                

                /// <summary>
                /// Copies bytes from the current stream position to the end into _path, in chunks
                /// of up to 1000 bytes, so the position must be at 0 to copy the whole stream. The
                /// stream stays open afterwards.
                /// </summary>
                public void Save()
                {
                    if (IStream == null)
                            throw new ObjectDisposedException("IStream");
            
                    byte[] buffer = new byte[1000];

                   int cb;
                   Stream TempFile = File.OpenWrite(_path);
                   try
                   {
                        // Read returns 0 only once no more bytes come back from IStream.Read,
                        // which ends the loop.
                        while ((cb = Read(buffer, 0, 1000)) > 0)
                            TempFile.Write(buffer, 0, cb);
                   }
                   finally
                   {
                       if (TempFile != null)
                           TempFile.Dispose();
                   }
                 }
    }

      public class ComStream : Stream
      {
          private System.Runtime.InteropServices.ComTypes.IStream _stream;


          /// <summary>
          /// A null IStream is rejected here, so a null _stream later means Close has run.
          /// </summary>
          public ComStream(System.Runtime.InteropServices.ComTypes.IStream stream)
          {
              _stream = stream;

              if (_stream == null)
                  throw new ArgumentNullException("IStream");
          }

          /// <summary>
          /// The finalizer commits and releases the COM object if Close was never called.
          /// </summary>
          ~ComStream()
          {
              Close();
          }

          protected IStream IStream
          {
              get
              {
                return _stream;
              }
          }

          /// <summary>
          /// CanRead turns false after Close, while CanSeek and CanWrite keep returning true.
          /// </summary>
          public  override bool CanRead
          {
              get
              {
                  return _stream != null;
              }
          }

          public override bool CanSeek
          {
              get
              {
                  return true;
              }
          }

          public override bool CanWrite
          {
              get
              {
                  return true;
              }
          }

          public override long Length
          {
              get
              {
                  if (_stream == null)
                      throw new ObjectDisposedException("IStream");

                  System.Runtime.InteropServices.ComTypes.STATSTG StatStg;
                  // STATFLAG_NONAME asks Stat not to return the element name, so only the size in
                  // cbSize is used.
                  _stream.Stat(out StatStg, (int)STATFLAG.STATFLAG_NONAME);

                  return StatStg.cbSize;
              }
          }

          public override void SetLength(long Value)
          {
              if (_stream == null)
                  throw new ObjectDisposedException("IStream");

              _stream.SetSize(Value);
           } 

           /// <summary>
           /// Seeking by 0 from the current position reports the position without moving it.
           /// </summary>
           public override long Position 
           { 
               get 
               {
                    return Seek ( 0, SeekOrigin.Current); 
               }
               set 
               {
                    Seek ( value, SeekOrigin.Begin); 
               }
           }


           public override long Seek (Int64 offset, SeekOrigin origin)
           {
             if (_stream == null)
                   throw new ObjectDisposedException("IStream");

               IntPtr pNewPosition;
               GCHandle NewPositionHandle = default(GCHandle); 
               Int64 NewPosition = default(Int64);

               try
               {
                   // IStream.Seek writes the new position through a pointer, so a boxed Int64 is
                   // pinned and its address passed; reading Target afterwards picks up the value
                   // written into that box.
                   NewPositionHandle = GCHandle.Alloc(NewPosition, GCHandleType.Pinned);
                   pNewPosition = NewPositionHandle.AddrOfPinnedObject();

                   // SeekOrigin Begin, Current and End (0, 1, 2) line up with the COM seek
                   // origins, so the cast passes them straight through.
                   _stream.Seek(offset, (int) origin, pNewPosition);

                   NewPosition = (long)NewPositionHandle.Target;
               }
               finally
               {
                   // The handle is freed even when the COM call throws, so the box is not left
                   // pinned.
                   if (NewPositionHandle.IsAllocated)
                       NewPositionHandle.Free(); 
               }

               return NewPosition;
           }

            public override int Read(byte[] buffer, int offset, int count)
            {

                if (_stream == null)
                    throw new ObjectDisposedException("IStream");

                IntPtr pBytesRead;
                GCHandle BytesReadHandle = default(GCHandle);
                int BytesRead = default(int);


                try
                {
                    BytesReadHandle = GCHandle.Alloc(BytesRead, GCHandleType.Pinned);
                    pBytesRead = BytesReadHandle.AddrOfPinnedObject();

                    // IStream.Read fills its array from index 0, so for a nonzero offset the data
                    // goes into a temporary array and only the bytes actually read are copied to
                    // buffer at offset. Example: offset 10, count 100 and 40 bytes read fill
                    // buffer[10..49].
                    if (offset != 0)
                    {
                        byte[] tempBuffer = new byte[count];
                        _stream.Read(tempBuffer, count, pBytesRead);

                        BytesRead = (int)BytesReadHandle.Target;

                        Array.Copy(tempBuffer, 0, buffer, offset, BytesRead);
                    }
                    else
                    {
                        _stream.Read(buffer, count, pBytesRead);
                        BytesRead = (int)BytesReadHandle.Target;
                    }

                }
                finally
                {
                    if (BytesReadHandle.IsAllocated)
                        BytesReadHandle.Free();
                }

                return BytesRead;
            }


          public override void Write(byte[] buffer, int offset, int count)
          {
              if (_stream == null)
                  throw new ObjectDisposedException("IStream");

              // IStream.Write also takes bytes from index 0, so a nonzero offset first copies
              // count bytes into a temporary array; IntPtr.Zero means the written byte count is
              // not returned.
              if (offset == 0)
                  _stream.Write(buffer, count, IntPtr.Zero);
              else
              {
                  int size = count;
                  byte[] TempBuffer = new byte[size];
                  Array.Copy(buffer, offset, TempBuffer, 0, size);
                     

                  _stream.Write(TempBuffer, size, IntPtr.Zero);
              }
          }

          public override void Close()
          {
              // Only the first Close does work; later calls find _stream null and return.
              if (_stream != null)
              {
                  // Commit(0) pushes pending changes before ReleaseComObject drops the reference.
                  _stream.Commit(0);
                  Marshal.ReleaseComObject(_stream);
                  _stream = null;

                  // Suppressing finalization keeps the finalizer from running Close again after an
                  // explicit Close.
                  GC.SuppressFinalize(this);
              }
          }

          public override void Flush()
          {
              if (_stream == null)
                  throw new ObjectDisposedException("IStream");

              // Flush maps to a commit with default flags on the wrapped stream.
              _stream.Commit(0);
          }


      }

}
