/*
 * Evaluates a statement tree by running it against a live form component, creating objects and
 * calling methods through IDotNetType wrappers. Each visitor leaves its result on a shared stack,
 * and visitors that need operands pop them. Field and local references are pushed as descriptors
 * naming a slot; these are resolved against name-keyed dictionaries when popped or when an
 * assignment stores into them. Until a BeginInit or SuspendLayout style call is seen, one-argument
 * setters on the form are recorded as fields instead of being called. Execute must supply the
 * token container before any node is visited, and failures surface as
 * NonEvaluatableExpressionException or UnInitializedComponentException.
 */
using DraviRia.Ast;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ReflectionHelper;
using DotNetCoreSupport.Common;
using System.Collections;

namespace DraviRia
{
    public class CodeExecutionVisitor : BaseVisitor
    {
        /// <summary>
        /// The operand stack holds IDotNet objects, field and local descriptors,
        /// ArrayIndexDescriptor instances and raw values, all mixed together.
        /// </summary>
        protected Stack<Object> Stack = new Stack<object>();
        private MetadataTokenContainer _MetadataTokenContainer;
        IDotNetComponent Form;

        /// <summary>
        /// Metadata of the type most recently instantiated by the NewObjectExpression visitor.
        /// </summary>
        protected TypeMetadata _CurTypeMetaData = null;
        /// <summary>
        /// Name and object of the last thing assigned or named by a call, kept for subclasses and
        /// callers to read after a statement runs.
        /// </summary>
        protected string _ComponentResourceName;
        protected object _ComponentResource;
        
        /// <summary>
        /// Both dictionaries are keyed by name, and a value of null means the slot exists but holds
        /// nothing.
        /// </summary>
        Dictionary<string, Object> _fields;
        Dictionary<string, Object> _locals;

        public CodeExecutionVisitor(IDotNetComponent form )
        {
            Form          = form;
            _fields       = new Dictionary<string, object>();
            _locals       = new Dictionary<string, object>();
            _CurTypeMetaData = null;
        }


        /// <summary>
        /// The container is stored before the walk because almost every visitor resolves its tokens
        /// through it.
        /// </summary>
        public void Execute( BlockStatement block, MetadataTokenContainer mtc )
        {
            _MetadataTokenContainer = mtc;
            Visit( block );
        }


        void Push( IDotNetBase obj )
        {
            Stack.Push( obj );
        }

        void Push( MemberDescriptor obj )
        {
            Stack.Push( obj );
        }

        /// <summary>
        /// Accepts any value, and is used where the result is a raw value, a null or an
        /// ArrayIndexDescriptor rather than a typed IDotNet object.
        /// </summary>
        void PushDeprec( object obj )
        {
            Stack.Push( obj );
        }


        #region Visitors

        protected override void Visit( ThisReferenceExpression expression )
        {
            // The form supplied to the constructor stands for "this".
            Push( Form );
        }


        /// <summary>
        /// TargetObject is ignored, and every field is looked up in _fields by name only. An
        /// unknown field is pushed with a null value and is not added to the dictionary.
        /// </summary>
        protected override void Visit( FieldReferenceExpression expression )
        {
            if (_fields.ContainsKey(expression.Name))
            {
                Push(new FieldDescriptor(expression.Name, _fields[expression.Name]));
            }
            else
            {
                Push(new FieldDescriptor(expression.Name, null));
            }
            
        }


        /// <summary>
        /// This pops the evaluated value and reads a public property with the field's name through
        /// reflection on the value's CLR type. It pushes null when the value is null or no such
        /// property exists.
        /// </summary>
        protected override void Visit( LoadFieldAddressExpression expression )
        {
            Visit( expression.Value );
            Type type = null;
            PropertyInfo prop = null;
            object result = null;

            DotNetLog.Check("TODO# LoadFieldAddressExpression");
            object arg = Stack.Pop();
            if( arg != null )
            {
                type = arg.GetType();
            }
            if( type != null )
            {
                prop = type.GetProperty( expression.Name );
            }
            if( prop != null )
            {
                result = prop.GetValue( arg, null );
            }
            PushDeprec( result );
        }


        /// <summary>
        /// The first mention of a local adds it to _locals with a null value, so later lookups by
        /// name find it.
        /// </summary>
        protected override void Visit( LocalVariableExpression expression )
        {
            VariableMetadata varm = _MetadataTokenContainer.GetData( expression.LocalVarToken ) as VariableMetadata;
            if( _locals.ContainsKey( varm.Name ) )
            {
                Push( new LocalVarDescriptor( varm.Name, _locals[varm.Name] ) );
            }
            else
            {
                _locals[varm.Name] = null;
                Push( new LocalVarDescriptor( varm.Name, null ) );
            }
        }


        /// <summary>
        /// Add cannot meet a duplicate key here because the key was checked just above.
        /// </summary>
        protected override void Visit( LocalVariableReferenceExpression expression )
        {
            VariableMetadata varm = _MetadataTokenContainer.GetData( expression.LocalVarToken ) as VariableMetadata;
            if( _locals.ContainsKey( varm.Name ) )
            {
                Push( new LocalVarDescriptor( varm.Name, _locals[varm.Name] ) );
            }
            else
            {
                _locals.Add( varm.Name, null );
                Push( new LocalVarDescriptor( varm.Name, null ) );
            }
        }

        protected override void Visit( TypeOfExpression expression )
        {
            // A zero token, or a type that cannot be resolved, falls through to the fixed
            // QUAROVIOPanel type, so a value is pushed in every case.
            if (expression.TypeDefinitionToken != 0) {
                TypeMetadata tm = _MetadataTokenContainer.GetData(expression.TypeDefinitionToken) as TypeMetadata;
                var type = DotNetHelper.GetDotNetType(tm.AssemblyFullName, tm.DeclaringType);
                if (type != null)
                {
                    Push(type);
                    return;
                }
            }

            IDotNetType typeofobj = DotNetHelper.GetDotNetType(DotNetCoreSupportSpecialType.QUAROVIOPanel);
            Push(typeofobj);
        }


        protected override void Visit( NewObjectExpression expression )
        {
            Visit( expression, false );
        }

        /// <summary>
        /// Only a literal argument is handled, and its raw value is pushed without the
        /// IDotNetObject wrapping the literal visitor applies. Any other argument leaves the stack
        /// unchanged.
        /// </summary>
        protected override void Visit(ConversionExpression expression)
        {
            if (expression.Argument is LiteralExpression)
            {
                PushDeprec((expression.Argument as LiteralExpression).Value);
            }
        }

        protected virtual void Visit( NewObjectExpression expression, bool runningFromDesinger )
        {
            // Visiting the arguments pushes them, and popping fills arr from the top of the stack,
            // so arr[0] receives the value pushed last.
            Visit( expression.Arguments );
            object[] arr = new object[expression.Arguments.Count];
            IDotNetType type = null;
            IDotNetBasicObject newInstance;

            for( int x = 0; x < arr.Length; x++ )
            {
                arr[x] = PopInnerObject();
            }

            _CurTypeMetaData = _MetadataTokenContainer.GetData( expression.ObjectToken ) as TypeMetadata;

            type = null;
            // The designer path resolves by one "Type, Assembly" string and swallows any
            // exception, leaving type null. The other path passes assembly and type names
            // separately.
            if (runningFromDesinger) {
                try { type = DotNetHelper.GetDotNetType(_CurTypeMetaData.DeclaringType + ", " + _CurTypeMetaData.AssemblyFullName); } 
                catch { }
            } else {
                type = DotNetHelper.GetDotNetType(_CurTypeMetaData.AssemblyFullName, _CurTypeMetaData.DeclaringType);
            }


            // An unresolvable non-control type is an error. An unresolvable control type is
            // replaced by the Panel special type, and its constructor arguments are dropped.
            if (type == null) {
                if (!_CurTypeMetaData.IsControlType) {
                    throw new NonEvaluatableExpressionException( "Could not resolve property type " + _CurTypeMetaData.DeclaringType + ", " + _CurTypeMetaData.AssemblyFullName, true );
                } else {
                    type = DotNetHelper.GetDotNetType(DotNetCoreSupportSpecialType.Panel);
                    arr = new object[0];
                }
            }

            newInstance = CreateObjectInstance(type, arr, _CurTypeMetaData.IsControlType);
            if (newInstance == null) {
                throw new NonEvaluatableExpressionException("Could not resolve property type " + type.GetAssemblyQualifiedName(), true);
            }

            Push(newInstance);
        }

        /// <summary>
        /// An empty stack yields null because the InvalidOperationException is swallowed. A field
        /// descriptor gives the value it captured when pushed. A local descriptor is read again
        /// from _locals, so it gives the current value even if the local changed after the push.
        /// </summary>
        object PopInnerObject()
        {
            object ret = null;
            try {
                ret = Stack.Pop();
            } catch (Exception) {

            }
            if (ret is FieldDescriptor)
            {
                return ( ret as FieldDescriptor ).Value;
            }
            else if( ret is LocalVarDescriptor )
            {
                LocalVarDescriptor lv = (ret as LocalVarDescriptor);
                return _locals[lv.Name];
            }
            return ret;
        }

        protected override void Visit( MethodCallExpression expression )
        {
            MethodCallMetadata mcm = _MetadataTokenContainer.GetData( expression.Token ) as MethodCallMetadata;
            TypeMetadata tm        = _MetadataTokenContainer.GetData( mcm.TypeToken ) as TypeMetadata;
            string asmname         = tm.AssemblyFullName;
            string typename        = tm.DeclaringType;
            string methodname      = mcm.MethodName;
            object target          = null;

            // The flag only goes from false to true. It is set by BeginInit or SuspendLayout, or
            // by a call whose target is itself a call and whose single argument is also a call.
            if (!_BeginInitOrSuspendLayoutSeen)
            {
                if (methodname.Equals("BeginInit") || methodname.Equals("SuspendLayout"))
                {
                    _BeginInitOrSuspendLayoutSeen = true;
                }
                if ((expression.TargetObject is MethodCallExpression)
                    && expression.Arguments.Count == 1
                    && expression.Arguments[0] is MethodCallExpression)
                {
                    _BeginInitOrSuspendLayoutSeen = true;
                }
            }

            // With nothing on the stack, the target stays null and the call is treated as static.
            if (expression.TargetObject != null)
            {
               Visit( expression.TargetObject ); //Push the Object on the Stack
               if (Stack.Count > 0)
               {
                  target = Stack.Pop();
               }
            }

            IDotNetType type = null;
            // Resolution failures are swallowed here; a null type is dealt with after the target
            // is known.
            try
            {
                type = DotNetHelper.GetDotNetType( asmname, typename );
            }
            catch
            {

            }


            // Descriptor targets are replaced by their stored values, and a field that was never
            // assigned cannot be called on.
            if (target is FieldDescriptor)
            {
                FieldDescriptor t = target as FieldDescriptor;
                if( !_fields.ContainsKey( t.Name ) )
                {
                    throw new NonEvaluatableExpressionException("Field not found. Unresolved base class?", true);
                }
                target = _fields[t.Name];
            }
            else if( target is LocalVarDescriptor )
            {
                LocalVarDescriptor t = target as LocalVarDescriptor;
                if( !_locals.ContainsKey( t.Name ) )
                {
                    throw new NonEvaluatableExpressionException("target of method call cannot be null", true);
                }
                target = _locals[t.Name];
            }

            // Any non-null target must be an IDotNetBasicObject. A type that could not be resolved
            // by name is taken from the target itself, but only when the target derives from a
            // control.
            IDotNetBasicObject io = target as IDotNetBasicObject;
            if (target != null && io == null) {
                throw new NonEvaluatableExpressionException("expecting DotNetObject " + tm.DeclaringType + ", " + tm.AssemblyFullName, true);
            }
            if (type == null) {
                if (target == null || !io.GetTypeIsDerivedFromControl()) {
                    throw new NonEvaluatableExpressionException("Could not resolve type for call" + tm.DeclaringType + ", " + tm.AssemblyFullName, true);
                }
                type = io.GetObjectType();
            }


            // Cleared on every call, so after the call it names only something set by this call.
            _ComponentResourceName = null;
            if ( target != null )
            {
                // Before the flag is set, a one-argument set_X call on a target where
                // GetFormIsAssignableFromObject is true is not executed. The value is stored as
                // _fields["X"] and recorded as the component resource. For example, set_Foo(v)
                // stores v under "Foo" and returns.
                if (methodname.StartsWith("set_") && io.GetFormIsAssignableFromObject() && expression.Arguments.Count == 1)
                {
                    string name = methodname.Substring(4);
                    
                    if (!_BeginInitOrSuspendLayoutSeen)
                    {
                        Visit(expression.Arguments);
                        object obj = PopInnerObject();
                        _fields[name] = obj;
                        _ComponentResourceName = name;
                        _ComponentResource = obj;
                        return;
                    }
                }
                else if (methodname.StartsWith("get_") && io.GetFormIsAssignableFromObject() && expression.Arguments.Count == 0)
                {
                    string name = methodname.Substring(4);
                    if (_fields.ContainsKey(name))
                    {
                        PushDeprec(_fields[name]);
                        return;
                    }
                }
            }


            IDotNetType[] types;
            try {
                // A NonEvaluatableExpressionException from parameter resolution passes through,
                // and any other failure is wrapped in one.
                types = GetParameterTypes( mcm.Parameters );
            } catch( NonEvaluatableExpressionException e ) {
                throw e;
            } catch {
                throw new NonEvaluatableExpressionException( "Could not resolve parameter types for call", true );
            }


          
            // Each argument is popped and unwrapped. An object whose type name is
            // ObjectNotFoundInResources raises an exception created with false as its second
            // argument. A string and object pair records its key as the resource name, with the
            // target as the resource object, and passes only the pair's value on.
            Visit( expression.Arguments );
            object[] args = new object[expression.Arguments.Count];
            for( int x = 0; x < args.Length; x++ )
            {
                Object obj = PopInnerObject();
                if (obj != null) {
                    var phobj = obj as IDotNetObject;
                    if (phobj != null) {
                        if (phobj.GetTypeName().Equals("ObjectNotFoundInResources")) {
                            throw new NonEvaluatableExpressionException("Resource data not found in resources. " + phobj.GetToString(), false);
                        }

                        string fieldname = phobj.GetStringObjectPairKeyIfAny();
                        if (fieldname != null) {
                            _ComponentResource = target;
                            _ComponentResourceName = fieldname;
                            obj = phobj.GetStringObjectPairValueIfAny();
                        }
                    }
                }

                FieldDescriptor fd = obj as FieldDescriptor;
                if (fd != null)
                {
                    obj = _fields[fd.Name];
                }
                args[x] = obj;
            }

            // If the result carries an error, it is raised as UnInitializedComponentException with
            // that error's message.
            DotNetObjectCallResult dnretobj = type.CallMethod(io, typename, methodname, types, args);

            //if the call is ok but have no return value then 
            //Result member IDotNetObject contain a DotNetCoreSupport.ErrorObject
            if ( dnretobj.Result.IsError() )
            {
                throw new UnInitializedComponentException( (dnretobj.Result.Error).Message);
            }

            // When the call sets a name, the first argument's string form becomes the resource
            // name for the target.
            if ( dnretobj.IsSetName) {
                _ComponentResource = target;
                var o = args[0] as IDotNetObject;
                _ComponentResourceName = o.GetToString();
            }

            // The result is pushed only when SaveRet is set, so calls without a saved result leave
            // the stack as it was before the call.
            if ( dnretobj.SaveRet )
            {
                Push( dnretobj.Result.Data );
            }
        }

        /// <summary>
        /// Produces one IDotNetType per parameter token, in order. A null result is thrown inside
        /// the try and caught there, and every failure ends as the same exception naming the
        /// parameter type.
        /// </summary>
        IDotNetType[] GetParameterTypes( uint[] paras )
        {
            IDotNetType[] types = new IDotNetType[paras.Count()];

            for( int x = 0; x < paras.Count(); x++ ) 
            {
                TypeMetadata arg = _MetadataTokenContainer.GetData( paras[x] ) as TypeMetadata;
                string asmname   = arg.AssemblyFullName;
                string typename  = arg.DeclaringType;

                try {
                   types[x] = DotNetHelper.GetDotNetType(asmname, typename);
                   if (types[x] == null) {
                      throw new NonEvaluatableExpressionException("Could not resolve type for parameter: " + typename, true);
                   }
                } catch {
                   throw new NonEvaluatableExpressionException( "Could not resolve type for parameter: " + typename, true);
                }
            }
            return types;
        }


        protected override void Visit( LiteralExpression expression )
        {
            // Literal values are wrapped into IDotNetObject instances before being pushed.
            IDotNetObject type_obj = DotNetHelper.CreateObject(expression.Value);
            Push(type_obj);
        }

       
        /// <summary>
        /// The target is visited before the value, so the value is on top of the stack. arg1 is the
        /// value and arg2 is the target. For x = 5, the stack holds a LocalVarDescriptor for x and
        /// then the wrapped 5; the pops give the 5 and then the descriptor, and _locals["x"]
        /// receives the 5.
        /// </summary>
        protected override void Visit( AssignExpression expression )
        {
            Visit( expression.Target );
            Visit( expression.Value );
            if( expression.Value.NodeType == NodeType.InvalidExpression ) {
                throw new NonEvaluatableExpressionException( "Invalid expression for the assignment", true );
            }
            object arg1 = null;
            object arg2 = null;
            // A failed pop is swallowed, leaving the remaining argument null.
            try {
                arg1 = Stack.Pop();
                arg2 = Stack.Pop();
            } catch (Exception ){

            }
            // A value that is itself a descriptor is replaced by that slot's current contents.
            if( arg1 is FieldDescriptor ) {
                arg1 = _fields[( arg1 as FieldDescriptor ).Name];
            } else if( arg1 is LocalVarDescriptor ) {
                arg1 = _locals[( arg1 as LocalVarDescriptor ).Name];
            }

            // The kind of target decides where the value is stored: a field, a local or an array
            // slot. Any other target stores nothing.
            if( arg2 is FieldDescriptor ) {
                FieldDescriptor fd = arg2 as FieldDescriptor;
                _fields[fd.Name] = arg1;
                _ComponentResourceName = fd.Name;
            } else if( arg2 is LocalVarDescriptor ) {
                LocalVarDescriptor arg2lvd = ( arg2 as LocalVarDescriptor );
                _locals[arg2lvd.Name] = arg1;
                _ComponentResourceName = arg2lvd.Name;
            } else if( arg2 is ArrayIndexDescriptor ) {
                ArrayIndexDescriptor arg2aid = ( arg2 as ArrayIndexDescriptor);
                SetArrayValue(arg2aid, arg1);
            }

            // The value is recorded as the component resource whatever the target kind was.
            _ComponentResource = arg1;
        }

        /// <summary>
        /// The array is taken from a local descriptor's captured Value, or is used directly. Both
        /// the array and the value must be IDotNetObject; otherwise an error is logged and nothing
        /// is stored. A non-empty error string from the store is raised as an exception.
        /// </summary>
        private void SetArrayValue(ArrayIndexDescriptor aid, object value)
        {

            object obj;
            LocalVarDescriptor lvd = (aid.Array as LocalVarDescriptor);
            if (lvd != null)
            {
                obj = lvd.Value;
            } else
            {
                obj = aid.Array;
            }

            IDotNetObject array = obj as IDotNetObject;
            if (array != null)
            {
                IDotNetObject dotNetValue = value as IDotNetObject;
                if (dotNetValue != null)
                {
                    var error = DotNetHelper.SetArrayValueEx(array, dotNetValue, aid.Index);
                    
                    if (!String.IsNullOrEmpty(error)) {
                        throw new NonEvaluatableExpressionException(error,true);
                    }
                }
                else {
                    DotNetLog.Error("expecting IDotNetObject value " + (value != null ? value.ToString() : null), true);
                    return;
                }
            }
            else
            {
                DotNetLog.Error("expecting IDotNetObject arr " + (obj != null ? obj.ToString() : null), true);
            }
        }


        protected override void Visit( ArrayIndexExpression expression )
        {
            base.Visit( expression );//Only 1-dim arrays for now.
            // The index is popped first, so the base visit is expected to leave the array below
            // the index on the stack. The resulting descriptor is consumed by the assignment
            // visitor.
            int index  = DotNetHelper.GetObjectToInt(Stack.Pop());
            Object arr = Stack.Pop();
            PushDeprec( new ArrayIndexDescriptor( arr, index ) );
        }

        protected override void Visit( NewArrayExpression expression )
        {
            // If the element type cannot be resolved, nothing is pushed at all, not even the
            // dimension.
            TypeMetadata arg = _MetadataTokenContainer.GetData(expression.ElementTypeToken) as TypeMetadata;
            string asmname = arg.AssemblyFullName;
            string typename = arg.DeclaringType;
            var type = DotNetHelper.GetDotNetType(asmname, typename);

            if (type == null) {
                return;
            }

            Visit( expression.Dimension );

            
            // The dimension's ".int" value supplies the array length through its X member.
            var lv = Stack.Pop();
            var dotnetintObj = DotNetHelper.GetObjectValue(lv, ".int", false);
            int dimSize = dotnetintObj.X;
            
            IDotNetObject newObject = DotNetHelper.CreateArrayInstance(type, dimSize);
            Push (newObject);

            // Each initializer is evaluated, popped, unwrapped from any string and object pair and
            // then from any member descriptor, and stored at index x. The array itself stays on
            // the stack as this visitor's result.
            for( int x = 0; x < expression.Initializer.Count; x++)
            {
                Expression e = expression.Initializer[x];
                Visit( e );
                Object arg2 = Stack.Pop();


                IDotNetObject arg2Id = arg2 as IDotNetObject;
                if (arg2Id != null) {
                    arg2 = arg2Id.GetStringObjectPairValueIfAny();
                }

                MemberDescriptor ae = arg2 as MemberDescriptor;
                if (ae != null)
                {
                    arg2 = ae.Value;
                }

                // A failure storing one element is swallowed, so that slot is left unset and the
                // loop continues. A value that is not IDotNetBase is logged and stored as null.
                try 
                {
                    var obSInst = arg2 as IDotNetBase;
                    if (obSInst == null && arg2 != null) {
                        DotNetLog.Error("Expecting IDotNetBase " + (arg2 != null ? arg2.ToString() : null), true);
                    }

                    DotNetHelper.SetArrayValue(newObject, obSInst, x);
                }
                catch( Exception  ) 
                {

                }
            }
        }

        /// <summary>
        /// If TypeProbe finds no match for the type and arguments, a non-control type yields null,
        /// which the caller turns into an exception. A control type is replaced by QUAROVIOPanel
        /// with no arguments, and that is what gets created.
        /// </summary>
        protected virtual IDotNetBasicObject CreateObjectInstance( IDotNetType type, object[] args, bool iscontrol )
        {
            bool found =  AppDomainTypeProber.TypeProbe(type, args);
            if (!found)
            {
                if (!iscontrol)
                {
                    return null;
                }
                else
                {
                    type = DotNetHelper.GetDotNetType(DotNetCoreSupportSpecialType.QUAROVIOPanel);
                    args = new object[0];
                }
            }

            return CreateObject(type, args);
        }

        #endregion
    }
}
