/*
 * Collects problems found while parsing an assembly and its resources, then writes them into an
 * HTML report through ReportStreamWriter. Once NewResource has selected a resource, exception
 * entries, missing references, missing fonts, reader schemes and the uninitialized-controls flag
 * go into that resource's ResourceInfo. Before that, exceptions and missing references go to
 * global tables, and the facts that only exist per resource are dropped. Assembly resolving flags
 * live in one run-wide dictionary. That dictionary is fed directly and also by unresolved missing
 * references. Reset clears the collected state so one instance can serve several runs, and the Get
 * and Dump methods read that state afterwards.
 */
namespace DnDotNet.ProblemReport
{
    using System.Collections.Generic;
    using System.Reflection;
    using DnDotNet.ReflectionHelper;
    using global::ReflectionHelper.Assembly;

    public class ParseInfoCollector
    {
        /// <summary>
        /// Latches: setting true sticks and setting false is ignored, so only Reset clears it.
        /// </summary>
        public bool IsSatelliteAssembly
        {
            get
            {
                return this._IsSatelliteAssembly;
            }

            set
            {
                if (value)
                {
                    this._IsSatelliteAssembly = true;
                }
            }
        }

        internal ObfuscationLevel _ObfuscationLevel;
        internal global::ReflectionHelper.EnmAssemblySignature _AssemblySignature;
        private bool _IsSatelliteAssembly;
        /// <summary>
        /// Maps a type's full name to the resolving flags last reported for it, within one
        /// assembly.
        /// </summary>
        internal class MissingReferenceInfo : Dictionary<string, ResolvingFlags>
        { }

        /// <summary>
        /// Groups missing references by qualified assembly name, each group holding the affected
        /// types.
        /// </summary>
        internal class MissingReferences : Dictionary<string, MissingReferenceInfo>
        {
            public void AddMissingReference(string mr, ResolvingFlags ri)
            {
                string assemblyname = ResNameMapper.FullQualifiedAssemblyNameToQualifiedAssemblyName(mr);
                string reference = ResNameMapper.FullQualifiedAssmblyNameToFullName(mr);

                if (!this.ContainsKey(assemblyname))
                {
                    this[assemblyname] = new MissingReferenceInfo();
                }

                this[assemblyname][reference] = ri;
            }
        }

        /// <summary>
        /// One logged failure; an exception supplies both its own message and, when present, its
        /// inner exception's message.
        /// </summary>
        internal class ExceptionLogEntry
        {
            public string Reason;
            public string InnerReason;
            public string Target;
            public string Operation;

            public ExceptionLogEntry(System.Exception ex, string target, string operation)
            {
                this.Reason = ex.Message;
                this.InnerReason = (ex.InnerException != null) ? ex.InnerException.Message : null;
                this.Target = target;
                this.Operation = operation;
            }

            public ExceptionLogEntry(string reason, string target, string operation)
            {
                this.Reason = reason;
                this.InnerReason = null;
                this.Target = target;
                this.Operation = operation;
            }

            /// <summary>
            /// Deduplication key: the target plus the inner message if there is one, else the outer
            /// message. The same failure on the same target is therefore kept once even when the
            /// operation differs.
            /// </summary>
            public string Key
            {
                get
                {
                    return this.Target + ((this.InnerReason != null) ? this.InnerReason : this.Reason);
                }
            }
        }

        /// <summary>
        /// Keyed by ExceptionLogEntry.Key, so adding an entry with an existing key replaces the
        /// earlier one and the last operation reported wins.
        /// </summary>
        internal class ExceptionLog : Dictionary<string, ExceptionLogEntry>
        {
            public void AddExceptionLogEntry(System.Exception ex, string target, string operation)
            {
                ExceptionLogEntry entry = new ExceptionLogEntry(ex, target, operation);
                this[entry.Key] = entry;
            }

            public void AddExceptionLogEntry(string reason, string target, string operation)
            {
                ExceptionLogEntry entry = new ExceptionLogEntry(reason, target, operation);
                this[entry.Key] = entry;
            }

            /// <summary>
            /// Writes nothing when the log is empty. Otherwise it writes a linked header, then for
            /// each entry Reason, an optional continuation line with the inner reason, Target,
            /// Operation and a blank line, all one indent level deeper. Entries come out in the
            /// dictionary's enumeration order.
            /// </summary>
            public void DumpExceptionLog(ReportStreamWriter stream)
            {
                if (this.Count > 0)
                {
                    stream.WriteHeader(global::ReflectionHelper.HTMLHelper.TagPair(global::ReflectionHelper.HTMLHelper.HTMLTag.Reference, global::ReflectionHelper.HTMLHelper.MakeLink(3417), "Exception Log"));
                    stream.Indent();
                    foreach (KeyValuePair<string, ExceptionLogEntry> kvp in this)
                    {
                        stream.WriteLine(global::ReflectionHelper.HTMLHelper.TagPair(global::ReflectionHelper.HTMLHelper.HTMLTag.HightLight, "Reason:    " + kvp.Value.Reason));
                        if (kvp.Value.InnerReason != null)
                        {
                            stream.WriteLine(global::ReflectionHelper.HTMLHelper.TagPair(global::ReflectionHelper.HTMLHelper.HTMLTag.HightLight, "             " + kvp.Value.InnerReason));
                        }

                        stream.WriteLine(global::ReflectionHelper.HTMLHelper.TagPair(global::ReflectionHelper.HTMLHelper.HTMLTag.HightLight, "Target:    " + kvp.Value.Target));
                        stream.WriteLine(global::ReflectionHelper.HTMLHelper.TagPair(global::ReflectionHelper.HTMLHelper.HTMLTag.HightLight, "Operation: " + kvp.Value.Operation));
                        stream.WriteLine("");
                    }

                    stream.Undent();
                }
            }
        }

        /// <summary>
        /// Everything collected for one resource while it is current. The constructor starts with
        /// empty collections, scheme None and no uninitialized controls.
        /// </summary>
        public class ResourceInfo
        {
            internal bool _UninitializedControls;
            internal MissingReferences _MissingReferences;
            internal HashSet<string> _MissingFonts;
            internal ResourceReaderScheme _RessouceReaderScheme;
            internal ExceptionLog _ExceptionLog;

            public ResourceInfo()
            {
                this._MissingReferences = new MissingReferences();
                this._MissingFonts = new HashSet<string>();
                this._ExceptionLog = new ExceptionLog();
                this._RessouceReaderScheme = ResourceReaderScheme.None;
                this._UninitializedControls = false;
            }
        }

        public class ResourceInfos : Dictionary<string, ResourceInfo>
        {
        }

        /// <summary>
        /// _ResourceInfos holds every resource seen, by name. _CurrentResource is where
        /// resource-scoped calls write, and it is null until NewResource runs.
        /// </summary>
        private ResourceInfos _ResourceInfos;
        private ResourceInfo _CurrentResource;

        /// <summary>
        /// Carrier for DumpAssemblies. The caller supplies the main assembly name and the stream,
        /// and DumpAssemblies appends one AssemblyInfo per known assembly to Assemblies.
        /// </summary>
        public class DumpAssemblyInfo
        {
            public enum ResolvedStatus
            {
                NotFound,
                Found,
                SelfReference,
                REFERENCE_NOT_RESOLVED = Found,
                REFERENCE_UNRESOLVED = NotFound,
                MAIN_ASSEMBLY_ADDED = SelfReference,
            }

            public class AssemblyInfo
            {
                public string Name;
                public ResolvedStatus Resolved;

                public AssemblyInfo(string name, ResolvedStatus resolved)
                {
                    this.Name = name;
                    this.Resolved = resolved;
                }
            }

            public ReportStreamWriter Stream;
            public string MainAssembly;
            public List<AssemblyInfo> Assemblies;

            public DumpAssemblyInfo(string mainAssembly, ReportStreamWriter stream)
            {
                this.Stream = stream;
                this.MainAssembly = mainAssembly;
                this.Assemblies = new List<AssemblyInfo>();
            }
        }

        /// <summary>
        /// _AssemblyResolvingInfo maps assembly names to accumulated flags, independent of the
        /// current resource.
        /// </summary>
        internal MissingReferences _GlobalMissingReferences;
        internal Dictionary<string, AssemblyResolvingFlags> _AssemblyResolvingInfo;
        internal ExceptionLog _GlobalExceptionLog;

        public string DotNetFrameworkText { get; set; }
        public global::DotNetCoreSupport.Common.DotNetVersion DotNetFrameworkVersion { get; set; }
        public string KeyFileName { get; set; }
        public string SatelliteContractVersion { get; set; }
        public PortableExecutableKinds PEKinds { get; set; }
        public ImageFileMachine Machine { get; set; }

        /// <summary>
        /// Reset builds all collections, so the instance is usable right after construction.
        /// </summary>
        public ParseInfoCollector()
        {
            this.Reset();
        }

        /// <summary>
        /// Clears the collected data and the current resource. Among the auto-properties only
        /// SatelliteContractVersion is cleared; DotNetFrameworkText, DotNetFrameworkVersion,
        /// KeyFileName, PEKinds and Machine keep their earlier values.
        /// </summary>
        public void Reset()
        {
            this._ResourceInfos = new ResourceInfos();
            this._AssemblyResolvingInfo = new Dictionary<string, AssemblyResolvingFlags>();
            this._GlobalMissingReferences = new MissingReferences();
            this._GlobalExceptionLog = new ExceptionLog();
            this._CurrentResource = null;
            this._ObfuscationLevel = ObfuscationLevel.None;
            this._IsSatelliteAssembly = false;
            this._AssemblySignature = global::ReflectionHelper.EnmAssemblySignature.Unknown;
            this.SatelliteContractVersion = null;
        }

        /// <summary>
        /// Makes resource current. Reopening a known name reuses its ResourceInfo, so new findings
        /// add to the old ones. Only Reset sets the current resource back to null, so after the
        /// first NewResource the Add methods here no longer reach the global tables.
        /// </summary>
        public void NewResource(string resource)
        {
            if (this._ResourceInfos.ContainsKey(resource))
            {
                this._CurrentResource = this._ResourceInfos[resource];
            }
            else
            {
                this._CurrentResource = new ResourceInfo();
                this._ResourceInfos[resource] = this._CurrentResource;
            }
        }

        /// <summary>
        /// Routes the entry to the current resource's log or, before any NewResource, to the global
        /// log.
        /// </summary>
        public void AddExceptionLogEntry(System.Exception ex, string target, string operation)
        {
            if (this._CurrentResource != null)
            {
                this._CurrentResource._ExceptionLog.AddExceptionLogEntry(ex, target, operation);
            }
            else
            {
                this._GlobalExceptionLog.AddExceptionLogEntry(ex, target, operation);
            }
        }

        public void AddExceptionLogEntry(string reason, string target, string operation)
        {
            if (this._CurrentResource != null)
            {
                this._CurrentResource._ExceptionLog.AddExceptionLogEntry(reason, target, operation);
            }
            else
            {
                this._GlobalExceptionLog.AddExceptionLogEntry(reason, target, operation);
            }
        }

        /// <summary>
        /// Records the reference in the current or the global table. In both cases an Unresolved
        /// flag also marks the assembly Unresolved in the run-wide resolving info.
        /// </summary>
        public void AddMissingReference(string mr, ResolvingFlags ri)
        {
            if (this._CurrentResource != null)
            {
                this._CurrentResource._MissingReferences.AddMissingReference(mr, ri);
            }
            else
            {
                this._GlobalMissingReferences.AddMissingReference(mr, ri);
            }

            if (ri == ResolvingFlags.Unresolved) // tell UILog
            {
                string assemblyName = ResNameMapper.FullQualifiedAssemblyNameToQualifiedAssemblyName(mr);
                this.AddAssemblyResolvingInfo(assemblyName, AssemblyResolvingFlags.Unresolved);
            }
        }

        /// <summary>
        /// The first report stores flags as given, even None. Later reports OR non-None flags into
        /// the stored value, so Retargetable followed by Unresolved leaves both set, while a later
        /// None changes nothing.
        /// </summary>
        public void AddAssemblyResolvingInfo(string assemblyName, AssemblyResolvingFlags flags)
        {
            if (this._AssemblyResolvingInfo.ContainsKey(assemblyName))
            {
                if (flags != AssemblyResolvingFlags.None)
                {
                    this._AssemblyResolvingInfo[assemblyName] |= flags;
                }
            }
            else
            {
                this._AssemblyResolvingInfo[assemblyName] = flags;
            }
        }

        /// <summary>
        /// Dropped when no resource is current; the set keeps each font name once.
        /// </summary>
        public void AddMissingFont(string fontname)
        {
            if (this._CurrentResource != null)
            {
                this._CurrentResource._MissingFonts.Add(fontname);
            }
        }

        /// <summary>
        /// Schemes accumulate by OR, so a resource read by several schemes records all of them; the
        /// call is ignored without a current resource.
        /// </summary>
        public void SetResourceReaderScheme(ResourceReaderScheme rrs)
        {
            if (this._CurrentResource != null)
            {
                this._CurrentResource._RessouceReaderScheme |= rrs;
            }
        }

        /// <summary>
        /// ORs the schemes of all resources and returns the enum's text; with no resources the
        /// result is the name of None.
        /// </summary>
        public string GetResourceReaderScheme()
        {
            ResourceReaderScheme scheme = ResourceReaderScheme.None;
            foreach (ResourceInfo ri in this._ResourceInfos.Values)
            {
                scheme |= ri._RessouceReaderScheme;
            }

            return scheme.ToString();
        }

        /// <summary>
        /// Order matters here. Symbols then ControlFlow leaves both flags set, but ControlFlow then
        /// Symbols leaves only Symbols, because the earlier ControlFlow was discarded. Every other
        /// value is simply ORed in.
        /// </summary>
        public void SetObfuscationLevel(ObfuscationLevel ol)
        {
            // Handle this weird combination: assume if it is only the cflag, there is no obfuscation at all
            if (ol == ObfuscationLevel.ControlFlow && (this._ObfuscationLevel & ObfuscationLevel.Symbols) == 0)
            {
                return;
            }

            this._ObfuscationLevel |= ol;
        }

        public string GetObfuscationLevel()
        {
            return this._ObfuscationLevel.ToString();
        }

        public void SetAssemblySignature(global::ReflectionHelper.EnmAssemblySignature signature)
        {
            this._AssemblySignature = signature;
        }

        public global::ReflectionHelper.EnmAssemblySignature GetAssemblySignature()
        {
            return this._AssemblySignature;
        }

        /// <summary>
        /// Union of the assembly keys from the global table and from every resource table, each
        /// name once.
        /// </summary>
        public HashSet<string> GetMissingAssemblies()
        {
            HashSet<string> ma = new HashSet<string>();
            foreach (string g in this._GlobalMissingReferences.Keys)
            {
                if (!ma.Contains(g))
                {
                    ma.Add(g);
                }
            }

            foreach (ResourceInfo ri in this._ResourceInfos.Values)
            {
                foreach (string assemblyName in ri._MissingReferences.Keys)
                {
                    if (!ma.Contains(assemblyName))
                    {
                        ma.Add(assemblyName);
                    }
                }
            }

            return ma;
        }

        public HashSet<string> GetMissingTypes()
        {
            HashSet<string> set = new HashSet<string>();
            foreach (KeyValuePair<string, MissingReferenceInfo> kvp in this._GlobalMissingReferences)
            {
                foreach (string reference in kvp.Value.Keys)
                {
                    string s = reference + ", " + kvp.Key;
                    if (!set.Contains(s))
                    {
                        set.Add(s);
                    }
                }
            }

            foreach (ResourceInfo ri in this._ResourceInfos.Values)
            {
                foreach (KeyValuePair<string, MissingReferenceInfo> kvp in ri._MissingReferences)
                {
                    foreach (string reference in kvp.Value.Keys)
                    {
                        string s = reference + ", " + kvp.Key;
                        if (!set.Contains(s))
                        {
                            set.Add(s);
                        }
                    }
                }
            }

            return set;
        }
    

        /// <summary>
        /// Flags the current resource; ignored before NewResource.
        /// </summary>
        public void SetUnIntializedControls()
        {
            if (this._CurrentResource != null)
            {
                this._CurrentResource._UninitializedControls = true;
            }
        }

        // HTML reportmethods
        public bool DumpAssemblies(DumpAssemblyInfo info)
        {
            // Returns whether the main assembly itself appears among the resolving entries,
            // regardless of the status it ends up with.
            bool mainAssemblyReferenced = false;
            foreach (KeyValuePair<string, AssemblyResolvingFlags> kvp in this._AssemblyResolvingInfo)
            {
                // The display name is the assembly name plus the flag text, e.g. "Lib
                // Retargetable"; with None it is "Lib " with a trailing space.
                string displayName = kvp.Key + " " + (kvp.Value == AssemblyResolvingFlags.None ? "" : (kvp.Value).ToString());
                // Status starts as Found and becomes SelfReference for the main assembly. It is
                // then overridden to NotFound when the lookup reports an error or throws, so the
                // main assembly can end as NotFound while still counting as referenced.
                DumpAssemblyInfo.ResolvedStatus resolved = DumpAssemblyInfo.ResolvedStatus.Found;

                if (kvp.Key.Equals(info.MainAssembly))
                {
                    resolved = DumpAssemblyInfo.ResolvedStatus.SelfReference;
                    mainAssemblyReferenced = true;
                }

                try
                {
                    if (DotNetAssemblyManager.Definitions.FindAssembly(kvp.Key).IsError())
                    {
                        resolved = DumpAssemblyInfo.ResolvedStatus.NotFound;
                    }
                }
                catch (System.Exception)
                {
                    // just continue
                    resolved = DumpAssemblyInfo.ResolvedStatus.NotFound;
                }

                info.Assemblies.Add(new DumpAssemblyInfo.AssemblyInfo(displayName, resolved));
            }

            // Sorts by display name with string.CompareTo, which is culture-sensitive. Entries
            // already in info.Assemblies are sorted together with the new ones.
            info.Assemblies.Sort(delegate(DumpAssemblyInfo.AssemblyInfo a, DumpAssemblyInfo.AssemblyInfo b) { return a.Name.CompareTo(b.Name); });

            return mainAssemblyReferenced;
        }

        /// <summary>
        /// Writes only the global log, under a plain "Exceptions" header after a blank line, with
        /// the same per-entry layout as DumpExceptionLog. Writes nothing when the log is empty.
        /// </summary>
        public void DumpExceptions(ReportStreamWriter stream)
        {
            if (this._GlobalExceptionLog.Count > 0)
            {
                stream.WriteLine("");
                stream.WriteHeader("Exceptions");
                stream.Indent();

                foreach (KeyValuePair<string, ExceptionLogEntry> kvp in this._GlobalExceptionLog)
                {
                    stream.WriteLine(global::ReflectionHelper.HTMLHelper.TagPair(global::ReflectionHelper.HTMLHelper.HTMLTag.HightLight, "Reason:    " + kvp.Value.Reason));
                    if (kvp.Value.InnerReason != null)
                    {
                        stream.WriteLine(global::ReflectionHelper.HTMLHelper.TagPair(global::ReflectionHelper.HTMLHelper.HTMLTag.HightLight, "             " + kvp.Value.InnerReason));
                    }

                    stream.WriteLine(global::ReflectionHelper.HTMLHelper.TagPair(global::ReflectionHelper.HTMLHelper.HTMLTag.HightLight, "Target:    " + kvp.Value.Target));
                    stream.WriteLine(global::ReflectionHelper.HTMLHelper.TagPair(global::ReflectionHelper.HTMLHelper.HTMLTag.HightLight, "Operation: " + kvp.Value.Operation));
                    stream.WriteLine("");
                }

                stream.Undent();
            }
        }

        /// <summary>
        /// Tests for equality, so an assembly whose flags combine Retargetable with another flag,
        /// such as Retargetable plus Unresolved, does not count.
        /// </summary>
        public bool HasRetargetableAssemblyReferences()
        {
            foreach (KeyValuePair<string, AssemblyResolvingFlags> kvp in this._AssemblyResolvingInfo)
            {
                if (kvp.Value == AssemblyResolvingFlags.Retargetable)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Writes nothing for an unknown resource. Otherwise it writes the reader scheme, then any
        /// missing references: each qualified assembly name with its types indented below as "type
        /// (flags)". The resource's exception log follows last.
        /// </summary>
        public void GenerateReport(string resource, ReportStreamWriter stream)
        {
            if (this._ResourceInfos.ContainsKey(resource))
            {
                ResourceInfo ri = this._ResourceInfos[resource];

                stream.WriteLine("Resource Reader Scheme: " + ri._RessouceReaderScheme.ToString());
                stream.WriteLine("");

                if (ri._MissingReferences.Count > 0)
                {
                    stream.WriteHeader(global::ReflectionHelper.HTMLHelper.TagPair(global::ReflectionHelper.HTMLHelper.HTMLTag.Reference, global::ReflectionHelper.HTMLHelper.MakeLink(3411), "Missing or Erroneous References:"));
                    stream.Indent();
                    foreach (KeyValuePair<string, MissingReferenceInfo> kvp in ri._MissingReferences)
                    {
                        stream.WriteLine(global::ReflectionHelper.HTMLHelper.TagPair(global::ReflectionHelper.HTMLHelper.HTMLTag.HightLight, kvp.Key));
                        stream.Indent();
                        foreach (KeyValuePair<string, ResolvingFlags> kvp1 in kvp.Value)
                        {
                            stream.WriteLine(global::ReflectionHelper.HTMLHelper.TagPair(global::ReflectionHelper.HTMLHelper.HTMLTag.HightLight, kvp1.Key + " (" + kvp1.Value.ToString() + ")"));
                        }

                        stream.Undent();
                        stream.WriteLine("");
                    }

                    stream.Undent();
                    stream.WriteLine("");
                }

                ri._ExceptionLog.DumpExceptionLog(stream);
            }
        }
    }
}
