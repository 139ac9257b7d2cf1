/*
 * Base for the index create jobs: it holds the connection each job works on and gives subclasses
 * shared error logging and index file removal, which their ResetTM overrides call.
 */
using System;
using System.IO;
using System.ComponentModel;
using VelnoBex.Data;
using VelnoBex.Interfaces;

namespace VelnoBex.TMCreate
{
    public abstract class TMCreateJob : ITMCreateJob
    {
        protected ITMConnection m_Connection;

        #region Constructor/Destructor

        public TMCreateJob(ITMConnection connection)
        {
            m_Connection = connection;
        }

        #endregion

        #region Methods & Properties

        public ITMConnection Connection
        {
            get { return m_Connection; }
        }

        public abstract TMType TMCreateType { get; }

        public abstract bool Execute(BackgroundWorker worker);

        protected void LogErrorMessage(string source, Exception ex)
        {
            AddinLogger.Singleton().LogMessage(source, ex,
               PExceptionLogger.eLogLevel.ERROR);
        }

        /// <summary>
        /// Deletes top-level .bin and .glo files, then removes the directory only if no file is
        /// left in it; a missing directory counts as success. Any IO error stops the pass where it
        /// is and returns false, so some files may already be gone. E.g. a.bin, b.glo and notes.txt
        /// leave notes.txt and the directory.
        /// </summary>
        protected bool DeleteTMFiles(string dirPath)
        {
            bool success = true;
            try
            {
                if (Directory.Exists(dirPath))
                {
                    string[] fileList = Directory.GetFiles(dirPath, "*.bin", SearchOption.TopDirectoryOnly);
                    foreach (string file in fileList)
                    {
                        File.Delete(file);
                    }
                    fileList = Directory.GetFiles(dirPath, "*.glo", SearchOption.TopDirectoryOnly);
                    foreach (string file in fileList)
                    {
                        File.Delete(file);
                    }

                    // GetFiles counts no subdirectories; a remaining subfolder makes
                    // Directory.Delete throw, which yields false.
                    if (Directory.GetFiles(dirPath).Length == 0)
                    {
                        Directory.Delete(dirPath);
                    }
                }
            }
            catch (Exception)
            {
                success = false;
            }

            return success;
        }

        public abstract bool ResetTM();

        #endregion

    }
}
