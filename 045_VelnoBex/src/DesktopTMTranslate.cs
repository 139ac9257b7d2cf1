using System.Linq;

namespace VelnoBex
{
    using System;
    using System.IO;
    using System.Reflection;
    using Pass.AddIn.Core;
    using VelnoBex.Interfaces;
    using Pass.AddIn.Framework;
    using VelnoBex.TranslationManagers;
    using PExceptionLogger;
    using VelnoBex.Data;
    using System.Windows.Forms;
    using VelnoBex.Properties;

    /// <summary>
    /// AddIn main class.
    /// </summary>
    /// <remarks>
    /// This class derives from the Pass.AddIn.Framework.Addin class which corresponds to interface IPAIAddInEx.
    /// <para>
    /// The methodes Initialize(), SetupData(). GetErrorText() and Exit() 
    /// support the main execution loop of the AddIn: calls to this methodes will 
    /// occur as the users starts, configures and exits the AddIn.
    /// </para>
    /// <para>
    /// On initialization the AddIn component is passed important data like AddIn-ID (GUID),
    /// Supported events/functions, AddIn type (e.g. SpellChecker, GlossaryTranslator etc.), exceptions etc.
    /// </para>
    /// <para>
    /// An AddIn component implementation should contain/overwrite methodes to support
    /// delivering specific function which are derived from various interfaces.
    /// E.g. SpellChecker(s) will get/implement methodes deriving from IPAISpellChecker.
    /// </para>
    /// </remarks>
    public class AddInComponent : Pass.AddIn.Framework.AddIn
    {
        /// <summary>
        /// Program configuration interface.
        /// </summary>
        public static CPAIApplicationTools StaticAppTools;

        /// <summary>
        /// Main initialization entry point: called first after instatiation. Should set
        /// all initial properties for the AddIn.
        /// </summary>
        /// <param name="init">Reference to initialization object that should be filled.</param>
        /// <param name="apptools">Reference to Passolo base interface.</param>
        /// <param name="addin">Reference to AddIn object in collection.</param>
        /// <returns>0 (no error) if okay, 1 (error) if something went wrong.</returns>
        public override int Initialize(CPAIInit init, CPAIApplicationTools apptools, CPAIAddIn addin)
        {
            // Ident, Name and the other values are reported to the host at startup; changing Ident
            // changes how the host identifies the add-in.
            init.Ident = "Passolo Translation"; // unique ID
            init.InfoText = "Enhances project and glossary translation with QuickIndex.";
            init.Name = "Passolo QuickIndex"; // description
            init.Type = AddinType.ADIPlainAddIn; // it is a plain AddIn
            init.Style = enmPAIStyle.STYLE_NOCONFIG; // no configuration dialog
            // Only these two project events are subscribed, so OnProjectEvent receives no other
            // event types.
            init.Events = PassoloEvent.PEVT_OPENPROJECT | PassoloEvent.PEVT_CLOSEPROJECT; // supported events 

            // remember base interface (should be done for the sake of simplicity and no encapsulation)
            StaticAppTools = apptools;

            // The logger must be set up before any job reports a failure, or that failure is
            // dropped.
            AddinLogger.Singleton().InitFileLogger(addin.GetDataFolder());
            // The logger is initialized first, so setup loading runs with logging available.
            AddinSetup.Singleton.Load(addin.GetDataFolder());

            return 0;
        }

        /// <summary>
        /// Post-intialization entry point: called after all AddIns have been initialized and
        /// the base application window has been activated.
        /// </summary>
        /// <returns>0 (no error) if okay, 1 (error) if something went wrong.</returns>
        public override int LoadAddIn()
        {
            return base.LoadAddIn();
        }

        /// <summary>
        /// Setup of the AddIn: called when the user clicks the AddIn in the Option / 3rd AddIn dialog box
        /// AddIn supports custom configuration dialog if AddIn settings do styleFLAG:=CNAI_CUSTOMSETUPDIALOG in Init-method
        /// Called ONLY if AddIn is supports standalone configuration, i.e. flag CNAI_USECUSTOMCONFIG is set in Init-method
        /// </summary>
        /// <returns>0 (no error) if okay, 1 (error) if something went wrong.</returns>
        public override int Setup()
        {
            return 0;
        }

        /// <summary>
        /// Exception handling: called by Passolo if an exception occurs which is passed to the AddIn.
        /// </summary>
        /// <param name="err">Exception number.</param>
        /// <param name="text">Exception text.</param>
        /// <returns>0 (no error) if okay, 1 (error) if something went wrong.</returns>
        public override int GetErrorText(long err, ref string text)
        {
            return base.GetErrorText(err, ref text);
        }

        /// <summary>
        /// Exit: called after the base application has closed.
        /// </summary>
        /// <returns>0 (no error) if okay, 1 (error) if something went wrong.</returns>
        public override int Exit()
        {
            // Flushes and releases the file logger; log calls after this point do nothing.
            AddinLogger.Singleton().Shutdown();

            return base.Exit();
        }
    }

    /// <summary>
    /// AddIn events class.
    /// </summary>
    /// <remarks>
    /// This class derives from the Pass.AddIn.Framework.Events class which correponds to interface IPAIEvents
    /// and allows handling of various Passolo events (open project, close project etc.). By default all
    /// supported events have to be specified in the AddIn core class (method Init). Note: all events return any long
    /// value which will indicate success (0) or otherwise.
    /// </remarks>
    public class EventsComponent : Pass.AddIn.Framework.Events
    {
        #region MemberData
        private OpenProjectHandler OpenProject;
        private CloseProjectHandler CloseProject;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public EventsComponent()
        {
            ComponentCreated += new EventHandler<EventArgs>(EventsComponent_ComponentCreated);
        }

        /// <summary>
        /// Event handler to be called when the component has been created.
        /// </summary>
        /// <remarks>
        /// Clients should use the ComponentCreated event to perform
        /// any initialization that requires access to the AddIn object.
        /// </remarks>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event arguments.</param>
        void EventsComponent_ComponentCreated(object sender, EventArgs e)
        {
            // The handlers point at static methods, so all events share the static managers in
            // GlossaryTranslator.
            OpenProject = new OpenProjectHandler(GlossaryTranslator.OpenPassoloProject);
            CloseProject = new CloseProjectHandler(GlossaryTranslator.ClosePassoloProject);
        }
        #endregion

        #region IPAIEvents

        /// <summary>
        /// Processes Passolo project events.
        /// </summary>
        /// <param name="ev">Event type.</param>
        /// <param name="project">Project object.</param>
        /// <returns>0 (no error) if okay, 1 (error) if something went wrong.</returns>
        public override uint OnProjectEvent(PassoloEvent ev, CPAIProject project)
        {
            if (ev == PassoloEvent.PEVT_OPENPROJECT)
            {
                // OpenProject is assigned only in ComponentCreated; an event arriving before that
                // would call a null delegate.
                OpenProject(project);
            }
            else if (ev == PassoloEvent.PEVT_CLOSEPROJECT)
            {
                CloseProject(project);
            }
            // Always reports success, even for event types that are not handled.
            return 0;
        }
        #endregion
    }

    /// <summary>
    /// GlossaryTranslator component.
    /// </summary>
    /// <remarks>
    /// This class derives from the Pass.AddIn.Framework.GlossaryTranslation class and basically retrieves the GlossaryTranslator object 
    /// (in this case the GlossaryTranslator class which is the core translation data implementing IPAINetGlossaryTranslator).
    /// </remarks>
    class GlossaryTranslationComponent : Pass.AddIn.Framework.GlossaryTranslation
    {
        #region IPAINetGlossaryTranslation

        public override IPAINetGlossaryTranslator GetGlossaryTranslator()
        {
            // A new translator is built on every call, and its constructor replaces the static
            // managers shared by all instances.
            return new GlossaryTranslator(this.ApplicationTools, this.PAIAddIn);
        }

        #endregion
    }

    /// <summary>
    /// GlossaryTranslator core.
    /// </summary>
    /// <remarks>
    /// This class implements the core interface IPAINetGlossaryTranslator which is used
    /// to implement all TM (Translation Memory) functions for all kinds of glossaries and the current project.
    /// </remarks>
    public class GlossaryTranslator : IPAINetGlossaryTranslator
    {
        #region Members
        /// <summary>
        /// All common TM operations: Init, Destroy, Close, Create, Translate
        /// </summary>
        private static CommonGlossaryManager m_GlossaryTransMem = null;

        /// <summary>
        /// Project specific TM operations: Init, Destroy, Close, Create, Translate
        /// </summary>
        private static ProjectTranslationManager m_ProjectTransMem = null;

        /// <summary>
        /// Multi-threading lock.
        /// NOTE: In concept it is possible to add more threads for background
        ///       operation, e.g. when there are too many background jobs waiting.
        /// </summary>
        private static readonly object m_Lock = new object();

        /// <summary>
        /// Passolo application interface.
        /// </summary>
        private CPAIApplicationTools m_AppTools;

        #region Constructor & Destructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="appTools">Application Tool interface.</param>
        public GlossaryTranslator(CPAIApplicationTools appTools, CPAIAddIn addin)
        {
            // The managers are static, so each construction discards the ones built before and the
            // static entry points then use the new ones.
            m_AppTools = appTools;
            m_GlossaryTransMem = new CommonGlossaryManager(appTools, addin);
            m_ProjectTransMem = new ProjectTranslationManager(appTools, addin);
        }
        #endregion
        #endregion

        #region External APIs

        /// <summary>
        /// Initializes data on handling the open Passolo TM project indexing. 
        /// </summary>
        public static void OpenPassoloProject(CPAIProject project)
        {
            // m_ProjectTransMem has no null check here, unlike ClosePassoloProject, so opening a
            // project before any translator exists throws.
            lock (m_Lock)
            {
                m_ProjectTransMem.OpenProject(project);
            }
        }

        /// <summary>
        /// Clears data on handling the closed Passolo TM project indexing. 
        /// </summary>
        public static void ClosePassoloProject(CPAIProject project)
        {
            // All static entry points share one lock, so project open and close never overlap with
            // search jobs or token checks.
            lock (m_Lock)
            {
                // NOTE: when project is closed and reopened, indexing need cleared.
                if (m_ProjectTransMem != null)
                    m_ProjectTransMem.CloseProject(project);
            }
        }

        /// <summary>
        /// Requests translation provider jobs.
        /// </summary>
        /// <param name="providers">Terminology and TM providers.</param>
        /// <param name="tmJob">Translation search job.</param>
        public static void SetTMSearchJob(ITranslationProviders providers, ITMSearchJob tmJob)
        {
            // Providers is set on the job before it is handed to any manager, so each manager sees
            // the same provider set.
            lock (m_Lock)
            {
                tmJob.Providers = providers;

                if (m_GlossaryTransMem != null)
                {
                    // Each manager is asked only when its provider type is present; one job can go
                    // to up to three handlers in turn.
                    if (providers.IsProviderTypeExist(ProviderType.CommonGlossary))
                    {
                        // handling of common glossary translation provider
                        m_GlossaryTransMem.SetCommonGlossarySearchJob(tmJob);
                    }
                }

                if (m_ProjectTransMem != null)
                {
                    if (providers.IsProviderTypeExist(ProviderType.ProjectGlossary))
                    {
                        // handling of glossary type translation provider
                        m_ProjectTransMem.SetProjectGlossarySearchJob(tmJob);
                    }

                    if (providers.IsProviderTypeExist(ProviderType.Project))
                    {
                        // handling of project translation memory provider
                        m_ProjectTransMem.SetProjectTMSearchJob(tmJob);
                    }
                }
            }
        }

        /// <summary>
        /// Makes connection again for indexing.
        /// </summary>
        public static void SetIndexState(TMType type, ITMConnection connection)
        {
            // Common-glossary connections go to the glossary manager; any other glossary context
            // goes to the project manager. Types other than GlossaryTM and ProjectTM are
            // ignored.
            lock (m_Lock)
            {
                if (type == TMType.GlossaryTM)
                {
                    if (connection.GlossaryContext == GlossaryContext.CommonGlossaryContext)
                    {
                        m_GlossaryTransMem.SetGlossaryIndexState(connection);
                    }
                    else
                    {
                        m_ProjectTransMem.SetGlossaryIndexState(connection);
                    }
                }
                else if (type == TMType.ProjectTM)
                {
                    m_ProjectTransMem.SetProjectIndexState(connection);
                }
            }
        }

        /// <summary>
        /// Checks token.
        /// </summary>
        /// <param name="checkData">Terminology check data</param>
        public static void CheckToken(ITerminologyCheckData checkData)
        {
            lock (m_Lock)
            {
                // Common glossaries are checked even with no project open; project glossaries and
                // the project TM only run for a non-zero ProjectId.
                m_GlossaryTransMem.CheckToken(checkData);

                if (checkData.ProjectId == 0)
                {
                    // no project open
                    return;
                }

                m_ProjectTransMem.CheckToken(checkData);
            }
        }

        /// <summary>
        /// Synchronously request terminology from providers.
        /// </summary>
        /// <param name="providers">Terminology and TM providers.</param>
        /// <param name="tmJob">Translation search job.</param>
        /// <param name="trans">Passolo translation interface</param>
        public static void GetSyncTerminology(ITranslationProviders providers, ITMSearchJob tmJob, CPAITranslations trans)
        {
            // Unlike SetTMSearchJob this runs without m_Lock, so it can run at the same time as
            // locked operations on the same managers.
            tmJob.Providers = providers;

            if (m_GlossaryTransMem != null)
            {
                if (providers.IsProviderTypeExist(ProviderType.CommonGlossary))
                {
                    // handling of common glossary translation provider
                    m_GlossaryTransMem.GetSyncTerminology(tmJob, trans);
                }
            }

            if (m_ProjectTransMem != null)
            {
                if (providers.IsProviderTypeExist(ProviderType.ProjectGlossary))
                {
                    // handling of glossary type translation provider
                    m_ProjectTransMem.GetGlossarySyncTerminology(tmJob, trans);
                }

                if (providers.IsProviderTypeExist(ProviderType.Project))
                {
                    // handling of project translation memory provider
                    m_ProjectTransMem.GetProjectSyncTerminology(tmJob, trans);
                }
            }
        }
        #endregion

        #region Helpers
        private bool IsProjectGlossary(GlossaryContext context)
        {
            return ((context == GlossaryContext.ProjectGlossaryContext) || (context == GlossaryContext.ProjectLocalGlossaryContext));
        }

        /// <summary>
        /// Access the unique GUID of the current project.
        /// </summary>
        /// <param name="project"></param>
        /// <returns></returns>
        private int GetProjectId(CPAIProject project)
        {
            // Read only: Pe_UniqueGuid (Project ID, GUID, UTF8, read only)
            const ProjectProperties Pe_UniqueGuid = unchecked((ProjectProperties)(-10));
            // The property value is cast straight to int; a value of another type throws
            // InvalidCastException.
            return (int)project.GetProperty(Pe_UniqueGuid);
        }
        #endregion

        #region IPAINetGlossaryTranslator

        #region Initialization... glossary, project
        /// <summary>
        /// Starts up the module when the AddIn is initialized.
        /// </summary>
        /// <returns></returns>
        public int Initialize()
        {
            // The glossary list must be filled before the background thread starts, so the thread
            // begins with the known glossaries.
            m_GlossaryTransMem.InitGlossaryTMList(m_AppTools);
            m_GlossaryTransMem.StartGlossaryThread();
            return 0;
        }

        /// <summary>
        /// Stops and cleans up invoked threads when the AddIn is gone.
        /// </summary>
        /// <returns></returns>
        public int Destroy()
        {
            m_GlossaryTransMem.StopGlossaryThread();
            return 0;
        }
        #endregion

        #region Open... glossary, project
        /// <summary>
        /// Closes glossary index.
        /// </summary>
        /// <param name="glossary">Glossary object.</param>
        /// <param name="project">Project object.</param>
        /// <returns></returns>
        public int CloseGlossary(CPAIGlossary glossary, CPAIProject project)
        {
            // An empty path means the project's own TM, which has no glossary index to close.
            if (String.IsNullOrEmpty(glossary.Path))
            {
                // project only: project does not yet have a DesktopTM provider
                return 0;
            }
            else if (glossary.Context == GlossaryContext.CommonGlossaryContext)
            {
                m_GlossaryTransMem.CloseGlossaryIndex(glossary);
            }
            else if (IsProjectGlossary(glossary.Context))
            {
                m_ProjectTransMem.CloseGlossaryIndex(glossary, project);
            }
            return 0;
        }

        private void GetConnectionState(CPAIGlossary glossary, CPAIProject project)
        {
            // Branches are chosen by whether the project is attached and whether the glossary has
            // a path: not attached with a path is a common glossary, attached with a path is a
            // project glossary, attached without a path is the project TM. Not attached without a
            // path is ignored.
            if (!project.Attached && !String.IsNullOrEmpty(glossary.Path))
            {
                if (glossary.Context == GlossaryContext.CommonGlossaryContext)
                {
                    // common glossary provider
                    m_GlossaryTransMem.GetGlossaryIndexState(glossary);
                }
            }
            else if (project.Attached && !String.IsNullOrEmpty(glossary.Path))
            {
                if (IsProjectGlossary(glossary.Context))
                {
                    // project glossary provider
                    m_ProjectTransMem.GetGlossaryIndexState(glossary, project);
                }
            }
            else if (project.Attached && String.IsNullOrEmpty(glossary.Path))
            {
                // project provider
                m_ProjectTransMem.GetProjectIndexState(glossary, project);
            }
        }

        /// <summary>
        /// Has no branch for the project TM (attached, empty path), so its state is never set
        /// through this method.
        /// </summary>
        private void SetConnectionState(CPAIGlossary glossary, CPAIProject project, TMState state)
        {
            if (!project.Attached && !String.IsNullOrEmpty(glossary.Path))
            {
                if (glossary.Context == GlossaryContext.CommonGlossaryContext)
                {
                    // common glossary provider
                    m_GlossaryTransMem.SetGlossaryIndexState(glossary, state);
                }
            }
            else if (project.Attached && !String.IsNullOrEmpty(glossary.Path))
            {
                if (IsProjectGlossary(glossary.Context))
                {
                    // project glossary provider
                    m_ProjectTransMem.SetGlossaryIndexState(glossary, project, state);
                }
            }
        }

        private void GetIndexValidity(DateTime timestamp, CPAIGlossary glossary, CPAIProject project)
        {
            if (!project.Attached && !String.IsNullOrEmpty(glossary.Path))
            {
                if (glossary.Context == GlossaryContext.CommonGlossaryContext)
                {
                    // common glossary provider
                    m_GlossaryTransMem.GetGlossaryIndexValidity(glossary);
                }
            }
            else if (project.Attached && !String.IsNullOrEmpty(glossary.Path))
            {
                if (IsProjectGlossary(glossary.Context))
                {
                    // project glossary provider
                    m_ProjectTransMem.GetGlossaryIndexValidity(glossary, project);
                }
            }
            else if (project.Attached && String.IsNullOrEmpty(glossary.Path))
            {
                // project provider
                m_ProjectTransMem.GetProjectIndexValidity(timestamp, glossary, project);
            }
        }

        /// <summary>
        /// Retrieves the Index State for specified glossary and project.
        /// </summary>
        /// <param name="timestamp"></param>
        /// <param name="glossary">Glossary object.</param>
        /// <param name="project">Project object.</param>
        /// <returns></returns>
        /// <remarks>
        /// The enum GlossaryState has the following constants
        ///     TMState.Indexing - TM index is being created
        ///     TMState.Indexed - TM index is ready to use (valid)
        ///     TMState.Outdated - TM index is in place and could be used but is outdate
        ///     TMState.New - TM Index is not installed or enabled which requires to explicitly create the TM index
        ///     TMState.Error - TM Index exists but is out-of date/corrupt (must be regenerated)
        /// </remarks>
        public int GetIndexState(DateTime timestamp, CPAIGlossary glossary, CPAIProject project)
        {
            // get connection state
            GetConnectionState(glossary, project);

            // While indexing or fetching, the validity check is skipped so the state set by the
            // running job is not overwritten.
            if (glossary.State == GlossaryState.Indexing || glossary.State == GlossaryState.Fetching)
            {
                // silently ignore this check
                return 0;
            }

            // get store state
            GetIndexValidity(timestamp, glossary, project);

            return 0;
        }

        /// <summary>
        /// Creates index for specified glossary or project TM.
        /// </summary>
        /// <param name="glossary">Glossary object.</param>
        /// <param name="project">Project object.</param>
        /// <returns></returns>
        public int CreateGlossaryIndex(CPAIGlossary glossary, CPAIProject project)
        {
            // get connection state
            GetConnectionState(glossary, project);

            // A second create request during indexing only reports a message; it does not start
            // another index.
            if (glossary.State == GlossaryState.Indexing)
            {
                m_AppTools.WriteLog(Resources.ID_MSG_INDEX_RUNNING, ATLogType.ATMessage);
                glossary.StateMessage = Resources.ID_MSG_INDEX_RUNNING;
                return 0;
            }

            // get store state
            GetIndexValidity(DateTime.Now, glossary, project);

            // An index that is already valid is rebuilt only if the user confirms; answering No
            // keeps it.
            if (glossary.State == GlossaryState.Indexed)
            {
                // get yes/no instructions...
                string psz;
                // Only project glossaries show the bare file name; other glossaries show the full
                // path.
                if (glossary.Context == GlossaryContext.ProjectGlossaryContext)
                    psz = System.IO.Path.GetFileName(glossary.Path);
                else
                    psz = glossary.Path;
                if (MessageBox.Show(String.Format(Resources.ID_MSG_RECREATE_INDEX, psz), Resources.ID_MSG_RECREATE_HEADER,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) != System.Windows.Forms.DialogResult.Yes)
                {
                    // The state is set back to Indexed because the validity check above may have
                    // changed it.
                    glossary.State = GlossaryState.Indexed;
                    glossary.StateMessage = Resources.ID_MSG_VALID_INDEX;
                    return 0;
                }
            }

            // create glossary store
            if (glossary.Context == GlossaryContext.CommonGlossaryContext)
            {
                m_GlossaryTransMem.CreateGlossaryIndex(glossary);
            }
            else if (IsProjectGlossary(glossary.Context))
            {
                m_ProjectTransMem.CreateGlossaryIndex(glossary, project);
            }

            return 0;
        }

        /// <summary>
        /// Creates index for current project TM.
        /// </summary>
        /// <param name="csvpath">Path to csv file for importing.</param>
        /// <param name="project">Project object.</param>
        /// <returns></returns>
        public int CreateProjectIndex(string csvpath, CPAIProject project)
        {
            // check file existance here
            if (!File.Exists(csvpath))
                return 1;

            m_ProjectTransMem.CreateProjectIndex(csvpath, project);

            return 0;
        }
        #endregion

        #region Manage... glossary

        /// <summary>
        /// Handles adding glossary to project event.
        /// </summary>
        /// <param name="glossary">Glossary object.</param>
        /// <param name="project">Project object.</param>
        /// <returns></returns>
        public int OnAddGlossary(CPAIGlossary glossary, CPAIProject project)
        {
            if (glossary.Context == GlossaryContext.CommonGlossaryContext)
            {
                m_GlossaryTransMem.AddGlossary(glossary);
            }
            else if (IsProjectGlossary(glossary.Context))
            {
                m_ProjectTransMem.AddGlossary(glossary, project);
            }
            return 0;
        }

        /// <summary>
        /// Handles removing glossary from project event.
        /// </summary>
        /// <param name="glossary">Glossary object.</param>
        /// <param name="project">Project object.</param>
        /// <returns></returns>
        public int OnRemoveGlossary(CPAIGlossary glossary, CPAIProject project)
        {
            if (glossary.Context == GlossaryContext.CommonGlossaryContext)
            {
                m_GlossaryTransMem.RemoveGlossary(glossary);
            }
            else if (IsProjectGlossary(glossary.Context))
            {
                m_ProjectTransMem.RemoveGlossary(glossary, project);
            }
            return 0;
        }

        /// <summary>
        /// Handles manage glossaries event.
        /// </summary>
        /// <returns></returns>
        public int OnManageGlossaries()
        {
            return 0;
        }
        #endregion

        #region Translations

        private void GetLanguages(ITMReqData transData, CPAITranslations trans)
        {
            // access language setup
            int lang1 = 0, lang2 = 0;
            trans.GetLanguages(ref lang1, ref lang2);

            // specify source- and target language for search
            transData.SrcLang = lang1;
            transData.TrgLang = lang2;
        }

        /// <summary>
        /// Requests translation for given source string and min. concordance value from specified glossary.
        /// </summary>
        /// <param name="glossary">Glossary object.</param>
        /// <param name="project">Project object.</param>
        /// <param name="srcstr">Source string.</param>
        /// <param name="minmatch">Min match value.</param>
        /// <param name="trans">Passolo translation interface.</param>
        /// <returns></returns>
        public int TranslateFromGlossary(CPAIGlossary glossary, CPAIProject project, string srcstr, int minmatch, CPAITranslations trans)
        {
            // get data needed for a request
            ITranslationReqData transData = new TranslationReqData();
            transData.SrcStr = srcstr;
            transData.MinMatch = minmatch;
            // Glossary requests return at most 20 results, project requests at most 100.
            transData.MaxCount = 20;

            // get language info
            this.GetLanguages(transData, trans);

            // connect to appropriate glossary
            int OK = 0;
            if (glossary.Context == GlossaryContext.CommonGlossaryContext)
            {
                OK = m_GlossaryTransMem.RequestAutoTranslation(glossary.Path, transData, trans);
            }
            else if (IsProjectGlossary(glossary.Context))
            {
                // internal reference for project glossary translation
                transData.ProjectId = GetProjectId(project);
                OK = m_ProjectTransMem.GlossaryAutoTranslation(glossary, transData, trans);
            }
            return OK;
        }

        /// <summary>
        /// Requests translation for given source string and min. concordance value from current project.
        /// </summary>
        /// <param name="project">Project</param>
        /// <param name="srcstr">Source string.</param>
        /// <param name="minmatch">Min match value.</param>
        /// <param name="trans">Passolo translation interface.</param>
        /// <returns></returns>
        public int TranslateFromProject(CPAIProject project, string srcstr, int minmatch, CPAITranslations trans)
        {
            int projectId = GetProjectId(project);

            // A project id of 0 means no project is available; returning 0 here reports no error
            // and does no lookup.
            if (projectId == 0)
            {
                return 0; // no error as automatic project TM translation will be requested
            }

            // get data needed for a request
            ITranslationReqData transData = new TranslationReqData();
            transData.SrcStr = srcstr;
            transData.MinMatch = minmatch;
            transData.MaxCount = 100;
            transData.ProjectId = projectId;

            return m_ProjectTransMem.ProjectAutoTranslation(transData, trans);
        }

        /// <summary>
        /// Stores translation in orginal UI case sensitive way.
        /// </summary>
        /// <param name="glossary">Glossary object.</param>
        /// <param name="project">Project object.</param>
        /// <param name="srcstr">Sourc string.</param>
        /// <param name="trnstr">Translation string.</param>
        /// <param name="lang1">Source language id.</param>
        /// <param name="lang2">Target language id.</param>
        /// <param name="cat">Category name.</param>
        /// <returns></returns>
        public int StoreTranslation(CPAIGlossary glossary, CPAIProject project, string srcstr, string trnstr, int lang1, int lang2, int cat)
        {
            // source string are UI case sensitive even there is a flag NOT to be case sensitive
            ITranslationStoreData transData = new TranslationStoreData();
            transData.SrcStr = srcstr;
            transData.TrgStr = trnstr;
            transData.SrcLang = lang1;
            transData.TrgLang = lang2;
            transData.GloPath = glossary.Path;

            if (glossary.Context == GlossaryContext.CommonGlossaryContext)
            {
                // A store job goes through the same search-job queue as searches; the job type
                // StoreTrans lets the manager tell them apart.
                m_GlossaryTransMem.SetCommonGlossarySearchJob(new TMStoreJob(transData));
            }
            else if (IsProjectGlossary(glossary.Context))
            {
                transData.ProjectId = GetProjectId(project);
                m_ProjectTransMem.SetProjectGlossaryStoreJob(glossary, new TMStoreJob(transData));
            }

            return 0;
        }
        #endregion

        #endregion
    }

}
