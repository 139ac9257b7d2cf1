/*
 * Builds a model of Windows Forms controls by walking a parsed designer-style method body and
 * simulating an evaluation stack. Each expression visit pushes a value or a descriptor (this,
 * field, local, member field) onto a shared stack, and callers pop what they need. Method calls
 * are routed by declaring type and name: resource-manager reads, reflective execution of ordinary
 * calls, property getters and setters, and Add/AddRange, which record parents and child order.
 * Execute is the entry point: it seeds parent links, visits the block, settles duplicate resource
 * names and writes parents back to the controls. GetUnlinkedStrings is meant to run afterwards and
 * returns the string resources the walk never consumed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using DnDotNet.ReflectionHelper;
using DnDotNet.WFControlModel;
using static DnDotNet.ResNameMapper;
using ReflectionHelper;
using DotNetSetup;
using DotNetCoreSupport.Common;
using DotNetCoreSupport;
using DraviRia;
using DraviRia.Ast;

namespace DnDotNet.WFControlModel
{
    #region helper objects

    /// <summary>
    /// Execute must run before GetUnlinkedStrings, because resource entries are only marked as used
    /// while the block is visited. The public flags report which resource-access and layout
    /// patterns were met during that walk.
    /// </summary>
    public class ControlModelFromCodeVisitor : BaseVisitor
    {
        /// <summary>
        /// Holds every entry from the resource reader, keyed by resource name.
        /// UsageResourceData.Used is set when a visit consumes an entry, and GetUnlinkedStrings
        /// later reports the entries that were never consumed.
        /// </summary>
        private Dictionary<string, UsageResourceData> _ResData = new();
        private WFControlList _Controls;
        /// <summary>
        /// Maps a child control ID to its parent record. Execute seeds it from existing Parent
        /// values, and AddRange, Add and the constructor pattern extend it. Execute copies it back
        /// into each control's Parent.
        /// </summary>
        private ChildParentMapper _ChildToParent = new();
        private MetadataTokenContainer _MetadataTokenContainer;
        /// <summary>
        /// GetInnerObject and HandleRunCode look a field name up here before falling back to
        /// _Controls.
        /// </summary>
        private Dictionary<string, Object> _fields = new();
        /// <summary>
        /// Maps a local variable name to its current value. Entries are created with null the first
        /// time a local is seen, so that later descriptor resolution and assignment always find the
        /// key.
        /// </summary>
        private Dictionary<string, Object> _locals = new();
        /// <summary>
        /// Each visit leaves at most one result here, and the caller pops it. PopStackObject
        /// returns null on an empty stack instead of throwing, so a missing operand shows up as
        /// null.
        /// </summary>
        private Stack<Object> _stack = new();
        /// <summary>
        /// Nesting depth of VisitArguments. While it is above zero, a method call whose target is
        /// not a field or this is executed through HandleRunCode instead of being treated as a
        /// designer statement.
        /// </summary>
        private int _runcode; //0..no 1..good old instance assign
        /// <summary>
        /// True only while the target of an assignment is visited. An unknown field reached outside
        /// that window is registered as not instantiated and aborts evaluation.
        /// </summary>
        private bool _leftsideofexpression;
        /// <summary>
        /// Set by Visit(MethodCallExpression) for the whole HandleRunCode call, where it makes
        /// HandleRunCode reject some argument shapes.
        /// </summary>
        private bool _rightsideofexpression;
        /// <summary>
        /// While true, resource reads through ResourceManager return data but do not mark entries
        /// as used, so strings met inside AddRange stay visible to GetUnlinkedStrings.
        /// </summary>
        private bool _calledFromAddRange;
        /// <summary>
        /// The control whose property setter is evaluating its arguments. A nested ResourceManager
        /// read uses it to override the control's apply-resource name.
        /// </summary>
        private WFControl _assignmenttarget;
        /// <summary>
        /// Reset at the start of every method call visit. Resource reads set it to the control part
        /// of the key, for example "button1" from "button1.Text".
        /// </summary>
        private string _CurrentControlName;
        /// <summary>
        /// The full key of the last ResourceManager read, or null. PropertyAssignment compares it
        /// with "ID.property" to spot properties loaded under another control's key.
        /// </summary>
        private string _OriginalResourceID;
        private bool _DisableStringIDFix;
        private bool _ShowStringIDChanges;

        public bool AmbigiousControlStructure { get; private set; }
        /// <summary>
        /// Set when a resource key argument is not a literal. Every method call visit resets it, so
        /// it reflects only the most recent call.
        /// </summary>
        public bool StringdEcryption { get; private set; }
        public bool ObfuscatedFields { get; private set; }
        public bool IsAutoScaleModeEqualsFontFound { get; private set; }
        /// <summary>
        /// Set when ApplyResources attached at least one non-null entry. Once set, HandleAddRange
        /// skips its string-array handling.
        /// </summary>
        public bool ApplyResourcesFound { get; private set; }
        public bool GetStringFound { get; private set; }
        public bool GetObjectFound { get; private set; }
        public ResourceReaderScheme ResourceReaderScheme { get; private set; }
        public List<string> Errors { get; private set; }

        /// <summary>
        /// Copies the whole resource set into _ResData. Storing through the indexer means a
        /// repeated key keeps its last value. With a null reader the dictionary stays empty and
        /// every resource lookup yields null.
        /// </summary>
        public ControlModelFromCodeVisitor(WFControlList controls, MetadataTokenContainer mtc, ResourceReaderWriter.BaseResourceReader reader, CommonSettings commonSettings)
        {
            StringdEcryption = false;
            ObfuscatedFields = false;
            AmbigiousControlStructure = false;
            ResourceReaderScheme = ResourceReaderScheme.None;
            _MetadataTokenContainer = mtc;
            ApplyResourcesFound = false;
            GetStringFound = false;
            GetObjectFound = false;
            _DisableStringIDFix = commonSettings.DisableStringIDFix;
            _ShowStringIDChanges = commonSettings.ShowStringIDChanges;

            IsAutoScaleModeEqualsFontFound = false;

            _Controls = controls;
            if (reader != null)
            {
                IDictionaryEnumerator resources = reader.GetResourceEnumerator();
                // Rewinds the enumerator before reading so that every entry is copied.
                resources.Reset();
                while (resources.MoveNext())
                {
                    _ResData[resources.Key as string] = new UsageResourceData(resources.Value);
                }
            }
            Errors = new List<string>();
        }

        /// <summary>
        /// Appends one line per child of parentname, indenting two more spaces per level. A child's
        /// display text comes from mapping when it has an entry there, otherwise its key is used.
        /// For example, with a under $this and b under a, starting at "$this" produces "a\n  b\n".
        /// Keys contained in visited are skipped.
        /// </summary>
        private void DumpHierachy(ref string buffer, string indent, string parentname, ChildParentMapper map, HashSet<string> visited, Dictionary<string, string> mapping)
        {
            foreach (var item in map)
            {
                if (item.Value.ParentName.Equals(parentname))
                {
                    if (!visited.Contains(item.Key))
                    {
                        if (mapping.ContainsKey(item.Key))
                        {
                            buffer = buffer + indent + mapping[item.Key] + "\n";
                        }
                        else
                        {
                            buffer = buffer + indent + item.Key + "\n";
                        }
                        // Recursion walks the subtree of the child just written, so every line is
                        // directly followed by its own descendants.
                        DumpHierachy(ref buffer, indent + "  ", item.Key, map, visited, mapping);
                    }
                }
            }
        }

        /// <summary>
        /// Pops the top value and resolves it to the object it refers to, using the rules in
        /// GetInnerObject.
        /// </summary>
        private Object PopInnerObject()
        {
            var o = PopStackObject();
            return GetInnerObject(o);
        }

        private Object PopStackObject()
        {
            if (_stack.Count <= 0)
                return null;

            return _stack.Pop();
        }

        /// <summary>
        /// Pops a value and converts it to a string with DotNetHelper. Resource keys and control
        /// names are read this way.
        /// </summary>
        private string PopStackObjectAsString()
        {
            var v = PopStackObject();
            return DotNetHelper.GetObjectToString(v);
        }

        /// <summary>
        /// Resolves a descriptor to its value. A field named "$this" and any MemberFieldDescriptor
        /// are rejected as operation targets. Any other field is looked up in _fields first, then
        /// in _Controls, and a local is read from _locals. Non-descriptor values, including null,
        /// come back unchanged.
        /// </summary>
        private Object GetInnerObject(Object outer)
        {
            if (outer is FieldDescriptor)
            {
                var f = outer as FieldDescriptor;
                if (f.Name.Equals("$this"))
                    throw new NonEvaluatableExpressionException("invalid target for operation", true);
                if (_fields.ContainsKey(f.Name))
                    return _fields[f.Name];
                return _Controls[f.Name];
            }
            else if (outer is LocalVarDescriptor)
            {
                var l = outer as LocalVarDescriptor;
                return _locals[l.Name];
            }
            else if (outer is MemberFieldDescriptor)
            {
                throw new NonEvaluatableExpressionException("invalid target for operation", true);
            }

            return outer;
        }

        /// <summary>
        /// Repeats whole passes until one pass finds no two controls sharing a ResName. On a clash,
        /// the control with the shorter ID keeps the name if it can: ResetResName is tried on the
        /// longer one first, and on the later one when both IDs are equally long. For example,
        /// "btn" and "button1" both using ResName "x" causes "button1" to be reset. Every clash
        /// adds a warning to parseerrors.
        /// </summary>
        private void FixDuplicateResNames(StringCollection parseerrors)
        {
            bool done;
            do
            {
                var dupnames = new Dictionary<string, WFControl>();
                done = false;
                foreach (var item in _Controls)
                {
                    if (dupnames.TryGetValue(item.ResName, out WFControl ctl))
                    {
                        var mineresname = item.ResName;
                        if (ctl.ID.Length > item.ID.Length)
                        {
                            // The shorter-ID control takes over the map slot, so later clashes in
                            // this pass are compared against the control that keeps the name.
                            dupnames[item.ResName] = item;
                            if (!ctl.ResetResName())
                                item.ResetResName();
                        }
                        else
                        {
                            if (!item.ResetResName())
                                ctl.ResetResName();
                        }
                        // The warning names item's ID when item's ResName now equals its ID, and
                        // names ctl's ID otherwise.
                        var newtcontrolid = ctl.ID;
                        if (item.ID.Equals(item.ResName))
                            newtcontrolid = item.ID;
                        var str = string.Format("Warning: Controls with name {0} and ID {1} are using the same resource id {2}. Resource id not used for control with name {3}.", item.ID, ctl.ID, mineresname, newtcontrolid);
                        parseerrors.Add(str);
                        // Names changed during this pass, so another full pass runs with a fresh
                        // map to catch clashes this one created or missed.
                        done = true;
                    }
                    else
                    {
                        dupnames.Add(item.ResName, item);
                    }
                }
            } while (done);
        }

        /// <summary>
        /// Order matters here. Existing Parent values are seeded as Assignment relations with order
        /// -1, so that statements in the block can override or complete them. Duplicate resource
        /// names are settled only after the walk, once every ApplyResources name has been set.
        /// </summary>
        public void Execute(StringCollection parseerrors, BlockStatement block)
        {
            foreach (var ctl in _Controls)
            {
                if (ctl.Parent != null)
                {
                    _ChildToParent.Add(ctl.ID, new Parent(ctl.Parent, -1, RelationDefinedBy.Assignment));
                }
            }

            Visit(block);

            FixDuplicateResNames(parseerrors);

            // Only controls that ended up in the map get a new Parent. All others keep their
            // current value.
            foreach (var ctl in _Controls)
            {
                if (_ChildToParent.ContainsKey(ctl.ID))
                    ctl.Parent = _ChildToParent[ctl.ID].ParentName;
            }
        }

        /// <summary>
        /// Returns the string and stream resources left unused after Execute, or null when none
        /// remain. For a string key such as "button1.Text", the text is split at the last dot and
        /// attached to control "button1" as property "Text". Keys beginning with "&gt;&gt;" or
        /// ending in ".Name" are skipped. Entries of any other type are ignored.
        /// </summary>
        public WFPropertyList GetUnlinkedStrings()
        {
            WFPropertyList ret = null;
            Dictionary<string, string> ResNames2ID = null;
            foreach (var item in _ResData)
            {
                if (item.Value.Used)
                    continue;
                string key = item.Key;
                Object odata = item.Value.Data;
                if (odata == null)
                {
                    DotNetLog.Error("null Data for " + key, true);
                    continue;
                }
                string odatatype = DotNetHelper.GetObjectTypeFullName(odata);
                if (odatatype.Equals("System.String"))
                {
                    if (!key.StartsWith(">>") && !key.EndsWith(".Name"))
                    {
                        // Splitting at the last dot means "label1.Size.Width" yields the control
                        // key "label1.Size" and the property "Width".
                        int dotpos = key.LastIndexOf('.');
                        // A key without a dot belongs to no control, so it goes to the returned
                        // list.
                        if (dotpos < 0)
                        {
                            if (ret == null)
                                ret = new WFPropertyList();
                            ret.Add(new WFSimpleProperty(key, DotNetHelper.GetObjectTypeAssemblyQualifiedName(odata), odata, false));
                        }
                        else
                        {
                            string subkey = key.Substring(dotpos + 1);
                            string ctrkey = key.Substring(0, dotpos);
                            if (_Controls.ContainsKey(ctrkey))
                            {
                                _Controls[ctrkey].AddWFProperty(new WFSimpleProperty(subkey, DotNetHelper.GetObjectTypeAssemblyQualifiedName(odata), odata, false));
                            }
                            else
                            {
                                // Built once, on first need, to map resource names back to control
                                // IDs. Add throws on a repeated ResName, so this depends on the
                                // duplicates having been resolved by Execute first.
                                if (ResNames2ID == null)
                                {
                                    ResNames2ID = new Dictionary<string, string>();
                                    foreach (var ctrl in _Controls)
                                    {
                                        ResNames2ID.Add(ctrl.ResName, ctrl.ID);
                                    }
                                }
                                string correctedctrkey = null;
                                if (ResNames2ID.TryGetValue(ctrkey, out correctedctrkey))
                                {
                                    _Controls[correctedctrkey].AddWFProperty(new WFSimpleProperty(subkey, DotNetHelper.GetObjectTypeAssemblyQualifiedName(odata), odata, false));
                                }
                                else
                                {
                                    // When neither an ID nor a ResName matches, the full key is
                                    // kept in the returned list.
                                    if (ret == null)
                                        ret = new WFPropertyList();
                                    ret.Add(new WFSimpleProperty(key, DotNetHelper.GetObjectTypeAssemblyQualifiedName(odata), odata, false));
                                }
                            }
                        }
                    }
                }
                else if (odatatype.Equals("System.IO.Stream"))
                {
                    // Stream resources are always returned under their full key and are never
                    // attached to a control.
                    if (ret == null)
                        ret = new WFPropertyList();
                    DotNetLog.Check("TODO# check System.IO.Stream");
                    ret.Add(new WFBinaryProperty(key, item.Value.GetType().ToString(), odata, false));
                }
            }
            return ret;
        }

        protected override void Visit(ThisReferenceExpression expression)
        {
            //nur zur Sicherheit
            if (!_Controls.ContainsKey("$this"))
                throw new Exception("Control list does not contains $this entry.");
            // Pushes a descriptor for the form itself. The wrapped value is the "$this" entry,
            // which the preceding check requires to exist.
            _stack.Push(new ThisDescriptor("$this", _Controls["$this"]));
        }

        /// <summary>
        /// Pushes a FieldDescriptor for the field. When the field is not yet a control, one is
        /// created from the field's type metadata, and an unresolved type is also recorded as a
        /// missing reference. Outside an assignment target, the new control gets an issue and
        /// evaluation aborts. The descriptor is still pushed before that exception is thrown.
        /// </summary>
        protected override void Visit(FieldReferenceExpression expression)
        {
            bool invalidobject = false;
            if (!_Controls.ContainsKey(expression.Name))
            {
                var td = _MetadataTokenContainer.GetData(expression.FieldToken) as TypeMetadata;
                var type = DotNetHelper.GetDotNetType(td.AssemblyFullName, td.DeclaringType);
                WFControl wfc;
                if (type == null)
                {
                    wfc = new WFControl(expression.Name, td.DeclaringType + ", " + td.AssemblyFullName);
                    var fullname = td.DeclaringType + ", " + td.AssemblyFullName;
                    GlobalParseData.Singleton().ParseInfos.AddMissingReference(fullname, ResolvingFlags.Unresolved);
                }
                else
                {
                    wfc = new WFControl(expression.Name, td.DeclaringType + ", " + td.AssemblyFullName, true);
                }
                // A field read before anything has been assigned to it was never created in the
                // walked code, so it is marked as not instantiated.
                if (!_leftsideofexpression)
                {
                    invalidobject = true;
                    wfc.Issue = "Object not instantiated";
                }
                _Controls.ProbeAddControl(wfc);
            }
            _stack.Push(new FieldDescriptor(expression.Name, _Controls[expression.Name]));
            if (invalidobject)
                throw new NonEvaluatableExpressionException("Component  " + expression.Name + " not instantiated. Assembly with base WinForm missing?", true);
        }

        /// <summary>
        /// A local whose name matches a control is handled like a field, so locals created as
        /// controls resolve to their WFControl. Any other local gets a LocalVarDescriptor holding
        /// its current value.
        /// </summary>
        protected override void Visit(LocalVariableExpression expression)
        {
            VariableMetadata vm = _MetadataTokenContainer.GetData(expression.LocalVarToken) as VariableMetadata;
            if (_Controls.ContainsKey(vm.Name))
            {
                _stack.Push(new FieldDescriptor(vm.Name, _Controls[vm.Name]));
            }
            else
            {
                // Creating the entry with null keeps later lookups by name in GetInnerObject and
                // Visit(AssignExpression) from failing.
                if (!_locals.ContainsKey(vm.Name))
                    _locals.Add(vm.Name, null); //important!
                _stack.Push(new LocalVarDescriptor(vm.Name, _locals[vm.Name]));
            }
        }

        /// <summary>
        /// Pushes the local's descriptor without checking _Controls, so the result is always a
        /// LocalVarDescriptor.
        /// </summary>
        protected override void Visit(LocalVariableReferenceExpression expression)
        {
            VariableMetadata vm = _MetadataTokenContainer.GetData(expression.LocalVarToken) as VariableMetadata;
            if (!_locals.ContainsKey(vm.Name))
                _locals.Add(vm.Name, null); //important!
            _stack.Push(new LocalVarDescriptor(vm.Name, _locals[vm.Name]));
        }


        /// <summary>
        /// An unresolved type is replaced by the special panel type, so typeof always pushes a
        /// type.
        /// </summary>
        protected override void Visit(TypeOfExpression expression)
        {
            TypeMetadata tm = _MetadataTokenContainer.GetData(expression.TypeDefinitionToken) as TypeMetadata;
            var dnt = DotNetHelper.GetDotNetType(tm.AssemblyFullName, tm.DeclaringType);
            if (dnt == null)
                dnt = DotNetHelper.GetDotNetType(DotNetCoreSupportSpecialType.QUAROVIOPanel);
            _stack.Push(dnt);
        }


        /// <summary>
        /// Arguments are evaluated inside VisitArguments, so calls nested in them are executed
        /// rather than interpreted. An unresolved type pushes an InvalidObject instead of throwing,
        /// and a later call on it fails as an invalid target.
        /// </summary>
        protected override void Visit(NewObjectExpression expression)   //neue Object
        {
            VisitArguments(expression.Arguments);
            var arguments = new Object[expression.Arguments.Count];
            // Each pop takes the value pushed last, so index 0 receives the last value the
            // argument visit pushed.
            for (int c = 0; c < arguments.Length; c++)
                arguments[c] = PopStackObject();
            var tm = _MetadataTokenContainer.GetData(expression.ObjectToken) as TypeMetadata;
            var dnt = DotNetHelper.GetDotNetType(tm.AssemblyFullName, tm.DeclaringType);
            try
            {
                if (dnt != null)
                {
                    var obj = CreateObjectInstance(dnt, arguments);
                    _stack.Push(obj);
                }
                else
                {
                    var fullname = tm.DeclaringType + ", " + tm.AssemblyFullName;
                    GlobalParseData.Singleton().ParseInfos.AddMissingReference(fullname, ResolvingFlags.Unresolved);
                    _stack.Push(new InvalidObject("Assembly with type definition not found"));
                }
            }
            catch (Exception ex)
            {
                // A failing type whose full name is "Binding" raises the exception with a null
                // message. Any other failure carries the underlying message.
                if (dnt != null && dnt.GetFullName().Equals("Binding"))
                    throw new NonEvaluatableExpressionException(null, true);
                throw new NonEvaluatableExpressionException("Instance creation failed: " + ex.Message, true);
            }
        }

        /// <summary>
        /// The try/finally keeps _runcode balanced even when evaluating an argument throws.
        /// </summary>
        private void VisitArguments(ExpressionList arguments)
        {
            try
            {
                _runcode++;
                Visit(arguments);
            }
            finally
            {
                _runcode--;
            }
        }

        /// <summary>
        /// Resolves every parameter type token to a type. The first one that cannot be resolved is
        /// logged as a missing reference and aborts the evaluation, so a non-null result always
        /// holds resolved types only.
        /// </summary>
        private IDotNetType[] GetParameterTypes(uint[] paras)
        {
            var ret = new IDotNetType[paras.Count()];
            for (int c = 0; c < paras.Count(); c++)
            {
                var tm = _MetadataTokenContainer.GetData(paras[c]) as TypeMetadata;
                ret[c] = null;
                var qualifiedtype = tm.DeclaringType;
                // Metadata writes nested types as "Outer/Inner", while type lookup expects
                // "Outer+Inner".
                qualifiedtype = qualifiedtype.Replace("/", "+");     // replace nested type building
                ret[c] = DotNetHelper.GetDotNetType(tm.AssemblyFullName, qualifiedtype);
                if (ret[c] == null)
                {
                    var fullname = tm.DeclaringType + ", " + tm.AssemblyFullName;
                    GlobalParseData.Singleton().ParseInfos.AddMissingReference(fullname, ResolvingFlags.Unresolved);
                    throw new NonEvaluatableExpressionException("Could not resolve Type " + fullname, true);
                }
            }
            return ret;
        }

        /// <summary>
        /// Looks for a constructor on the call's declaring type that matches the parameter types.
        /// Any exception during the lookup is swallowed, so failure always shows up as null.
        /// </summary>
        private IDotNetObject GetConstructorInfo(MethodCallExpression expression, IDotNetType[] parameters)
        {
            var methodcallmeta = _MetadataTokenContainer.GetData(expression.Token) as MethodCallMetadata;
            var methodtypemeta = _MetadataTokenContainer.GetData(methodcallmeta.TypeToken) as TypeMetadata;
            try
            {
                var methodtype = DotNetHelper.GetDotNetType(methodtypemeta.AssemblyFullName, methodtypemeta.DeclaringType);
                if (methodtype != null)
                    return methodtype.GetConstructorInfo(parameters);
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Looks for the method first on the declaring type named in the call metadata. If that
        /// fails, it falls back to the type recorded on the target's WFControl, split from its
        /// assembly-qualified name. It returns null when there is no target, the target is not a
        /// control, or neither type provides a matching method.
        /// </summary>
        private IDotNetObject GetMethodInfo(MethodCallExpression expression, MemberDescriptor target, IDotNetType[] parameters)
        {
            var methodcallmeta = _MetadataTokenContainer.GetData(expression.Token) as MethodCallMetadata;
            var methodtypemeta = _MetadataTokenContainer.GetData(methodcallmeta.TypeToken) as TypeMetadata;
            string assemblyname = methodtypemeta.AssemblyFullName;
            string classname = methodtypemeta.DeclaringType;
            string methodname = methodcallmeta.MethodName;
            var methodtype = DotNetHelper.GetDotNetType(assemblyname, classname);
            if (methodtype != null)
            {
                var dnbo = methodtype.GetMethodInfo(methodname, parameters);
                if (dnbo != null)
                    return dnbo;
            }
            if (target == null)
                return null;
            var wfc = target.Value as WFControl;
            if (wfc == null)
                return null;
            assemblyname = FullQualifiedAssemblyNameToQualifiedAssemblyName(wfc.Type);
            classname = FullQualifiedAssmblyNameToFullName(wfc.Type); // its possible that two different assemblies defines a class with the same name!
            methodtype = DotNetHelper.GetDotNetType(assemblyname, classname);
            if (methodtype == null)
                return null;
            return methodtype.GetMethodInfo(methodname, parameters);
        }

        /// <summary>
        /// Handles ResourceManager.GetString and GetObject. The key is evaluated and its data
        /// pushed, with null pushed when the key has no dot or is not present. For a key such as
        /// "button1.Text", the prefix "button1" becomes the current control name and is applied to
        /// the setter's target control. Outside AddRange, the entry is marked as used.
        /// </summary>
        private void HandleDotNet1XResourceReading(MethodCallExpression expression)
        {
            _OriginalResourceID = null;
            var mcm = _MetadataTokenContainer.GetData(expression.Token) as MethodCallMetadata;
            if (mcm.MethodName.Equals("GetString"))
                GetStringFound = true;
            else if (mcm.MethodName.Equals("GetObject"))
                GetObjectFound = true;
            VisitArguments(expression.Arguments);
            string id = PopStackObjectAsString();
            if (id == null)
                throw new NonEvaluatableExpressionException(string.Format("Key of ResourceManager.GetString could not be evaluated."), true);
            // Only the first argument is checked. A computed key sets the flag, but a literal key
            // leaves it as it was.
            StringdEcryption |= !(expression.Arguments[0] is LiteralExpression);
            // split resource into resource and property
            int dotindex = id.LastIndexOf('.');
            if (dotindex < 0)
            {
                _stack.Push(null);
                return;
            }
            _OriginalResourceID = id;
            _CurrentControlName = id.Substring(0, dotindex);
            // A non-empty stack here means PropertyAssignment pushed its target marker, which
            // together with _assignmenttarget ties this read to a specific setter.
            if (_stack.Count > 0)
            {
                if (_assignmenttarget != null)
                {
                    // For a target whose type name starts with the first checked prefix, a key
                    // prefix of "resource" aborts the evaluation. Targets matching the two listed
                    // repository item type prefixes keep their resource name unchanged.
                    if (_CurrentControlName.Equals("resource") && _assignmenttarget.Type.StartsWith("Infragistics."))
                    {
                        throw new NonEvaluatableExpressionException(string.Format("Infragistics resource exception"), true);
                    }
                    else if (!_assignmenttarget.Type.StartsWith("DevExpress.XtraEditors.Repository.RepositoryItemRadioGroup") && !_assignmenttarget.Type.StartsWith("DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit"))
                    {
                        _assignmenttarget.OverwriteApplyResourceName(_CurrentControlName);
                    }
                }
            }
            // locate resource
            object data = null;
            if (_ResData.ContainsKey(id))
            {
                var ur = _ResData[id];
                data = ur.Data;
                if (!_calledFromAddRange)
                    ur.Used = true;
            }
            _stack.Push(data);
        }

        /// <summary>
        /// Handles ComponentResourceManager.ApplyResources(object, name). The object argument was
        /// pushed last, so it is popped first, followed by the name. Every entry keyed
        /// "name.Property" with no further dot is attached to that control, and nothing is pushed.
        /// For example, "button1" takes "button1.Text" as Text, but not "button10.Text" or
        /// "button1.Size.Width".
        /// </summary>
        private void HandleDotNet2XResourceReading(MethodCallExpression expression)
        {
            VisitArguments(expression.Arguments);
            var descriptor = PopStackObject() as MemberDescriptor;
            if (descriptor == null)
            { DotNetLog.Error("Convert object to MemberDescriptor failed", true); return; } // in System.Windows.Forms 2.0
            var wfc = descriptor.Value as WFControl;
            // The object must resolve to a control, because the resource properties are stored on
            // it.
            if (wfc == null)
                throw new NonEvaluatableExpressionException("ApplyResources cannot be performed because type is unknown", true);
            string ctrlname = PopStackObjectAsString();
            if (ctrlname == null)
                return;
            StringdEcryption |= !(expression.Arguments[0] is LiteralExpression);
            _CurrentControlName = ctrlname;
            wfc.OverwriteApplyResourceName(ctrlname);
            // Appending the dot before matching keeps names that merely share a prefix, such as
            // "button10", from matching "button1".
            ctrlname += ".";
            int ctrnamelenwithpoint = ctrlname.Length;
            foreach (var item in _ResData)
            {
                string key = item.Key;
                if (key.StartsWith(ctrlname))
                {
                    int nextdotpos =  key.IndexOf('.', ctrnamelenwithpoint);
                    if (nextdotpos < 0)
                    {
                        var ur = item.Value;
                        if (ur.Data != null)
                        {
                            ApplyResourcesFound = true;
                            string proptype = DotNetHelper.GetObjectTypeAssemblyQualifiedName(ur.Data);
                            wfc.AddResourceProperty(key.Substring(ctrnamelenwithpoint), proptype, ur.Data, false, item.Key);
                        }
                        // Entries holding null data are still marked as used, although no property
                        // is added for them.
                        ur.Used = true;
                    }
                }
            }
        }

        /// <summary>
        /// Executes an ordinary method through reflection and pushes its result, if any. When no
        /// method matches but a constructor does, it returns without pushing anything. Arguments
        /// are visited directly, so _runcode is not raised for them. A null return value, as from a
        /// void method, leaves the stack unchanged.
        /// </summary>
        private void HandleRunCode(MethodCallExpression expression, MemberDescriptor target) //methods
        {
            var methodcallmeta = _MetadataTokenContainer.GetData(expression.Token) as MethodCallMetadata;
            var parameters = GetParameterTypes(methodcallmeta.Parameters);
            var methodinfo = GetMethodInfo(expression, target, parameters);
            if (methodinfo == null)
            {
                var constructorinfo = GetConstructorInfo(expression, parameters);
                if (constructorinfo == null)
                    throw new NonEvaluatableExpressionException("Constructor/Method could not be evaluated", true);
                DotNetLog.Check("need to call constructor instead of return?");
                return;
            }
            Visit(expression.Arguments);
            var arguments = new Object[expression.Arguments.Count];
            for (int c = 0; c < arguments.Length; c++)
            {
                if (_stack.Count == 0)
                    throw new NonEvaluatableExpressionException(null, true);
                Object obj = PopStackObject();
                // if right side and is applicable this then there is not def on this side
                if (_rightsideofexpression && ((target != null) || (obj is ThisDescriptor)))
                    throw new NonEvaluatableExpressionException(null, false);
                // Field arguments are replaced by their values, taken from _fields first and then
                // from _Controls, before the call is made.
                if (obj is FieldDescriptor)
                {
                    var fd = obj as FieldDescriptor;
                    if (_fields.ContainsKey(fd.Name))
                        obj = _fields[fd.Name];
                    else
                        obj = _Controls[fd.Name];
                }
                // An integer handed to a Boolean parameter is converted in place. For example,
                // literal 1 becomes true and 0 becomes false.
                if (parameters[c].GetFullName().Equals("System.Boolean"))
                {
                    var lidno = obj as IDotNetObject;
                    if (lidno != null)
                    {
                        var dno = lidno.GetObjectValue("", false);
                        if (dno.IsInt())
                        {
                            // force cast INT to Bool (old .NET Stuuf)
                            dno.SetAsBool(dno.ToInt());
                            bool dummy = false;
                            lidno.SetObjectValue(dno, ref dummy);
                        }
                    }
                }
                if (obj is InvalidObject)
                    throw new NonEvaluatableExpressionException("Invalid target object", true);
                arguments[c] = obj;
            }
            // GetInnerObject returns null for a null target, so a static call is invoked with a
            // null instance. A target that resolves to null aborts the call.
            var nativetarget = GetInnerObject(target); //can be null if target is "globale"
            if (target != null && nativetarget == null)
                throw new NonEvaluatableExpressionException("target of method call cannot be null", true);
            IDotNetBase instance = (nativetarget as IDotNetBase);
            IDotNetObject retinstance;
            try
            {
                retinstance = methodinfo.InvokeMethod(instance, arguments);
            }
            catch (Exception ex)
            {
                // The inner exception's message is preferred, because reflective invocation wraps
                // the called method's own exception.
                string innerexcepmess = ex.Message;
                if (ex.InnerException != null)
                    innerexcepmess = ex.InnerException.Message;
                throw new NonEvaluatableExpressionException("Method call failed: " + innerexcepmess, true);
            }
            if (retinstance != null)
                _stack.Push(retinstance);
        }

        /// <summary>
        /// Decides whether a newly created object becomes a control in the model. A resolved type
        /// counts when it has localizable properties or derives from Component. For an unresolved
        /// type the answer depends on position: before any BeginInit or SuspendLayout call it is
        /// assumed to be a control, afterwards a property.
        /// </summary>
        private Boolean IsControlObject(Expression expression, NewObjectExpression value)
        {
            var tmd = _MetadataTokenContainer.GetData(value.ObjectToken) as TypeMetadata;
            var fullname = tmd.DeclaringType + ", " + tmd.AssemblyFullName;
            var dnt = DotNetHelper.GetDotNetTypeFullyQualified(fullname);
            if (dnt == null)
            {
                GlobalParseData.Singleton().ParseInfos.AddMissingReference(fullname, ResolvingFlags.Unresolved);
                if (_BeginInitOrSuspendLayoutSeen)
                {
                    expression.Issue = "Type " + tmd.DeclaringType + " could not be resolved. Property is assumed";
                    return false;
                }
                else
                {
                    expression.Issue = "Type " + tmd.DeclaringType + " could not be resolved. Control is assumed";
                    return true;
                }
            }
            bool haslocalizableprops = DotNetHelper.HasLocalizableProperties(dnt);
            if (!haslocalizableprops)
                haslocalizableprops = DotNetHelper.IsInheritedFromComponent(dnt);
            return haslocalizableprops;
        }

        /// <summary>
        /// Registers a control named name for a new-object expression and marks the type metadata
        /// as a control type. The modifiable flags follow the statement's shape: a field assignment
        /// copies the field's flags, a local gets LocalDeclaration, a setter call gets
        /// PropertyDeclaration, and anything else gets CodeInitialized.
        /// </summary>
        private void CreateAndAssignControl(Expression expression, string name, NewObjectExpression value)
        {
            var tm = _MetadataTokenContainer.GetData(value.ObjectToken) as TypeMetadata;
            tm.SetIsControlType();
            ModifiableFlags mf = ModifiableFlags.CodeInitialized;
            if (expression is AssignExpression)
            {
                var ae = expression as AssignExpression;
                if (ae.Target is FieldReferenceExpression)
                {
                    mf = (ae.Target as FieldReferenceExpression).ModifiableFlags;
                }
            }
            if (expression is LocalVariableExpression)
            {
                mf = ModifiableFlags.LocalDeclaration;
            }
            if (expression is MethodCallExpression)
            {
                mf = ModifiableFlags.PropertyDeclaration;
            }

            WFControl wfc;
            var type = DotNetHelper.GetDotNetType(tm.AssemblyFullName, tm.DeclaringType);
            // An unresolved type still gets a control entry under its declared type name, and the
            // expression records the issue.
            if (type == null)
            {
                var fullname = tm.DeclaringType + ", " + tm.AssemblyFullName;
                wfc = new WFControl(name, fullname, true, mf);
                _Controls.ProbeAddControl(wfc);
                GlobalParseData.Singleton().ParseInfos.AddMissingReference(fullname, ResolvingFlags.Unresolved);
                expression.Issue = "Type " + tm.DeclaringType + " could not be resolved. Designer will use a Panel.\t" + HTMLHelper.MakeLink(3415);
            }
            else
            {
                // A constructor called with the "components" field as its only argument is
                // recorded as a child of "$this" with order -1.
                if (NewObjectExpressionHasComponentAsParameter(value))
                    _ChildToParent.Add(name, "$this", -1, RelationDefinedBy.ConstructorPattern);
                string fqn = type.GetAssemblyQualifiedName();
                wfc = new WFControl(name, fqn, true, mf);
                // ProbeAddControl returning false means the control could not be added, which
                // aborts this statement.
                if (!_Controls.ProbeAddControl(wfc))
                    throw new NonEvaluatableExpressionException("Type " + tm.DeclaringType + " could not be instantiated. Designer will use a Panel.\t" + HTMLHelper.MakeLink(3416), true);
            }
        }

        /// <summary>
        /// Evaluates a property setter call on a control. Properties whose localizability cannot be
        /// determined are ignored. Localizable properties, Name and ImageStream have their argument
        /// evaluated and stored as a resource property. A literal AutoScaleMode.Font assigned to
        /// "$this" also sets IsAutoScaleModeEqualsFontFound.
        /// </summary>
        private void PropertyAssignment(MethodCallExpression expression, WFControl control, string fieldname)
        {
            var methodcallmeta = _MetadataTokenContainer.GetData(expression.Token) as MethodCallMetadata;
            var methodtypemeta = _MetadataTokenContainer.GetData(methodcallmeta.TypeToken) as TypeMetadata;
            var methodtype = DotNetHelper.GetDotNetType(methodtypemeta.AssemblyFullName, methodtypemeta.DeclaringType);
            if (methodtype == null)
            {
                var fullname = methodtypemeta.DeclaringType + ", " + methodtypemeta.AssemblyFullName;
                GlobalParseData.Singleton().ParseInfos.AddMissingReference(fullname, ResolvingFlags.Unresolved);
                throw new NonEvaluatableExpressionException("Could not resolve Type " + fullname, false);
            }
            // This check comes after the type lookup, so an unresolved declaring type is reported
            // before an empty property name.
            if (String.IsNullOrEmpty(fieldname))
                throw new ArgumentNullException("Empty/Null property name");
            bool? localizable = DotNetHelper.IsLocalizableProperty(methodtype, fieldname);
            if (!localizable.HasValue)
                return; //in this case we are not intrested in the property
            // determine if AutoScaleMode is Font for Form
            if ((control != null) && (control.ID.Equals("$this")) && fieldname.Equals("AutoScaleMode") && (expression.Arguments.Count == 1))
            {
                LiteralExpression le = expression.Arguments[0] as LiteralExpression;
                if ((le != null) && (le.Value is int) && (((int)le.Value) == (int)AutoScaleMode.Font))
                {
                    IsAutoScaleModeEqualsFontFound = true;
                }
            }
            // handle
            if (localizable.Value || fieldname.Equals("Name") || fieldname.Equals("ImageStream"))
            {
                // The control is pushed first so that nested resource reads see a non-empty stack,
                // and so that the argument value lands on top of it.
                _stack.Push(control); // mark target for data on right side of statement
                try
                {
                    _assignmenttarget = control; // mark target for detection of Infragistics wrong parameter
                    VisitArguments(expression.Arguments);
                }
                catch
                {
                    // On failure the marker is removed before rethrowing, so the stack is left as
                    // it was before this setter.
                    PopStackObject();
                    throw;
                }
                finally
                {
                    _assignmenttarget = null;
                }
                // corregate code (e.g. ilslave obfuscation) resource properties
                if (_stack.Count > 1)
                {
                    Object result = PopAssignmentArg(control);
                    if (result != null)
                    {
                        string proptype = DotNetHelper.GetObjectTypeAssemblyQualifiedName(result);
                        // xxx.Name = resources.GetString(""); needs to be corrigated #XYZ#
                        if (!_DisableStringIDFix && (_OriginalResourceID != null) && (!_OriginalResourceID.Equals(control.ID + "." + fieldname)))
                        {
                            if (_ShowStringIDChanges)
                                GlobalParseData.Singleton().ShowWarning(control.ID + "." + fieldname + " > " + _OriginalResourceID);
                            control.AddResourceProperty(fieldname, proptype, result, false, _OriginalResourceID);
                        }
                        else
                            control.AddResourceProperty(fieldname, proptype, result, isInfragisticsSharedProps: false);
                        if (fieldname.Equals("Name"))
                        {
                            // A Name whose value was computed rather than written literally
                            // records the resolved name as an issue and updates the global parse
                            // info.
                            if (!(expression.Arguments[0] is LiteralExpression))
                            {
                                expression.Issue = "Strings in method are obfuscated. Name of control is: " + result;
                                GlobalParseData.Singleton().ParseInfos.SetObfuscationLevel(ObfuscationLevel.StringConstants);
                            }
                        }
                    }
                }
                // Removes the target marker pushed before the argument visit.
                PopStackObject(); // remove target
            }
        }

        /// <summary>
        /// Pops the assigned value and turns it into something storable. Member-field descriptors
        /// and the "$this" field stay as descriptors, while everything else is resolved by
        /// GetInnerObject. Null and null-valued objects give null. A remaining descriptor is
        /// replaced by the matching simple property of the control it names.
        /// </summary>
        private Object PopAssignmentArg(WFControl control)
        {
            Object result = PopStackObject();
            if (!(result is MemberFieldDescriptor) && !(result is FieldDescriptor fdt && fdt.Name.Equals("$this")))
                result = GetInnerObject(result);
            if (result == null)
                return null;
            if (result is IDotNetObject && ((IDotNetObject)result).IsNull())
                return null;
            // This check comes after the null checks, so a null value assigned to a missing
            // control is not reported.
            if (control == null)
                throw new NonEvaluatableExpressionException("Assignment to non-initialized control ", true);

            // resolve obfucated fields (fields resets to null) --> other dlls?
            string instancename = string.Empty;
            if (result is FieldDescriptor fdc)
            {
                if (fdc.Value is WFControl wfc)
                {
                    result = wfc.SimpleProperties.Lookup(instancename = fdc.Name);
                }
            }
            // For example, a member field with Name "textBox1" and FieldName "Text" yields the
            // object of textBox1's simple property Text, or null when the control or the property
            // is absent.
            if (result is MemberFieldDescriptor mfd)
            {
                var lookupctl = _Controls.Lookup(mfd.Name);
                if (lookupctl != null)
                {
                    result = (lookupctl.GetSimpleProperty(instancename = mfd.FieldName))?.Obj;
                }
            }
            if (result == null)
                DotNetLog.Error("Cannot solve arg " + instancename, false);
            return result;
        }

        /// <summary>
        /// Returns true only when the new object was judged to be a control and registered.
        /// Otherwise nothing is recorded.
        /// </summary>
        private bool HandleThisAssignmentExpression(Expression expression, string fieldname, NewObjectExpression value)
        {
            if (IsControlObject(expression, value))
            {
                CreateAndAssignControl(expression, fieldname, value);
                return true;
            }
            return false;
        }

        /// <summary>
        /// A new object assigned to a local becomes a control named after the local when
        /// IsControlObject agrees. Otherwise the local is only created with a null value.
        /// </summary>
        private void HandleLocalVariableAssignmentExpression(LocalVariableExpression expression, NewObjectExpression value)
        {
            VariableMetadata VM = _MetadataTokenContainer.GetData(expression.LocalVarToken) as VariableMetadata;
            if (IsControlObject(expression, value))
            {
                CreateAndAssignControl(expression, VM.Name, value);
                return;
            }
            else if (!_locals.Keys.Contains(VM.Name))
                _locals.Add(VM.Name, null);  //important!
        }

        /// <summary>
        /// A new object assigned to this.field or to a local is handled first and returns without
        /// evaluating the constructor or touching the stack. All other assignments evaluate the
        /// target, then the value, and pop both in reverse order. Only locals keep the assigned
        /// value, and parser errors are collected in Errors instead of propagating.
        /// </summary>
        protected override void Visit(AssignExpression expression)
        {
            // handles the creation of components
            if (expression.Value is NewObjectExpression)
            {
                if (expression.Target is FieldReferenceExpression)
                {
                    var fe = expression.Target as FieldReferenceExpression;
                    // this creates a component unknwon to ControlList
                    if (fe.TargetObject is ThisReferenceExpression)
                    {
                        HandleThisAssignmentExpression(expression, fe.Name, expression.Value as NewObjectExpression);
                        return;
                    }
                }
                if (expression.Target is LocalVariableExpression)
                {
                    HandleLocalVariableAssignmentExpression(expression.Target as LocalVariableExpression, expression.Value as NewObjectExpression);
                    return;
                }
            }
            // generic handling of expressions
            try
            {
                try
                {
                    _leftsideofexpression = true;
                    this.Visit(expression.Target);
                }
                finally
                {
                    _leftsideofexpression = false;
                }
                this.Visit(expression.Value);
                // leftside effects rightsideobject
                Object value = PopStackObject();
                Object target = PopStackObject();
                if (target is FieldDescriptor && (expression.Value is NewObjectExpression))
                {
                    throw new ForbiddenLocationException("Was bedeutet das hier");
                }
                if (target is LocalVarDescriptor)
                {
                    LocalVarDescriptor lvd = target as LocalVarDescriptor;
                    _locals[lvd.Name] = value;
                }
            }
            catch (ParserException ex)
            {
                Errors.Add(ex.Reason);
            }
        }

        /// <summary>
        /// A setter on this whose argument is a new control object registers that control. In every
        /// other case, including a new non-control object, the call is treated as a property
        /// assignment on the target's control, which may be null.
        /// </summary>
        private void HandleSetter(MethodCallExpression expression, MemberDescriptor target, string fieldname)
        {
            if (expression.Arguments[0] is NewObjectExpression && target is ThisDescriptor)
            {
                if (HandleThisAssignmentExpression(expression, fieldname, expression.Arguments[0] as NewObjectExpression))
                    return;
            }
            var wfc = target.Value as WFControl;
            PropertyAssignment(expression, wfc, fieldname);
        }
    
        /// <summary>
        /// Pushes a descriptor for the result of a get_ call, which later calls use as their
        /// target. The kind of descriptor depends on the target: this, a member chain, a control
        /// field, or anything else.
        /// </summary>
        private void HandleGetter(MethodCallExpression expression, MemberDescriptor target, string fieldname)
        {
            // On this, the getter resolves to the control named like the property when one exists.
            // Otherwise the form itself is pushed.
            if (target is ThisDescriptor)
            {
                if (_Controls[fieldname] != null)
                {
                    _stack.Push(new FieldDescriptor(fieldname, _Controls[fieldname]));
                    return;
                }
                _stack.Push(new FieldDescriptor(target.Name, _Controls[target.Name]));
                return;
            }
            // Member chains build a dotted path. For example, FieldName "Controls" followed by
            // get_Count becomes "Controls.Count" on the same Name and value.
            if (target is MemberFieldDescriptor)
            {
                _stack.Push(new MemberFieldDescriptor(target.Name, (target as MemberFieldDescriptor).FieldName + "." + fieldname, target.Value));
                return;
            }
            // On a control field, the return type decides the result. A type without localizable
            // properties that does not derive from Component gives a plain member path. Otherwise
            // a virtual control "ID.Property" is created once and reused, so resource reads and
            // later calls have a control to work on.
            if (target is FieldDescriptor)
            {
                string idname = target.Name;
                var mcm = _MetadataTokenContainer.GetData(expression.Token) as MethodCallMetadata;
                var tm = _MetadataTokenContainer.GetData(mcm.ReturnTypeToken) as TypeMetadata;
                var type = DotNetHelper.GetDotNetType(tm.AssemblyFullName, tm.DeclaringType);
                if (type == null)
                {
                    var fullname = tm.DeclaringType + ", " + tm.AssemblyFullName;
                    GlobalParseData.Singleton().ParseInfos.AddMissingReference(fullname, ResolvingFlags.Unresolved);
                    // The false flag in this exception, as in PropertyAssignment, marks an
                    // unresolved return type as a non-fatal failure.
                    throw new NonEvaluatableExpressionException("Could not resolve Type " + fullname, false);
                }
                bool haslocalizableprops = DotNetHelper.HasLocalizableProperties(type);
                if (!haslocalizableprops)
                {
                    if (type.IsInheritedFromComponent())
                        haslocalizableprops = true; // we need them for resolving! GetString calls
                }
                if (!haslocalizableprops)
                {
                    _stack.Push(new MemberFieldDescriptor(target.Name, fieldname, target.Value));
                    return;
                }
                // virtual or real child control property :-( obsfication (e.g. seen in a multiselect combobox)
                idname = idname + "." + fieldname;
                // The check keeps a repeated getter, such as one inside a later statement, from
                // adding the same virtual control twice.
                if (!_Controls.ContainsKey(idname))
                {
                    var inscwfc = new WFControl(idname, tm.DeclaringType + ", " + tm.AssemblyFullName);
                    inscwfc.Issue = "Virtual control generated from inner member";
                    inscwfc.ModifiableFlags |= ModifiableFlags.InnerControl; // only sub member access
                    _Controls.Add(inscwfc);
                }
                _stack.Push(new MemberDescriptor(idname, _Controls[idname]));
                return;
            }
            // test for undefined local variable 
            if (expression.TargetObject is LocalVariableExpression)
            {
                throw new NonEvaluatableExpressionException($"Operation on local variable {target.Name} not supported by parser", true);
            }

            // if not field descritor
            _stack.Push(new MemberFieldDescriptor(target.Name, fieldname, target.Value));
        }

        /// <summary>
        /// Handles AddRange on a member such as panel1.Controls. When the argument evaluates to a
        /// control array, each control becomes a child of the target in array order. Otherwise the
        /// items are treated as a localizable string list. Only MemberFieldDescriptor targets are
        /// processed, and the finally block always clears _calledFromAddRange.
        /// </summary>
        private void HandleAddRange(MethodCallExpression expression, MemberDescriptor target)
        {
            try
            {
                //Handled differently because can set order of controls inside parent
                _calledFromAddRange = true;
                var tm = target as MemberFieldDescriptor;
                // not mentioned just now
                if (tm == null)
                    return;
                VisitArguments(expression.Arguments);
                // anticipated normal way
                Object args = PopStackObject();
                WFControl[] controls = args as WFControl[];
                if (controls == null)
                {
                    LocalVarDescriptor lvd = args as LocalVarDescriptor;
                    if (lvd == null)
                    {
                        // check if encapsulated inner ExpressionList exists
                        var outerlist = expression.Arguments;
                        if (outerlist.Count == 1)
                        {
                            if (outerlist[0].NodeType == NodeType.MethodCallExpression)
                            {
                                var mce = outerlist[0] as MethodCallExpression;
                                if (mce.Arguments.Count >= 1) //mce.Arguments should be only one object (like ToObjecArray)
                                {
                                    VisitArguments(mce.Arguments);
                                    args = PopStackObject();
                                    lvd = args as LocalVarDescriptor;
                                }
                            }
                        }
                    }
                    if (lvd != null) 
                        controls = lvd.Value as WFControl[];
                }
                if (controls != null)
                {
                    // get order of controls and define parent
                    for (int c = 0; c < controls.Count(); c++)
                    {
                        if (controls[c] != null)
                        {
                            // Each child gets its array index as its order under the target. For
                            // example, [button1, label1] gives button1 index 0 and Order 1, and
                            // label1 index 1 and Order 2.
                            _ChildToParent.Add(controls[c].ID, target.Name, c, RelationDefinedBy.AddMethod);
                            // UserControls set always order to 0 so therr suchilds get all order 0 but they dont care....
                            switch (controls[c].ControlType)
                            { 
                                case ControlType.Normal:
                                case ControlType.TabControl:
                                case ControlType.TabPage:
                                    controls[c].Order = (c + 1);
                                    break;
                            }
                        }
                    }
                }
                // no control table RUN_CODE without assignment???
                else
                {
                    if (target is FieldDescriptor && target.Name.Equals("$this"))
                        throw new NonEvaluatableExpressionException("AddRange on this or base not supported", true);
                    if (ApplyResourcesFound)
                        return; // Already cover this case using ApplyResources - no claim for other processing
                    // handle translateable string arrays
                    var mthcall = _MetadataTokenContainer.GetData(expression.Token) as MethodCallMetadata;
                    var typedec = _MetadataTokenContainer.GetData(mthcall.TypeToken) as TypeMetadata;
                    var type = DotNetHelper.GetDotNetType(typedec.AssemblyFullName, typedec.DeclaringType);
                    if (type == null)
                        return; // not found does not matter!
                    // When the declaring type does not report the field as an item collection,
                    // localizability is checked on its base type instead.
                    if (!type.IsItemObjectCollection(tm.FieldName))
                        type = type.GetBaseType();
                    var localizable = DotNetHelper.IsLocalizableProperty(type, tm.FieldName);
                    if (!localizable.HasValue)
                    {
                        var fullname = typedec.DeclaringType + ", " + typedec.AssemblyFullName;
                        GlobalParseData.Singleton().ParseInfos.AddMissingReference(fullname, ResolvingFlags.Unresolved);
                    }
                    else if (localizable.Value)
                    {
                        var inner = tm.Value as WFControl;
                        int arraylen = DotNetHelper.GetObjectToObjectArrayLength(args);
                        for (int c = 0; c < arraylen; c++)
                        {
                            var val = DotNetHelper.GetObjectToObjectArrayItem(args, c);
                            // we assume that first is mames as original value
                            var propname = (c == 0) ? tm.FieldName : tm.FieldName + c.ToString();
                            if (val != null)
                            {
                                string proptype = DotNetHelper.GetObjectTypeAssemblyQualifiedName(val);
                                inner.AddResourceProperty(propname, proptype, val, addbyaddrange: true);
                            }
                        }
                    }
                   
                }
            }
            finally
            {
                _calledFromAddRange = false;
            }
        }

        /// <summary>
        /// Records one parent link from Add with order -1. The child is a control field's ID or a
        /// member field's path, and other argument kinds record nothing. For a member-field target
        /// with a dotted path such as "inner.Controls", the parent becomes "inner". Without a dot,
        /// the target's Name is used.
        /// </summary>
        private void HandleAdd(MethodCallExpression expression, MemberDescriptor target)
        {
            VisitArguments(expression.Arguments);
            Object args = PopStackObject();
            string childid = null;
            if (args is FieldDescriptor)
            {
                var childControl = (((args as MemberDescriptor)?.Value) as WFControl);
                if (childControl == null)
                    System.Windows.Forms.MessageBox.Show("Achtung");
                childid = childControl.ID;
            }
            else if (args is MemberFieldDescriptor)
            {
                childid = (args as MemberFieldDescriptor).FieldName;
            }
            string parentid = target.Name;
            if (target is MemberFieldDescriptor)
            {
                var tm = target as MemberFieldDescriptor;
                int lastdot = tm.FieldName.LastIndexOf('.');
                if (lastdot >= 0)
                {
                    //parent obsfuscated member
                    parentid = tm.FieldName.Substring(0, lastdot);
                }
            }
            if (childid != null)
                _ChildToParent.Add(childid, parentid, -1, RelationDefinedBy.AddMethod);
        }

        /// <summary>
        /// Dispatches every method call. Per-call resource state is reset, and the target, if any,
        /// is evaluated and popped. Then the first matching case runs: a resource manager read,
        /// reflective execution, a getter, a setter, AddRange, or Add. Calls matching none of them
        /// are skipped without pushing anything. Parser errors are recorded and rethrown.
        /// </summary>
        protected override void Visit(MethodCallExpression expression)
        {
            try
            {
                StringdEcryption = false;
                _CurrentControlName = null;
                _OriginalResourceID = null;
                var methodcallmeta = _MetadataTokenContainer.GetData(expression.Token) as MethodCallMetadata;
                var methodtypemeta = _MetadataTokenContainer.GetData(methodcallmeta.TypeToken) as TypeMetadata;
                string methodname = methodcallmeta.MethodName;
                MemberDescriptor target = null;
                if (expression.TargetObject != null)
                {
                    Visit(expression.TargetObject);
                    if (_stack.Count == 0)
                        throw new NonEvaluatableExpressionException("Invalid target object", true);
                    target = PopStackObject() as MemberDescriptor;
                    // A ComponentResourceManager call may reach here without a usable target and
                    // still proceed, because ApplyResources takes its object from the arguments.
                    if (target == null || target.Value is InvalidObject)
                    {
                        // new Resource from ComponentResourceManager test where the target comes not through
                        if (!methodtypemeta.DeclaringType.Equals("System.ComponentModel.ComponentResourceManager"))
                            throw new NonEvaluatableExpressionException("Invalid target object", true);
                    }
                }
                if (methodtypemeta.DeclaringType.Equals("System.Resources.ResourceManager"))
                {
                    HandleDotNet1XResourceReading(expression);
                    GlobalParseData.Singleton().ParseInfos.SetResourceReaderScheme(ResourceReaderScheme.Framework1X);
                    ResourceReaderScheme = ResourceReaderScheme.Framework1X;
                    return;
                }
                if (methodtypemeta.DeclaringType.Equals("System.ComponentModel.ComponentResourceManager"))
                {
                    HandleDotNet2XResourceReading(expression);
                    GlobalParseData.Singleton().ParseInfos.SetResourceReaderScheme(ResourceReaderScheme.Framework2X);
                    ResourceReaderScheme = ResourceReaderScheme.Framework2X;
                    if (StringdEcryption && (_CurrentControlName != null))
                    {
                        expression.Issue = "Strings in method are obfuscated. Name of control is: " + _CurrentControlName;
                        GlobalParseData.Singleton().ParseInfos.SetObfuscationLevel(ObfuscationLevel.StringConstants);
                    }
                    return;
                }
                // Static calls, and any call nested inside arguments, are executed for their value
                // unless their target is a control field or this, which continue to getter and
                // setter handling.
                if (expression.TargetObject == null || _runcode > 0)
                {
                    if (!((target is FieldDescriptor) || (target is ThisDescriptor)))
                    {
                        try
                        {
                            _rightsideofexpression = true;
                            HandleRunCode(expression, target);
                        }
                        finally
                        {
                            _rightsideofexpression = false;
                        }
                        return;
                    }
                    // else be careful - could handleget and set
                }
                // assumption iso Part - can be replaced by some rather construction stage
                if (!_BeginInitOrSuspendLayoutSeen)
                {
                    if ((methodname.Equals("BeginInit")) || (methodname.Equals("SuspendLayout")))
                        _BeginInitOrSuspendLayoutSeen = true;
                }
                // handle getter
                if (methodname.StartsWith("get_"))
                {
                    // The "get_" and "set_" prefixes are four characters long. For example,
                    // "set_Text" gives the property name "Text".
                    HandleGetter(expression, target, methodname.Substring(4));
                    return;
                }
                // handle setter
                if ((expression.TargetObject != null) && methodname.StartsWith("set_") && methodcallmeta.Parameters.Count() == 1)
                {
                    HandleSetter(expression, target, methodname.Substring(4));
                    return;
                }
                // handle add object resp. addrange object array
                if (methodname.Equals("AddRange"))
                {
                    HandleAddRange(expression, target);
                    return;
                }
                if (methodname.Equals("Add"))
                {
                    HandleAdd(expression, target);
                    var ret = _MetadataTokenContainer.GetData(methodcallmeta.ReturnTypeToken) as TypeMetadata;
                    // push an invalid result on stack - only the error type is important - maybe optimizable
                    if (!ret.DeclaringType.Equals("System.Void"))
                        _stack.Push(new InvalidExpression("Method not found"));
                }
            }
            catch (ParserException ex)
            {
                Errors.Add(ex.Reason);
                throw;
            }
        }

        /// <summary>
        /// Wraps the literal value in an IDotNetObject, so that later code can read and change it
        /// through that interface.
        /// </summary>
        protected override void Visit(LiteralExpression expression)
        {
            IDotNetObject obj = DotNetHelper.CreateObject(expression.Value);
            _stack.Push(obj);
        }

        /// <summary>
        /// True only for a constructor with exactly one argument that is a field named
        /// "components".
        /// </summary>
        private bool NewObjectExpressionHasComponentAsParameter(NewObjectExpression oe)
        {
            if (oe.Arguments.Count != 1)
                return false;
            var fre = oe.Arguments[0] as FieldReferenceExpression;
            if (fre == null)
                return false;
            return fre.Name.Equals("components");
        }

        /// <summary>
        /// True only for a ResourceManager.GetString call. It is used to leave string arrays built
        /// from resource reads unevaluated.
        /// </summary>
        private bool CheckInitExpressionIsGetString(Expression expression)
        {
            var mce = expression as MethodCallExpression;
            if (mce == null)
                return false;
            var mcm = _MetadataTokenContainer.GetData(mce.Token) as MethodCallMetadata;
            var tm = _MetadataTokenContainer.GetData(mcm.TypeToken) as TypeMetadata;
            if (mcm.MethodName.Equals("GetString") && tm.DeclaringType.Equals("System.Resources.ResourceManager"))
                return true;
            return false;
        }

        /// <summary>
        /// Builds an array and pushes it. A control in the initializers makes the element type
        /// WFControl, so that AddRange can read the result as WFControl[]. Otherwise the declared
        /// element type is used: a real array outside .NET Core, and a helper-created array object
        /// on .NET Core.
        /// </summary>
        protected override void Visit(NewArrayExpression expression)
        {
            var tm = _MetadataTokenContainer.GetData(expression.ElementTypeToken) as TypeMetadata;
            var assemblyfullname = tm.AssemblyFullName;
            var declaringtype = tm.DeclaringType;
            bool forceddeclaringtype = false;
            Type netcoretype = null;
            var dnt = DotNetHelper.GetDotNetType(assemblyfullname, declaringtype);
            if (expression.Initializer.Count > 0)
            {
                var initexpr = expression.Initializer[0];
                // currently not used!
                if (initexpr as FunctionReferenceExpression !=null)
                {
                    throw new NonEvaluatableExpressionException("FunctionReferenceExpression", true);
                }
                // here where hacking has taken place
                if (declaringtype.Equals("System.String") && CheckInitExpressionIsGetString(initexpr))
                {
                    forceddeclaringtype = true;
                }
                if (!forceddeclaringtype)
                {
                    // The first initializer is evaluated once as a probe and its result discarded.
                    // A control result switches the element type to WFControl before any array is
                    // built.
                    this.Visit(initexpr);
                    var idobj = PopStackObject() as MemberDescriptor;
                    if (idobj != null && (idobj.Value is WFControl))
                        netcoretype = typeof(WFControl);
                }
            }
            if (netcoretype == null)
            {
                if (dnt == null)
                {
                    var fullname = declaringtype + ", " + assemblyfullname;
                    GlobalParseData.Singleton().ParseInfos.AddMissingReference(fullname, ResolvingFlags.Unresolved);
                    throw new NonEvaluatableExpressionException("Could not resolve Type " + fullname, true);
                }
                else
                {
                    if (!DotNetHelper.IsCore)
                        netcoretype = (dnt as DotNetType).GetTypeValue();
                }
            }
            bool rebuildarray;
            do
            {
                rebuildarray = false;
                // The dimension is evaluated again on every rebuild, because each pass pops its
                // own value.
                Visit(expression.Dimension);
                Object r = PopStackObject();
                System.Array arrayobj = null;
                IDotNetObject idnobj = null;
                // DotNetType cannot hold type[] because we do not know it
                int dim = DotNetHelper.GetObjectToInt(r);
                if (netcoretype != null)
                {
                    arrayobj = System.Array.CreateInstance(netcoretype, dim); //not optimal in .Net core!
                    _stack.Push(arrayobj);
                }
                else
                {
                    idnobj = DotNetHelper.CreateArrayInstance(dnt, dim);
                    _stack.Push(idnobj);
                }
                // if handling is hacked anyway then no need to treat initializers
                if (forceddeclaringtype)
                    return;
                for (int c = 0; c < expression.Initializer.Count; c++)
                {
                    Expression initializer = expression.Initializer[c];
                    Visit(initializer);
                    Object value = PopStackObject();
                    if (value is MemberDescriptor)
                        value = (value as MemberDescriptor).Value;
                    // A control met after a non-control start forces one rebuild with WFControl
                    // elements. After that the types match, so the loop runs at most twice.
                    if (value is WFControl)
                    {
                        if (netcoretype != typeof(WFControl))
                        {
                            netcoretype = typeof(WFControl);
                            PopStackObject(); // discard the array built with the wrong element type
                            rebuildarray = true;
                            break;
                        }
                    }
                    try
                    {
                        // Exceptions from storing an element are swallowed, so an incompatible
                        // value leaves that slot at its default.
                        if (arrayobj != null)
                            arrayobj.SetValue(value, c);
                        else
                        {
                            var dno = value as IDotNetObject;
                            DotNetHelper.SetArrayValue(idnobj, dno, c);
                        }
                    }
                    catch (Exception)
                    {
                        //@ test hack to avoid typecast exceptions!
                    }
                }
            } while (rebuildarray);
        }

        /// <summary>
        /// Every binary operation aborts the evaluation of the enclosing statement.
        /// </summary>
        protected override void Visit(BinaryOperationExpression expression)
        {
            //werde alle Mathematischen Instructionsdurchziehen (auch für die Zukunft!)
            throw new NonEvaluatableExpressionException("Operation " + expression.Instruction + " not supported", true);
        }

        /// <summary>
        /// Virtual hook used by Visit(NewObjectExpression), so that derived visitors can change how
        /// objects are instantiated.
        /// </summary>
        protected virtual IDotNetBasicObject CreateObjectInstance(IDotNetType type, Object[] args)
        {
            return BaseVisitor.CreateObject(type, args);
        }

        /// <summary>
        /// Discards the top value. On an empty stack this does nothing.
        /// </summary>
        protected override void Visit(PopStatement expression)
        {
            //hinunterschlucken
            PopStackObject();
        }
    }
}
#endregion
