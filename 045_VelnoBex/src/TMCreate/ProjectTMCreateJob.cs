/*
 * Builds a project index the same way as the glossary job, but through
 * TranslationMemory.CreateTMIndex, and then deletes the source file at FilePath whether indexing
 * succeeded or not. The cleanup in finally sits in its own try, so a failed Close or delete after
 * a good run is dropped and true is still returned.
 */
using System;
using System.IO;
using System.ComponentModel;
using VelnoBex.TMInternals;
using TMFramework;
using VelnoBex.Data;

namespace VelnoBex.TMCreate
{
    public class ProjectTMCreateJob : TMCreateJob
    {
        #region Constructor/Destructor

        public ProjectTMCreateJob(ITMConnection connection)
            : base(connection)
        {
        }

        #endregion

        #region Methods & Properties

        public override TMType TMCreateType
        {
            get { return TMType.ProjectTM; }
        }

        public override bool Execute(BackgroundWorker worker)
        {
            bool success = true;
            TMFramework.TranslationMemory tmIndex = null;
            try
            {
                ResetTM();
                if (!Directory.Exists(m_Connection.TMPath))
                {
                    Directory.CreateDirectory(m_Connection.TMPath);
                }

                worker.ReportProgress(0, TMState.Indexing);
                tmIndex = TranslationMemory.CreateTMIndex<ProjectTranslationMemory>(m_Connection.TMPath, m_Connection.FilePath, AddInComponent.StaticAppTools);
                // The percentage is 0 here, but TMBackgroundWorker reads only the user state, so
                // the connection still becomes Indexed.
                worker.ReportProgress(0, TMState.Indexed);
            }
            catch (Exception e)
            {
                success = false;
                m_Connection.LastError = e.Message;
                LogErrorMessage("ProjectTMCreateJob.Execute", e);
            }
            finally
            {
                try
                {
                    if (tmIndex != null)
                    {
                        tmIndex.Close();
                    }
                    // Runs on success and failure alike, so after a failed run the source file is
                    // gone as well as the partial index.
                    if (File.Exists(m_Connection.FilePath))
                    {
                        File.Delete(m_Connection.FilePath);
                    }
                    // On failure the partial index is removed and an exception reaches the
                    // worker, which then reports Error; cleanup errors after success are ignored.
                    if (!success)
                    {
                        ResetTM();
                        throw new Exception();
                    }
                }
                catch (Exception)
                {
                    // Rethrows the exception from the throw above or from a failed cleanup step,
                    // so a failed run always ends in an exception.
                    if (!success)
                        throw;
                }
            }

            return success;
        }

        public override bool ResetTM()
        {
            return DeleteTMFiles(m_Connection.TMPath);
        }

        #endregion

    }
}
