/*
 * Background file logging in which a caller's thread only queues a copy of each message, and a
 * dedicated thread takes messages off the queue and writes them. PBaseEventHandler owns the
 * synchronized queue, the worker thread and the alive flag. It wakes the worker with Monitor
 * pulses and, on shutdown, writes whatever is still queued before calling onShutdown.
 * PFileEventHandler supplies the write step. Before each append it trims the file to its newest
 * part once the file reaches its size cap in kilobytes.
 */
using System;
using System.Collections;
using System.IO;

namespace PExceptionLogger
{
    /// <summary>
    /// Subclasses provide log, which runs on the worker thread, and onShutdown, which runs once
    /// after the final drain.
    /// </summary>
    public abstract class PBaseEventHandler
    {
        /// <summary>
        /// Read by both the caller threads and the worker. Setting it false stops new messages from
        /// being queued and ends the worker loop.
        /// </summary>
        private bool alive = false;
        /// <summary>
        /// The queue is also the lock object for Monitor Wait and Pulse, so both sides must lock
        /// this same instance.
        /// </summary>
        private Queue q = null;
        private System.Threading.Thread dispatch = null;
        protected string[] logLevelDescriptors;

        public PBaseEventHandler()
        {
            // 1000 is only the starting capacity. The queue grows as needed, and the constructor
            // leaves the worker already running.
            q = Queue.Synchronized(new Queue(1000));
            start();
        }

        protected abstract void log(PLoggerMessage message);
        protected abstract void onShutdown();

        /// <summary>
        /// Does nothing while a worker is alive, so repeated calls never start a second thread.
        /// </summary>
        public void start()
        {
            if (alive)
                return;
            alive = true;
            dispatch = new System.Threading.Thread(new System.Threading.ThreadStart(dispatchMessages));
            dispatch.Start();
        }

        /// <summary>
        /// Only signals the worker and returns at once. Messages still queued are written by the
        /// worker after this call.
        /// </summary>
        public void shutdown()
        {
            if (!alive)
                return;
            alive = false;
            // Pulsing under the lock wakes a worker blocked in Wait so it sees alive is false.
            System.Threading.Monitor.Enter(q);
            System.Threading.Monitor.PulseAll(q);
            System.Threading.Monitor.Exit(q);
        }

        /// <summary>
        /// Stops the thread without the final drain or onShutdown, so queued messages are not
        /// written.
        /// </summary>
        public void abort()
        {
            if (!alive)
                return;
            alive = false;
            dispatch.Abort();
        }

        /// <summary>
        /// Worker thread body: it writes while messages are queued and sleeps on the queue lock
        /// when the queue is empty.
        /// </summary>
        protected void dispatchMessages()
        {
            while (alive)
            {
                while (q.Count > 0 && alive)
                {		// This allows the application to exit while generationg a log.
                    log((PLoggerMessage)q.Dequeue());
                }
                // Count and alive are rechecked under the lock so a pulse sent between the outer
                // check and Wait is not lost.
                if (alive && q.Count == 0)
                {
                    System.Threading.Monitor.Enter(q);

                    if (alive && q.Count == 0)
                    {
                        System.Threading.Monitor.Wait(q);
                    }
                    System.Threading.Monitor.Exit(q);
                }
            }

            // Anything left after alive turned false is still written before onShutdown runs.
            while (q.Count > 0)
            {
                log((PLoggerMessage)q.Dequeue());
            }

            onShutdown();
            dispatch = null;
        }

        /// <summary>
        /// Ignored once shutdown or abort has run. A field-by-field copy is queued so that later
        /// changes to the caller's object do not change the entry.
        /// </summary>
        public void log(string userId, PLoggerMessage message)
        {
            if (!alive)
                return;

            PLoggerMessage msg = new PLoggerMessage();
            msg.UserId = userId;
            msg.Source = message.Source;
            msg.FileName = message.FileName;
            msg.MethodName = message.MethodName;
            msg.LineNo = message.LineNo;
            msg.Message = message.Message;
            msg.Description = message.Description;
            msg.LogLevel = message.LogLevel;

            // The pulse follows the enqueue, so a waiting worker wakes up and finds the new item.
            q.Enqueue(msg);
            System.Threading.Monitor.Enter(q);
            System.Threading.Monitor.PulseAll(q);
            System.Threading.Monitor.Exit(q);
        }
    }

    /// <summary>
    /// Writes every message for one handler to a single file whose size is capped at size
    /// kilobytes.
    /// </summary>
    public class PFileEventHandler : PBaseEventHandler
    {
        private string m_FileName;
        private int m_MaxSize;
        private bool m_Append = true;

        public PFileEventHandler(string filename, int size)
        {
            m_FileName = filename;
            m_MaxSize = size;
        }

        /// <summary>
        /// Opens, appends to and closes the file for every message, so no file handle stays open
        /// between writes.
        /// </summary>
        protected override void log(PLoggerMessage message)
        {
            TruncateLogFile();
			using (StreamWriter w = new StreamWriter(m_FileName, true, System.Text.Encoding.UTF8, 1024))
			{
				// Format: [local time] [level name] [user] [file name] [description] [message ]
				// followed by CRLF.
				w.Write("[" + System.DateTime.Now.ToString() + "] [" + message.LogLevel.ToString() + "] [" + message.UserId + "] [" + message.FileName + "] [" + message.Description + "] [" + message.Message + " ]\r\n");
			}
        }

        /// <summary>
        /// Has nothing to release, because each write closes its own stream.
        /// </summary>
        protected override void onShutdown()
        {

        }

        /// <summary>
        /// Once the file reaches m_MaxSize KB, copies its tail into a .new file from the first full
        /// line onward and swaps it in. A missing file or an unreadable size means nothing is
        /// trimmed.
        /// </summary>
        private void TruncateLogFile()
        {
            if (!File.Exists(m_FileName))
            {
                return;
            }

            long filesize = 0;
            try
            {
                FileInfo info = new FileInfo(m_FileName);
                filesize = info.Length;

            }
            catch (Exception)
            {
                filesize = 0;
            }

            // With the default 4096 the limit is 4194304 bytes, so smaller files are left
            // untouched.
            if (filesize < m_MaxSize * 1024)
            {
                return;
            }

            // Any leftover .new file from an earlier run is deleted first, so the copy starts
            // empty.
            string filename = m_FileName + ".new";

            if (File.Exists(filename))
            {
                File.Delete(filename);
            }

            StreamWriter writer = File.AppendText(filename);
            using (StreamReader reader = new StreamReader(m_FileName))
            {
                char[] buf = null;
                long chunkSIZE = 1024;
                // Keeps about 90% of the cap: with 4096, roughly the last 3774873 bytes.
                long maxsize = (long)(m_MaxSize * 1024 * 0.9);
                long readcount = 0;
                bool lineStart = false;
                // Skips the oldest bytes so that about maxsize bytes remain to be read.
                reader.BaseStream.Seek(filesize - maxsize, SeekOrigin.Begin);
                while (reader.Peek() >= 0)
                {
                    buf = new char[chunkSIZE];
                    int len = reader.Read(buf, 0, buf.Length);
                    // Copying starts after the first CRLF past the skipped oldest part, so the
                    // file starts on a whole line.
                    if (!lineStart)
                    {
                        readcount = 0;
                        // Scans for the first CRLF in the chunk. If the chunk has none, or the
                        // pair is split across two chunks, the whole chunk is dropped and the next
                        // one is scanned.
                        for (; readcount < len - 1; readcount++)
                        {
                            if (buf[readcount] == '\r' && buf[readcount + 1] == '\n')
                            {
                                writer.Write(buf, (int)readcount + 2, len - (int)readcount - 2);
                                lineStart = true;
                                break;
                            }
                        }
                        // The rest of the chunk after the CRLF has already been written, so the
                        // plain write below is skipped for this chunk.
                        continue;
                    }
                    writer.Write(buf, 0, len);
                }
            }
            writer.Close();
            // The trimmed copy replaces the original, keeping the newest entries and dropping the
            // oldest.
            File.Delete(m_FileName);
            File.Move(filename, m_FileName);
        }

        public bool IsAppend
        {
            get { return m_Append; }
            set { m_Append = value; }
        }
    }
}
