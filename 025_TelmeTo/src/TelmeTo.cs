/*
 * Connects the host's translation add-in interface to remote translation-memory and terminology
 * services. AddInComponent fills in registration data, applies the host's proxy settings to the
 * process-wide default web proxy, and forwards exit, abort and setup requests onward.
 * TranslationComponent answers the host's translation calls and creates one WorldServerTranslation
 * on first use. It passes each request either straight through on the calling thread or, for
 * asynchronous lookups carrying a cookie, into a one-slot queue served by a worker thread that is
 * started lazily. The memory worker and the terminology worker share their queues with callers
 * under locks, and each stops on an abort flag or after 30 seconds without work. Settings are read
 * from a connections file in the add-in's data folder at construction and reread only when the
 * setup dialog is confirmed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using System.IO;
using System.Threading;
using TelmeTo.Setup;
using TelmeTo.Translation;
using TelmeTo.Data;

namespace TelmeTo
{
  /// <summary>
  /// Host-facing add-in object covering registration, proxy setup and the exit, abort and setup
  /// callbacks, each of which hands the real work to WorldServerTranslation or
  /// TranslationComponent.
  /// </summary>
  class AddInComponent : AddIn
  {
    /// <summary>
    /// Holds the add-in handle passed to Initialize so it outlives that call; it is written even
    /// during registration runs.
    /// </summary>
    static CPAIAddIn StaticAddin { get; set; }

    /// <summary>
    /// AddIn-Initialization
    /// </summary>
    public override int Initialize(CPAIInit init, CPAIApplicationTools apptools, CPAIAddIn addin)
    {
      // A failed culture conversion is swallowed, leaving the thread's existing cultures in place;
      // both cultures are set together so resources and formatting follow the host language.
      try
      {
        Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = CultureInfoLcidConversion.ConvertLcidToCultureInfo(apptools, (int)init.Language);
      }
      catch (Exception)
      {
      }
      // These fields are filled on every call, including registration runs, so the host always
      // sees the same identity, type flags and invisible style.
      init.Ident = "WorldServer";
      init.InfoText = Properties.Resources.strAddInInfo;
      init.Name = Properties.Resources.strAddInName;
      // The combined flags declare the add-in both a general add-in and a translation source.
      init.Type = AddinType.AddIn | AddinType.TranslationSource;
      init.Style = enmPAIStyle.InvisibleHost;
      StaticAddin = addin;
      // Registration stops here, so proxy setup and the web-service assembly load happen only on a
      // real start.
      if (init.IsRegistration)
        return (int)PA_RC.OK;

      // Must come before any web request, because it replaces the process-wide default proxy that
      // later requests use.
      UsePassoloProxySettings(apptools);

      // this is needed for the webservices to work
      System.Reflection.Assembly.LoadFrom(AppDomain.CurrentDomain.BaseDirectory + @"System\TelmeTo\WSWebServicesP.dll");
      return (int)PA_RC.OK;
    }
    /// <summary>
    /// Copies the host's HTTP proxy choice into WebRequest.DefaultWebProxy. The no-proxy mode
    /// clears it. The auto mode, or a missing property (the cast yields null when the value is
    /// absent or not an int), installs the configured address. Any other mode leaves the default
    /// untouched.
    /// </summary>
    private void UsePassoloProxySettings(CPAIApplicationTools apptools)
    {
      // HTTP-Tab
      switch (apptools.GetProperty(ATProperties.WebProxyAuto) as int?)
      {
        case (int)PA_WEBPROXY.NO_PROXY:
          {
            // A null default proxy makes WebRequest connect directly.
            System.Net.WebRequest.DefaultWebProxy = null;
            break;
          }
        case (int)PA_WEBPROXY.AUTO_PROXY:
        case null: // Passolo < v6.4.0
          {
            // An empty or missing address skips the block and keeps the current default proxy.
            var strProxyAddress = apptools.GetProperty(ATProperties.WebProxy) as string;
            if (!string.IsNullOrEmpty(strProxyAddress))
            {
              // A string that Uri cannot parse throws UriFormatException; that and any other error
              // are swallowed, so the earlier default proxy remains.
              try
              {
                var WebProxy = new System.Net.WebProxy();
                var uri = new Uri(strProxyAddress);
                WebProxy.Address = uri;
                var strWebProxyUserName = apptools.GetProperty(ATProperties.WebProxyUsername) as string;
                var strWebProxyUserPwd = apptools.GetProperty(ATProperties.WebProxyPassword) as string;
                // Credentials are attached only when both user name and password are non-empty; if
                // either is missing, the proxy is used without credentials.
                if (!string.IsNullOrEmpty(strWebProxyUserName) && !string.IsNullOrEmpty(strWebProxyUserPwd))
                {
                  WebProxy.Credentials = new System.Net.NetworkCredential(strWebProxyUserName, strWebProxyUserPwd);
                }
                // Assigned last, so a failure earlier in the block never installs a
                // half-configured proxy.
                System.Net.WebRequest.DefaultWebProxy = WebProxy;
              }
              catch (Exception)
              {
              }
            }

            break;
          }

        default:
          break;
      }
    }

    /// <summary>
    /// Exit function.
    /// </summary>
    public override int Exit()
    {
      // Stops both worker threads, waiting up to five seconds for each; does nothing if no
      // WorldServerTranslation was ever created.
      WorldServerTranslation.Abort();
      return (int)PA_RC.OK;
    }

    /// <summary>
    /// Aborts an operation that synchronously sent from host.
    /// Usually implemented by a non-blocking modal dialog.
    /// </summary>
    public override int AbortFunction(int cookie)
    {
      // Same static abort as Exit; the cookie is not used, so every pending lookup is stopped
      // rather than only the one it names.
      WorldServerTranslation.Abort();
      return (int)PA_RC.OK;
    }

    /// <summary>
    /// Setup routine
    /// </summary>
    public override int Setup()
    {
      // If the host returns no component, or one of another type, the cast gives null and setup is
      // skipped while still reporting OK.
      var component = RequestComponent<Translations>() as TranslationComponent;
      if (component != null)
        component.Setup();
      return (int)PA_RC.OK;
    }

  }

  /// <summary>
  /// Owns the settings, the memory and terminology connection objects and the two worker threads.
  /// Only one instance may exist; the static _Instance lets the static Abort reach it from the
  /// host's exit and abort callbacks.
  /// </summary>
  class WorldServerTranslation
  {
    #region singleton
    private WorldServerSettings _Settings;
    private TMConnections _TMConnections;
    private TDConnections _TDConnections;
    /// <summary>
    /// Set by the constructor and never cleared in this class, so any second construction throws.
    /// </summary>
    private static WorldServerTranslation _Instance = null;
    private CPAIAddIn _AddIn;

    /// <summary>
    /// Null while no worker runs; each worker sets its own field back to null when it exits, which
    /// lets the next request start a fresh thread.
    /// </summary>
    private Thread _TMThread, _TDThread;
    /// <summary>
    /// Polled by the workers at the top of each loop; set by Abort and cleared only when a new
    /// thread is started.
    /// </summary>
    bool _bAbortTMThread, _bAbortTDThread;
    private CPAIApplicationTools _ApplicationTools { get; set; }

    /// <summary>
    /// Each list holds at most one pending task, because every add clears it first; all access
    /// locks the list itself.
    /// </summary>
    List<TranslationTask> _TMTasks = new List<TranslationTask>();
    List<TerminologyTask> _TDTasks = new List<TerminologyTask>();

    public WorldServerTranslation(CPAIApplicationTools apptools, CPAIAddIn addin)
    {
      // The exception reaches whichever TranslationComponent method made the call.
      if (_Instance != null)
        throw new Exception("Object WorldServerTranslation may only be initiated once.");

      _ApplicationTools = apptools;
      _AddIn = addin;
      _TMConnections = new TMConnections(apptools, addin);
      _TDConnections = new TDConnections(apptools, addin);
      _Instance = this;

      // Settings come from connections.xml in the add-in data folder; the profile set next is
      // settings.dat in the same folder.
      _Settings = new WorldServerSettings();
      _Settings.LoadSettings(DefaultSettingsPath);
      PassLib.PlProfile.SetProfileName(addin.GetDataFolder() + "\\settings.dat", PassLib.PlProfile.ProfileType.INI);
    }

    public WorldServerTMs GetTMs()
    { return _Settings.TMs; }
    public WorldServerTDs GetTDs()
    { return _Settings.TDs; }
    /// <summary>
    /// Recomputed on each read from the current data folder.
    /// </summary>
    public string DefaultSettingsPath
    {
      get
      { return Path.Combine(_AddIn.GetDataFolder(), "connections.xml"); }
    }

    /// <summary>
    /// Returns true only when the dialog is confirmed. The in-memory settings, including toggles
    /// made through ActivateTransConnection, are saved first, so the dialog edits a fresh copy
    /// loaded from that file. Cancelling leaves _Settings as it was, while OK saves the copy and
    /// reloads _Settings from it.
    /// </summary>
    public bool Setup(CPAIApplicationTools apptools)
    {
      // Connection statuses and both connection objects are reset before the dialog opens,
      // whatever its outcome.
      _Settings.Accounts.ResetConnectionStatuses();
      _TMConnections.Reset();
      _TDConnections.Reset();
      PassLib.PlProfile.SetProfileName(_AddIn.GetDataFolder() + "\\settings.dat", PassLib.PlProfile.ProfileType.INI);
      _Settings.SaveSettings(DefaultSettingsPath);
      var worldserversettings = new WorldServerSettings();
      worldserversettings.LoadSettings(DefaultSettingsPath);

      using (var form = new SetupForm(apptools, worldserversettings))
      {
        if (form.ShowDialog() == DialogResult.OK)
        {
          worldserversettings.SaveSettings(DefaultSettingsPath);
          _Settings.LoadSettings(DefaultSettingsPath);
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Starts the memory worker only if none is running; the abort flag is cleared first so a
    /// thread started after Abort does not stop at once.
    /// </summary>
    private void StartTMThread()
    {
      if (_TMThread == null)
      {
        _bAbortTMThread = false;
        _TMThread = new Thread(TMThreadFunction);
        // The worker takes the caller's formatting culture for both its UI and formatting culture.
        _TMThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
        _TMThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
        _TMThread.Start();
      }
    }
    /// <summary>
    /// Same as StartTMThread for the terminology worker, except that no culture is copied.
    /// </summary>
    private void StartTDThread()
    {
      if (_TDThread == null)
      {
        _bAbortTDThread = false;
        _TDThread = new Thread(TDThreadFunction);
        _TDThread.Start();
      }
    }
    /// <summary>
    /// Aborts the current translation worker thread as soon as possible.
    /// </summary>
    public static void Abort()
    {
      // Nothing has been created yet, so there is no thread to stop.
      if (_Instance == null)
        return;

      // Both flags are raised before either join, so both workers can wind down in parallel.
      _Instance._bAbortTMThread = true;
      _Instance._bAbortTDThread = true;

      if (_Instance._TMThread != null)
      {
        // Waits at most five seconds; a worker busy inside a lookup only sees the flag after that
        // lookup returns, and the field is cleared whether or not the join finished.
        _Instance._TMThread.Join(5000);
        _Instance._TMThread = null;
      }

      if (_Instance._TDThread != null)
      {
        _Instance._TDThread.Join(5000);
        _Instance._TDThread = null;
      }
    }

    /// <summary>
    /// Queues an asynchronous memory lookup for the worker; while the abort flag is set, the
    /// request is dropped.
    /// </summary>
    private void AddTranslationTask(TranslationType type, string src, int cookie, int minmatch, int maxcount, int lcid1, int lcid2)
    {
      if (_bAbortTMThread)
        return;
      var tsk = new TranslationTask()
      {
        Type = type,
        Cookie = cookie,
        SourceString = src,
        MinMatch = minmatch,
        MaxCount = maxcount,
        SrcLang = lcid1,
        TrnLang = lcid2,
      };

      lock (_TMTasks)
      {
        // Replaces any task the worker has not yet picked up, so only the newest request is
        // served; three quick requests before the worker polls leave only the third.
        _TMTasks.Clear(); // clear if not yet started
        _TMTasks.Add(tsk);
      }
    }
    private void AddTerminologyTask(string src, int cookie, int minmatch, int maxcount, int lcid1, int lcid2)
    {
      if (_bAbortTDThread)
        return;
      var tsk = new TerminologyTask()
      {
        Cookie = cookie,
        SourceString = src,
        MinMatch = minmatch,
        MaxCount = maxcount,
        SrcLang = lcid1,
        TrnLang = lcid2,
      };

      // Same one-slot replacement as for memory tasks.
      lock (_TDTasks)
      {
        _TDTasks.Clear();
        _TDTasks.Add(tsk);
      }
    }
    /// <summary>
    /// Removes and returns the pending task, or null when the slot is empty, under the same lock
    /// that AddTranslationTask uses.
    /// </summary>
    private TranslationTask GetTranslationTask()
    {
      lock (_TMTasks)
      {
        if (_TMTasks.Count == 0)
          return null;
        var tsk = _TMTasks[0];
        _TMTasks.RemoveAt(0);
        return tsk;
      }
    }
    private TerminologyTask GetTerminologyTask()
    {
      lock (_TDTasks)
      {
        if (_TDTasks.Count == 0)
          return null;
        var tsk = _TDTasks[0];
        _TDTasks.RemoveAt(0);
        return tsk;
      }
    }

    /// <summary>
    /// Takes one task at a time and runs it through _TMConnections. Idle time is counted in 100 ms
    /// sleeps, so after 300 empty polls (30 000 ms) the thread ends.
    /// </summary>
    private void TMThreadFunction()
    {
      int count = 0;
      while (true)
      {
        if (_bAbortTMThread)
          break;

        var task = GetTranslationTask();
        if (task == null)
        {
          // No task
          if (count >= 30 * 1000) // 30 seconds
            break;
          else
          {
            Thread.Sleep(100);
            count += 100;
          }
        }
        else
        {
          // Any task resets the idle counter, so the 30-second limit counts only uninterrupted
          // idle time.
          count = 0;
          _TMConnections.Translate(task, _Settings);
        }
      }
      // Clearing the field lets StartTMThread create a new thread on the next request.
      _TMThread = null;
    }
    /// <summary>
    /// Mirrors TMThreadFunction for terminology tasks, which go to _TDConnections.
    /// </summary>
    private void TDThreadFunction()
    {
      int count = 0;
      while (true)
      {
        if (_bAbortTDThread)
          break;

        var task = GetTerminologyTask();
        if (task == null)
        {
          // No task
          if (count >= 30 * 1000) // 30 seconds
            break;
          else
          {
            Thread.Sleep(100);
            count += 100;
          }
        }
        else
        {
          count = 0;
          _TDConnections.GetTerminology(task, _Settings);
        }
      }
      _TDThread = null;
    }
    #endregion

    /// <summary>
    /// The worker is ensured before the task is queued; the caller returns at once, and the task
    /// carries the host's cookie.
    /// </summary>
    internal void Translate(TranslationType type, string str, int cookie, int minmatch, int maxcount, int lcid1, int lcid2)
    {
      StartTMThread();
      AddTranslationTask(type, str, cookie, minmatch, maxcount, lcid1, lcid2);
    }
    /// <summary>
    /// Runs on the caller's thread: a single result (MaxCount 1) at MinMatch 100 with cookie 0,
    /// with the host's translations object attached as SyncTranslation.
    /// </summary>
    internal void SyncTranslate(TranslationType type, string str, CPAITranslations trans, int lcid1, int lcid2)
    {
      var tsk = new TranslationTask()
      {
        Type = type,
        Cookie = 0,
        SourceString = str,
        MinMatch = 100,
        MaxCount = 1,
        SrcLang = lcid1,
        TrnLang = lcid2,
        SyncTranslation = trans,
      };

      _TMConnections.Translate(tsk, _Settings);
    }

    internal void GetTerminology(string str, int cookie, int lcid1, int lcid2)
    {
      StartTDThread();
      // Asynchronous terminology always uses MinMatch 100 and MaxCount 10.
      AddTerminologyTask(str, cookie, 100, 10, lcid1, lcid2);
    }

    /// <summary>
    /// Runs on the caller's thread with the host object attached; MinMatch, MaxCount and Cookie
    /// stay at 0.
    /// </summary>
    internal void GetSyncTerminology(string str, CPAITranslations trans, int lcid1, int lcid2)
    {
      var tsk = new TerminologyTask()
      {
        SourceString = str,
        SyncTranslation = trans,
        SrcLang = lcid1,
        TrnLang = lcid2,
      };

      _TDConnections.GetTerminology(tsk, _Settings);
    }
    /// <summary>
    /// Same synchronous setup as GetSyncTerminology, but routed to the connection's search call.
    /// </summary>
    internal void SearchTerminology(string term, CPAITranslations trans, int lcid1, int lcid2)
    {
      var tsk = new TerminologyTask()
      {
        SourceString = term,
        SyncTranslation = trans,
        SrcLang = lcid1,
        TrnLang = lcid2,
      };
      _TDConnections.SearchTerminology(tsk, _Settings);
    }

    internal void LookupTerminology(string str, int lang1, int lang2)
    {
      var tsk = new TerminologyTask()
      {
        SourceString = str,
        SrcLang = lang1,
        TrnLang = lang2,
      };

      // Blocks until the lookup dialog closes; the dialog receives the terminology connections and
      // the current settings.
      using (var form = new LookupTermForm(_ApplicationTools, _TDConnections, tsk, _Settings))
      { form.ShowDialog(); }
    }

    /// <summary>
    /// True as soon as any memory set is marked for updates; the language arguments are not
    /// consulted.
    /// </summary>
    internal bool CanStoreTranslation(int lang1, int lang2)
    {
      foreach (var tmset in _Settings.TMs)
      {
        if (!tmset.UseForUpdate)
          continue;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Both store methods run synchronously on the caller's thread with the current settings.
    /// </summary>
    internal void StoreTranslation(string srcstr, string trnstr, int lang1, int lang2)
    {
      _TMConnections.StoreTranslation(srcstr, trnstr, lang1, lang2, _Settings);
    }
    internal void StoreTerminology(string srcstr, string trnstr, int lang1, int lang2)
    {
      _TDConnections.StoreTerminology(srcstr, trnstr, lang1, lang2, _Settings);
    }
  }

  /// <summary>
  /// Translate a string in Passolo.
  /// </summary>
  public class TranslationTask
  {
    public TranslationType Type { get; set; }
    public string SourceString { get; set; }
    public int MaxCount { get; set; }
    public int MinMatch { get; set; }
    public int SrcLang { get; set; }
    public int TrnLang { get; set; }
    /// <summary>
    /// Host cookie for asynchronous tasks; 0 for tasks built by SyncTranslate.
    /// </summary>
    public int Cookie { get; set; }
    /// <summary>
    /// Set only on synchronous tasks; the asynchronous tasks built by WorldServerTranslation leave
    /// it null.
    /// </summary>
    public CPAITranslations SyncTranslation { get; set; }
  }

  /// <summary>
  /// Search for terminology
  /// </summary>
  public class TerminologyTask
  {
    public string SourceString { get; set; }
    public int MaxCount { get; set; }
    public int MinMatch { get; set; }
    public int SrcLang { get; set; }
    public int TrnLang { get; set; }
    public int Cookie { get; set; }
    public CPAITranslations SyncTranslation { get; set; }
  }

  /// <summary>
  /// Each entry point creates the shared WorldServerTranslation on first use, so whichever method
  /// the host calls first triggers the settings load.
  /// </summary>
  class TranslationComponent : Translations
  {
    WorldServerTranslation _WorldServerTranslation;

    public override uint GetTranslateData(CPAITranslateData transData)
    {
      // Advertises every kind this component handles: pre-translation is answered synchronously,
      // the others through the async cookie path.
      transData.Type = TranslationType.PreTranslation | TranslationType.Fuzzymatch | TranslationType.Concordance | TranslationType.Terminology;
      transData.TagFormatTranslate = (int)TranslateFormat.BothFile;
      return (uint)PA_RC.OK;
    }

    /// <summary>
    /// Pre-translation requests run synchronously; any other type needs a non-zero async cookie and
    /// is queued for the memory worker.
    /// </summary>
    public override uint Translate(string str, int minmatch, int maxcount, CPAITranslations trans)
    {
      if (_WorldServerTranslation == null)
        _WorldServerTranslation = new WorldServerTranslation(ApplicationTools, PAIAddIn);

      // Get source and target language
      int lcid1 = 0;
      int lcid2 = 0;
      trans.GetLanguages(ref lcid1, ref lcid2);

      // Read once here and again in the condition, both times from the same translations object.
      TranslationType type = trans.GetType();

      if (trans.GetType() == TranslationType.PreTranslation)
      {
        // Synchronous time - Pre-Translate;
        _WorldServerTranslation.SyncTranslate(type, str, trans, lcid1, lcid2);
      }
      else
      {
        // Get the cookie - if async translation.
        int cookie = 0;
        trans.GetAsyncCookie(ref cookie);

        // A zero cookie means there is no asynchronous channel, so the request is ignored but
        // reported as OK.
        if (cookie == 0)
          return (uint)PA_RC.OK;

        _WorldServerTranslation.Translate(type, str, cookie, minmatch, maxcount, lcid1, lcid2);
      }

      return (uint)PA_RC.OK;
    }

    /// <summary>
    /// Same dispatch as Translate; concordance requests reach the same memory worker and are told
    /// apart only by their type.
    /// </summary>
    public override uint GetConcordances(string str, int minmatch, int maxcount, CPAITranslations trans)
    {
      if (_WorldServerTranslation == null)
        _WorldServerTranslation = new WorldServerTranslation(ApplicationTools, PAIAddIn);

      //Get source and target language
      int lcid1 = 0;
      int lcid2 = 0;
      trans.GetLanguages(ref lcid1, ref lcid2);

      TranslationType type = trans.GetType();

      if (trans.GetType() == TranslationType.PreTranslation)
      {
        // Synchronous time - Pre-Translate;
        _WorldServerTranslation.SyncTranslate(type, str, trans, lcid1, lcid2);
      }
      else
      {
        // Get the cookie - if async translation.
        int cookie = 0;
        trans.GetAsyncCookie(ref cookie);

        if (cookie == 0)
          return (uint)PA_RC.OK;

        _WorldServerTranslation.Translate(type, str, cookie, minmatch, maxcount, lcid1, lcid2);

      }
      return (uint)PA_RC.OK;
    }

    public override uint GetTerminology(string str, CPAITranslations trans, long cookie, int minMatch, int maxDepth)
    {
      if (_WorldServerTranslation == null)
        _WorldServerTranslation = new WorldServerTranslation(ApplicationTools, PAIAddIn);

      // Get source and target language
      int lcid1 = 0;
      int lcid2 = 0;
      trans.GetLanguages(ref lcid1, ref lcid2);

      // The host's minMatch and maxDepth are not passed on; fixed values apply.
      _WorldServerTranslation.GetTerminology(str, (int)cookie, lcid1, lcid2);
      return (uint)PA_RC.OK;
    }

    public override uint LookupTerminology(string str, int lang1, int lang2)
    {
      if (_WorldServerTranslation == null)
        _WorldServerTranslation = new WorldServerTranslation(ApplicationTools, PAIAddIn);

      _WorldServerTranslation.LookupTerminology(str, lang1, lang2);
      return (uint)PA_RC.OK;
    }

    public override uint SearchTerminology(string term, CPAITranslations trans)
    {
      if (_WorldServerTranslation == null)
        _WorldServerTranslation = new WorldServerTranslation(ApplicationTools, PAIAddIn);

      //Get source and target language
      int lcid1 = 0;
      int lcid2 = 0;
      trans.GetLanguages(ref lcid1, ref lcid2);
      _WorldServerTranslation.SearchTerminology(term, trans, lcid1, lcid2);

      return (uint)PA_RC.OK;
    }

    public override uint GetSyncTerminology(string str, CPAITranslations trans)
    {
      if (_WorldServerTranslation == null)
        _WorldServerTranslation = new WorldServerTranslation(ApplicationTools, PAIAddIn);

      // Get source and target language
      int lcid1 = 0;
      int lcid2 = 0;
      trans.GetLanguages(ref lcid1, ref lcid2);

      _WorldServerTranslation.GetSyncTerminology(str, trans, lcid1, lcid2);
      return (uint)PA_RC.OK;
    }

    /// <summary>
    /// An empty source or target turns the call into a capability query that returns OK if any
    /// memory set allows updates, otherwise ERROR_NOT_SUPPORTED.
    /// </summary>
    public override uint StoreTranslation(string srcstr, string trnstr, int lang1, int lang2, int cat, CPAIToken crtToken)
    {
      if (_WorldServerTranslation == null)
        _WorldServerTranslation = new WorldServerTranslation(ApplicationTools, PAIAddIn);

      // if at least one string is empty, report whether storing is supported
      if (string.IsNullOrEmpty(srcstr) || string.IsNullOrEmpty(trnstr))
      {
        return _WorldServerTranslation.CanStoreTranslation(lang1, lang2) ? (uint)PA_RC.OK : (uint)PA_RC.ERROR_NOT_SUPPORTED;
      }

      _WorldServerTranslation.StoreTranslation(srcstr, trnstr, lang1, lang2);
      return (uint)PA_RC.OK;
    }

    public override uint StoreTerminology(string srcstr, string trnstr, int lang1, int lang2)
    {
      if (_WorldServerTranslation == null)
        _WorldServerTranslation = new WorldServerTranslation(ApplicationTools, PAIAddIn);

      _WorldServerTranslation.StoreTerminology(srcstr, trnstr, lang1, lang2);
      return (uint)PA_RC.OK;
    }

    /// <summary>
    /// Enumerates connections by index, enabled memory sets first and then enabled terminology
    /// sets, each enabled entry using one index. With two enabled memory sets and one enabled
    /// terminology set, indices 0 and 1 give the memory sets, 2 gives the terminology set, and 3
    /// returns false.
    /// </summary>
    public override bool GetTransConnection(int inx, CPAITransConnection connection)
    {
      if (_WorldServerTranslation == null)
        _WorldServerTranslation = new WorldServerTranslation(ApplicationTools, PAIAddIn);

      // send the TM-servers
      var tms = _WorldServerTranslation.GetTMs();
      // A negative index never matches.
      if (inx < 0)
        return false;

      foreach (var set in tms)
      {
        // Disabled sets are skipped without using up an index.
        if (!set.Enable)
          continue;

        if (inx == 0)
        {
          connection.ID = set.ToString();
          connection.Name = set.ToString();
          connection.Type = TranslationType.PreTranslation | TranslationType.Fuzzymatch | TranslationType.Concordance;
          // Type lists what a memory set can do, while ActiveTypes holds only the uses switched
          // on; a set used for fuzzy matching only reports Fuzzymatch.
          connection.ActiveTypes =
            (set.UseForPreTranslation ? TranslationType.PreTranslation : 0) |
            (set.UseForFuzzy ? TranslationType.Fuzzymatch : 0) |
            (set.UseForConcordance ? TranslationType.Concordance : 0);
          return true;
        }

        // If no memory set matched, the remaining index carries into the terminology loop.
        inx--;
      }

      // Send the TD-servers
      foreach (var set in _WorldServerTranslation.GetTDs())
      {
        if (!set.Enable)
          continue;
        if (inx == 0)
        {
          connection.ID = set.ToString();
          connection.Name = set.ToString();
          connection.Type = TranslationType.Terminology;
          connection.ActiveTypes = set.UseForTerminology ? TranslationType.Terminology : 0;
          return true;
        }
        inx--;
      }

      return false;
    }
    /// <summary>
    /// Turns one use of a memory set on or off in memory, matching the set by the same ToString
    /// value that GetTransConnection sends as ID. Only memory sets are searched.
    /// </summary>
    public override void ActivateTransConnection(string id, TranslationType type, bool bActive)
    {
      if (_WorldServerTranslation == null)
        _WorldServerTranslation = new WorldServerTranslation(ApplicationTools, PAIAddIn);

      var tms = _WorldServerTranslation.GetTMs();
      foreach (var set in tms)
      {
        if (set.ToString() != id)
          continue;

        // Compared for equality, so a value that combines several flags matches no case and
        // nothing changes.
        switch (type)
        {
          case TranslationType.PreTranslation:
            {
              set.UseForPreTranslation = bActive;
              break;
            }
          case TranslationType.Fuzzymatch:
            {
              set.UseForFuzzy = bActive;
              break;
            }
          case TranslationType.Concordance:
            {
              set.UseForConcordance = bActive;
              break;
            }
        }
        // Stops at the first set with that id.
        return;
      }
    }

    internal void Setup()
    {
      if (_WorldServerTranslation == null)
        _WorldServerTranslation = new WorldServerTranslation(ApplicationTools, PAIAddIn);

      // Opens the setup dialog; its bool result is discarded here.
      _WorldServerTranslation.Setup(ApplicationTools);
    }
  }
}
