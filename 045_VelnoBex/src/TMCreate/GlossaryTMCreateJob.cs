/*
 * Builds a glossary index on a background worker. Execute clears any earlier index files through
 * ResetTM, recreates the connection's TMPath directory if that removed it, and passes TMPath and
 * FilePath to TranslationMemory.CreateTM, reporting Indexing and then Indexed as progress user
 * state. On failure it stores the message in LastError, logs it, deletes the partial files and
 * throws, so it either returns true or throws.
 */
using System;
using System.IO;
using System.ComponentModel;
using VelnoBex.TMInternals;
using TMFramework;
using VelnoBex.Data;

namespace VelnoBex.TMCreate
{
    public class GlossaryTMCreateJob : TMCreateJob
    {
        #region Constructor/Destructor

        public GlossaryTMCreateJob(ITMConnection connection)
            : base(connection)
        {
        }

        #endregion

        #region Methods & Properties

        public override TMType TMCreateType
        {
            get { return TMType.GlossaryTM; }
        }

        public override bool Execute(BackgroundWorker worker)
        {
            bool success = true;
            TranslationMemory tmIndex = null;
            try
            {
                ResetTM();

                if (!Directory.Exists(m_Connection.TMPath))
                {
                    Directory.CreateDirectory(m_Connection.TMPath);
                }

                worker.ReportProgress(0, TMState.Indexing);
                tmIndex = TranslationMemory.CreateTM<GlossaryTranslationMemory>(m_Connection.TMPath, m_Connection.FilePath, AddInComponent.StaticAppTools);
                worker.ReportProgress(100, TMState.Indexed);
            }
            catch (Exception e)
            {
                success = false;
                m_Connection.LastError = e.Message;
                LogErrorMessage("GlossaryTMCreateJob.Execute", e);
            }
            finally
            {
                if (tmIndex != null)
                {
                    tmIndex.Close();
                }
                if (!success)
                {
                    ResetTM();
                    // Throwing from finally makes BackgroundWorker put the exception in
                    // RunWorkerCompletedEventArgs.Error, which TMBackgroundWorker maps to the
                    // Error state.
                    throw new Exception();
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
