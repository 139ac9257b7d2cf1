using System;
using System.Collections.Generic;
using Mono.Collections.Generic;
using System.Windows.Forms;
using Mono.Cecil;
using Mono.Cecil.Cil;
using DraviRia.Ast;
using DraviRia.Idioms;

namespace DraviRia
{
    public class Decompiler
    {
        /// <summary>
        /// The method whose body is walked; its Variables list is indexed directly by the
        /// local-variable handlers.
        /// </summary>
        MethodDefinition _icMethod;

        public bool HasLdToken { get; private set; }

        /// <summary>
        /// Shared with every expression node built here, which receive it through their
        /// constructors.
        /// </summary>
        MetadataTokenContainer _MetadataTokenContainer = new MetadataTokenContainer();
        public MetadataTokenContainer MetadataTokenContainer { get { return _MetadataTokenContainer; } }

        /// <summary>
        /// Receives every node, both values and statements, and is drained into the returned block
        /// at the end, so anything left on it becomes part of the result.
        /// </summary>
        Stack<INode> _methodObjectsStack = new Stack<INode>();
        /// <summary>
        /// Mirrors only the IL evaluation stack: nodes go here only when pushed with virtualStack
        /// true, so assignments and void calls never appear on it.
        /// </summary>
        Stack<INode> _decompilerStack = new Stack<INode>();
        /// <summary>
        /// Maximum number of backward jumps allowed in one run before the walk is abandoned with an
        /// exception.
        /// </summary>
        const int LOOP_LIMIT = 100000;

        /// <summary>
        /// Counts every branch evaluated, whether unconditional or conditional and whether taken or
        /// not.
        /// </summary>
        public int BranchCount { get; private set; }

        public Decompiler(MethodDefinition ic)
        {
            _icMethod = ic;
        }

        /// <summary>
        /// Returns the method's instructions as a block whose order matches the order in which
        /// nodes were pushed, and throws NotSupportedException on an unhandled opcode, an unknown
        /// branch target or too many backward jumps.
        /// </summary>
        public BlockStatement Decompile()
        {
            _methodObjectsStack.Clear();
            _decompilerStack.Clear();
            HasLdToken = false;
            BranchCount = 0;

            // The index i is the program counter; branch handlers overwrite it, so this loop is
            // not a plain sequential scan.
            Collection<Instruction> codes = _icMethod.Body.Instructions;
            int lastOffset = 0;
            int sameOffsetLoops = 0;
            for (int i = 0; i < codes.Count; i++) {
                // A backward jump leaves i smaller than the previous index: a jump from index 10
                // to index 3 gives lastOffset 10 and i 3, so the counter goes up by one.
                if (lastOffset > i) {
                    sameOffsetLoops++;
                }
                lastOffset = i;
                Instruction instr = codes[i];
                OpCode code = instr.OpCode;
                if (sameOffsetLoops > LOOP_LIMIT) {
                    throw new NotSupportedException("Reached the loop limit during code analyzes. ILCode: " + instr.OpCode.Name + " at: " + i);
                }

                switch (code.Code) {
                    // These opcodes are passed through without touching either stack, so the value
                    // under them stays as it was.
                    case Code.Nop: // Do nothing
                    case Code.Ldind_I1:
                    case Code.Ldind_U1:
                    case Code.Ldind_U2:
                    case Code.Ldind_I4:
                    case Code.Ldind_R4:
                    case Code.Ldobj:
                    case Code.Isinst:
                    case Code.Unbox:
                    case Code.Box:
                    case Code.Unbox_Any:
                        break;
                    case Code.Ldarg_0:
                        Ldarg_0();
                        break;
                    case Code.Ldarg_1:
                    case Code.Ldarg_2:
                    case Code.Ldarg_3:
                    case Code.Ldarg:
                        Ldarg_1();
                        break;
                    case Code.Newobj:
                        NewObj(instr);
                        break;
                    case Code.Stfld:
                        Stfld(instr);
                        break;
                    case Code.Callvirt:
                    case Code.Call:
                        Call(instr);
                        break;
                    case Code.Ldtoken:
                        Ldtoken(instr);
                        break;
                    case Code.Stloc_0:
                        AssignLocalVariable(0);
                        break;
                    case Code.Stloc_1:
                        AssignLocalVariable(1);
                        break;
                    case Code.Stloc_2:
                        AssignLocalVariable(2);
                        break;
                    case Code.Stloc_3:
                        AssignLocalVariable(3);
                        break;
                    case Code.Stloc:
                        // Long and short forms carry the local as a VariableDefinition operand,
                        // whose Index selects it from the body's Variables.
                        AssignLocalVariable(((VariableDefinition)instr.Operand).Index);
                        break;
                    case Code.Stloc_S:
                        AssignLocalVariable(((VariableDefinition)instr.Operand).Index);
                        break;
                    case Code.Stobj: {
                            Stobj();
                            break;
                        }
                    case Code.Ldloc_0:
                        LoadLocalVariable(0);
                        break;
                    case Code.Ldloc_1:
                        LoadLocalVariable(1);
                        break;
                    case Code.Ldloc_2:
                        LoadLocalVariable(2);
                        break;
                    case Code.Ldloc_3:
                        LoadLocalVariable(3);
                        break;
                    case Code.Ldloc_S:
                        LoadLocalVariable(((VariableDefinition)instr.Operand).Index);
                        break;
                    case Code.Ldloc:
                        LoadLocalVariable(((VariableDefinition)instr.Operand).Index);
                        break;
                    case Code.Ldloca_S:
                    case Code.Ldloca: {
                            Ldloca(((VariableDefinition)instr.Operand).Index);
                            break;
                        }
                    case Code.Ldfld:
                        Ldfld(instr);
                        break;
                    case Code.Ldstr:
                        Ldstr(instr);
                        break;
                    case Code.Ldc_I4_0:
                        // Small integer constants are pushed as boxed int literals on both stacks,
                        // so ConditionalBranch can later read them as int.
                        Push(0, true);
                        break;
                    case Code.Ldc_I4_1:
                        Push(1, true);
                        break;
                    case Code.Ldc_I4_2:
                        Push(2, true);
                        break;
                    case Code.Ldc_I4_3:
                        Push(3, true);
                        break;
                    case Code.Ldc_I4_4:
                        Push(4, true);
                        break;
                    case Code.Ldc_I4_5:
                        Push(5, true);
                        break;
                    case Code.Ldc_I4_6:
                        Push(6, true);
                        break;
                    case Code.Ldc_I4_7:
                        Push(7, true);
                        break;
                    case Code.Ldc_I4_8:
                        Push(8, true);
                        break;
                    case Code.Ldnull:
                        PushNull(true);
                        break;
                    case Code.Ldc_I4_M1:
                        Push(-1, true);
                        break;
                    case Code.Ldc_R4:
                        Ldc_r4(instr);
                        break;
                    case Code.Ldc_I4:
                        Ldc_i4(instr);
                        break;
                    case Code.Ldc_R8:
                        Ldc_r8(instr);
                        break;
                    case Code.Ldc_I8:
                        Ldc_i8(instr);
                        break;
                    case Code.Ldc_I4_S:
                        Ldc_i4_s(instr);
                        break;
                    case Code.Ldftn:
                    case Code.Ldvirtftn:
                        Ldftn(instr);
                        break;
                    case Code.Ldflda:
                        Ldflda(instr);
                        break;
                    case Code.Ldelema:
                        Ldelema(instr);
                        break;
                    case Code.Castclass:
                        Castclass(instr);
                        break;
                    case Code.Ret:
                        Ret();
                        break;
                    case Code.Newarr:
                        Newarr(instr);
                        break;
                    case Code.Stelem_I:
                    case Code.Stelem_I1:
                    case Code.Stelem_I2:
                    case Code.Stelem_I4:
                    case Code.Stelem_I8:
                    case Code.Stelem_R4:
                    case Code.Stelem_R8:
                    case Code.Stelem_Ref:
                        ArrayStore();
                        break;
                    case Code.Initobj:
                    // If the top nodes of the two stacks differ in kind, the value being consumed
                    // is not the latest statement, so a PopStatement marker is recorded and only
                    // the live value is dropped; otherwise the same node is removed from both
                    // stacks.
                    case Code.Stsfld: {
                            if (_methodObjectsStack.Count > 0) {
                                if (_methodObjectsStack.Peek().NodeType != _decompilerStack.Peek().NodeType) {
                                    PopStatement popStatement = new PopStatement();
                                    _methodObjectsStack.Push(popStatement);
                                    _decompilerStack.Pop();
                                }
                                else {
                                    Pop();
                                }
                            }
                            break;
                        }
                    case Code.Pop: {
                            // Calling pop after ldtoken will always return the
                            // last pushed expression from the method stack
                        if (_methodObjectsStack.Count > 0) {
                            if (_methodObjectsStack.Peek().NodeType != _decompilerStack.Peek().NodeType) {
                                PopStatement popStatement = new PopStatement();
                                _methodObjectsStack.Push(popStatement);
                                _decompilerStack.Pop();
                            }
                            else {
                               Pop();
                            }
                        }                            
                        break;
                    }
                    case Code.Ldsfld: {
                            Ldsfld(instr);
                            break;
                        }
                    case Code.Br_S:
                    case Code.Br:
                        // DoBranch returns the index just before the target, so the loop's i++
                        // lands exactly on the target instruction.
                        i = DoBranch(instr, codes);
                        break;
                    case Code.Leave_S:
                        // Setting i to the count ends the loop, so nothing after a short leave is
                        // processed.
                        i = codes.Count;
                        break;
                    case Code.Brfalse_S:
                    case Code.Brfalse:
                        // The branch is taken only when ConditionalBranch says so; otherwise the
                        // walk continues with the next instruction.
                        if (ConditionalBranch(instr, false)) {
                            i = DoBranch(instr, codes);
                        }
                        break;
                    case Code.Brtrue_S:
                    case Code.Brtrue:
                        if (ConditionalBranch(instr, true)) {
                            i = DoBranch(instr, codes);
                        }
                        break;
                    case Code.Conv_I:
                    case Code.Conv_I1:
                    case Code.Conv_I2:
                    case Code.Conv_I4:
                    case Code.Conv_I8:
                    case Code.Conv_R4:
                    case Code.Conv_R8:
                    case Code.Conv_R_Un:
                    case Code.Conv_U:
                    case Code.Conv_U1:
                    case Code.Conv_U2:
                    case Code.Conv_U4:
                    case Code.Conv_U8:
                    case Code.Conv_Ovf_I:
                    case Code.Conv_Ovf_I_Un:
                    case Code.Conv_Ovf_I1:
                    case Code.Conv_Ovf_I1_Un:
                    case Code.Conv_Ovf_I2:
                    case Code.Conv_Ovf_I2_Un:
                    case Code.Conv_Ovf_I4:
                    case Code.Conv_Ovf_I4_Un:
                    case Code.Conv_Ovf_I8:
                    case Code.Conv_Ovf_I8_Un:
                    case Code.Conv_Ovf_U:
                    case Code.Conv_Ovf_U_Un:
                    case Code.Conv_Ovf_U1:
                    case Code.Conv_Ovf_U1_Un:
                    case Code.Conv_Ovf_U2:
                    case Code.Conv_Ovf_U2_Un:
                    case Code.Conv_Ovf_U4:
                    case Code.Conv_Ovf_U4_Un:
                    case Code.Conv_Ovf_U8:
                    case Code.Conv_Ovf_U8_Un:
                        Conversion(code.Code);
                        break;
                    case Code.Add:
                    case Code.Sub:
                    case Code.Mul:
                    case Code.Div:
                    case Code.Div_Un:
                    case Code.And:
                    case Code.Or:
                    case Code.Xor:
                    case Code.Add_Ovf:
                    case Code.Add_Ovf_Un:
                    case Code.Sub_Ovf:
                    case Code.Sub_Ovf_Un:
                    case Code.Mul_Ovf:
                    case Code.Mul_Ovf_Un:
                    case Code.Ceq:
                        BinaryOperation(instr);
                        break;
                    case Code.Dup:
                        // Duplicates the live value when there is one; with an empty evaluation
                        // stack the latest collected node is copied instead, and in both cases the
                        // same node object is pushed onto both stacks.
                        if (_decompilerStack.Count != 0) {
                            var node = _decompilerStack.Peek();
                            _methodObjectsStack.Push(node);
                            _decompilerStack.Push(node);
                        }
                        else {
                            var node = _methodObjectsStack.Peek();
                            _methodObjectsStack.Push(node);
                            _decompilerStack.Push(node);
                        }
                        break;
                    default:
                        throw new NotSupportedException("Could not analyze InitializeComponent code. Unhandled ILCode: " + instr.OpCode.Name + " at: " + i);
                }

            }
            
            // Draining pops the newest node first, so inserting at index 0 puts the oldest node at
            // the front and keeps emission order.
            BlockStatement ret = new BlockStatement();

            while (_methodObjectsStack.Count > 0) {
                var obj = PopExpression();
                ret.Expressions.Insert(0, obj);
            }
            return ret;
        }

        /// <summary>
        /// Wraps the top of each stack in its own ConversionExpression, so the two stacks hold
        /// different wrapper objects around their respective operands.
        /// </summary>
        private void Conversion(Code code)
        {
            {
                ConversionExpression expr = new ConversionExpression(code, _methodObjectsStack.Pop() as Expression);
                _methodObjectsStack.Push(expr);
            }
            {
                ConversionExpression expr = new ConversionExpression(code, _decompilerStack.Pop() as Expression);
                _decompilerStack.Push(expr);
            }
        }
        /// <summary>
        /// Each stack is reduced separately; the top item, which is the IL's second operand, is
        /// passed to the constructor before the item beneath it.
        /// </summary>
        private void BinaryOperation(Instruction instr)
        {
            {
                BinaryOperationExpression expr = new BinaryOperationExpression(instr.OpCode.Code, instr.OpCode.Name, _methodObjectsStack.Pop() as Expression, _methodObjectsStack.Pop() as Expression);
                _methodObjectsStack.Push(expr);
            }
            {
                BinaryOperationExpression expr = new BinaryOperationExpression(instr.OpCode.Code, instr.OpCode.Name, _decompilerStack.Pop() as Expression, _decompilerStack.Pop() as Expression);
                _decompilerStack.Push(expr);
            } 
        }

        /// <summary>
        /// Locates the target by comparing offsets and returns its index minus one; a target at
        /// index 0 yields -1, which the caller's i++ turns back into 0.
        /// </summary>
        private int DoBranch(Instruction instr, Collection<Instruction> instructions)
        {
            BranchCount++;
            var destinationInstruction = instr.Operand as Instruction;
            for (int i = 0; i < instructions.Count; i++) {
                if (instructions[i].Offset == destinationInstruction.Offset) {
                    return i - 1;
                }
            }
            throw new NotSupportedException("Could not evaluate branching instruction " + instr.OpCode.Name);
        }

        /// <summary>
        /// Consumes the condition from both stacks and decides statically whether to jump. A
        /// literal is evaluated: with brfalse, null or 0 jumps; with brtrue, a non-zero int jumps.
        /// For ldc.i4.0 followed by brfalse, Value is 0 and bval is false, so true is returned and
        /// the jump is taken. A non-literal condition always gives bval: brtrue jumps, brfalse
        /// falls through.
        /// </summary>
        private bool ConditionalBranch(Instruction instr, bool bval)
        {
            BranchCount++;
            if (_decompilerStack.Peek() is LiteralExpression) {
                _methodObjectsStack.Pop();
                var lit = _decompilerStack.Pop() as LiteralExpression;

                if (bval == false && lit.Value == null) {
                    return true;
                }

                if (bval == true && lit.Value == null) {
                    return false;
                }

                if ((int)lit.Value == 0) {
                    return bval == false;
                }
                else {
                    return bval == true;
                }
            }
            _decompilerStack.Pop();
            _methodObjectsStack.Pop();
            return bval;
        }

        private void Ldc_r8(Instruction instr)
        {
            Push((double)instr.Operand, true);
        }
        private void Ldc_i8(Instruction instr)
        {
            Push((long)instr.Operand, true);
        }

        /// <summary>
        /// Handles stelem: the IL stack holds array, index, value. Three items leave the evaluation
        /// stack, and a single assignment statement is left on the collecting stack.
        /// </summary>
        private void ArrayStore()
        {
            AssignExpression expr = new AssignExpression();
            expr.Value = PopExpression(true);
            // ArrayIndexer pushes the indexer onto the collecting stack only, so the plain
            // PopExpression below takes it back as the assignment target.
            ArrayIndexer();
            expr.Target = PopExpression();
            Push(expr);

            // When the array itself is still live below, typically because it was duplicated
            // before the store, the idiom crawler is run in its array mode over the collected
            // nodes.
            if (_decompilerStack.Count > 0 && _decompilerStack.Peek().NodeType == NodeType.NewArrayExpression) {
                IdiomStackCrawler.Perform(_methodObjectsStack, this.MetadataTokenContainer, true);
            }

        }

        /// <summary>
        /// Pops index then array from both stacks, matching the IL order array, index, and pushes
        /// the indexer to the collecting stack only.
        /// </summary>
        private void ArrayIndexer()
        {
            ArrayIndexExpression expr = new ArrayIndexExpression();
            expr.Indices.Add(PopExpression(true));
            expr.Array = PopExpression(true);
            Push(expr);
        }

        /// <summary>
        /// The element count is popped as an expression, and the element type comes from the
        /// operand.
        /// </summary>
        private void Newarr(Instruction instr)
        {
            TypeReference type = instr.Operand as TypeReference;
            var expr = PopExpression(true);
            var newArrayExpression = new NewArrayExpression(_MetadataTokenContainer, type, expr);
            Push(newArrayExpression, true);
        }

        private void Ldc_i4(Instruction instr)
        {
            int result = (int)instr.Operand;
            Push(result, true);
        }

        private void Ldc_r4(Instruction instr)
        {
            float result = (float)instr.Operand;
            Push(result, true);
        }

        /// <summary>
        /// Cecil stores the short-form operand as sbyte, so the literal keeps that boxed type
        /// rather than int.
        /// </summary>
        private void Ldc_i4_s(Instruction instr)
        {
            sbyte result = (sbyte)instr.Operand;
            Push(result, true);
        }

        private void Ret()
        {

        }

        /// <summary>
        /// Covers both ldftn and ldvirtftn; the resulting node is what NewObj and Call look for
        /// when a delegate is being built.
        /// </summary>
        private void Ldftn(Instruction instr)
        {
            this.Push(new FunctionReferenceExpression(instr.Operand as MethodDefinition), true);
        }

        private void Ldstr(Instruction instr)
        {
            string lit = instr.Operand as string;
            Push(lit, true);
        }

        /// <summary>
        /// The object whose field is read is taken from the top of both stacks and becomes the
        /// target of the field reference.
        /// </summary>
        private void Ldfld(Instruction instr)
        {
            FieldReference fieldRef = instr.Operand as FieldReference;
            Expression target = PopExpression(true);
            Push(new FieldReferenceExpression(_MetadataTokenContainer, fieldRef, target), true);
        }

        private void Ldflda(Instruction instr)
        {
            Expression target = PopExpression(true);
            Push(new LoadFieldAddressExpression(target, _MetadataTokenContainer, instr.Operand as FieldReference), true);
        }

        /// <summary>
        /// For ldelema the IL stack holds array then index, so the index is popped first.
        /// </summary>
        private void Ldelema(Instruction instr)
        {
            Expression indexExpr = PopExpression(true);
            Expression arrayExpr = PopExpression(true);
            ExpressionList indices = new ExpressionList();
            indices.Add(indexExpr);
            Push(new ArrayIndexExpression(arrayExpr, indices), true);
        }

        /// <summary>
        /// The value is above the address on the IL stack; the assignment is pushed without
        /// virtualStack, so it stands as a statement and leaves nothing on the evaluation stack.
        /// </summary>
        private void Stobj()
        {
            Expression valueExpr = PopExpression(true);
            Expression targetExpr = PopExpression(true);
            AssignExpression assignExpr = new AssignExpression(targetExpr, valueExpr);
            Push(assignExpr);
        }

        private void LoadLocalVariable(int i)
        {
            VariableDefinition def = _icMethod.Body.Variables[i];
            Push(new LocalVariableExpression(this._MetadataTokenContainer, def), true);
        }

        /// <summary>
        /// Pushes a reference node rather than a value node; Call recognises it as the target of a
        /// constructor call on a local.
        /// </summary>
        private void Ldloca(int i)
        {
            VariableDefinition def = _icMethod.Body.Variables[i];
            Push(new LocalVariableReferenceExpression(this._MetadataTokenContainer, def), true);
        }

        /// <summary>
        /// Consumes the value from both stacks and records local = value as a statement only.
        /// </summary>
        private void AssignLocalVariable(int iLocal)
        {
            VariableDefinition def = _icMethod.Body.Variables[iLocal];
            LocalVariableExpression target = new LocalVariableExpression(this._MetadataTokenContainer, def);
            Expression value = PopExpression(true);
            Push(new AssignExpression(target, value));
        }

        /// <summary>
        /// Builds the node that a following GetTypeFromHandle call turns into a typeof expression.
        /// </summary>
        private void Ldtoken(Instruction instr)
        {
            HasLdToken = true;

            TypeDefinition definition = null;
            if (instr.Operand is TypeDefinition) {
                definition = instr.Operand as TypeDefinition;
            } 
            
            // Try to resolve reference to definition, allthough an exception will happen cause some classes will be undefined
            try {
                // In Cecil a TypeDefinition is also a TypeReference, so this branch runs for
                // definitions too; any exception from Resolve is swallowed, leaving whatever was
                // set before.
                if (instr.Operand is TypeReference) {
                    definition = (instr.Operand as TypeReference).Resolve();
                }
            } catch {}

            // A field token is pushed as a TypeOfExpression built from the field, and the type
            // nodes below are skipped.
            if(definition == null && instr.Operand is FieldDefinition) {
                Push(new TypeOfExpression(this.MetadataTokenContainer, instr.Operand as FieldDefinition), true);
                return;
            }

            if (definition == null) {
                Push(new UnresolvedTypeDefinitionExpression((TypeReference)instr.Operand), true);
            } else {
                Push(new TypeDefinitionExpression(definition), true);
            }
        }

        /// <summary>
        /// Pops the arguments and the instance target, special-cases a few call shapes, and
        /// otherwise pushes a MethodCallExpression that stays live on the evaluation stack only
        /// when the method returns a value.
        /// </summary>
        private void Call(Instruction instr)
        {
            var methodRef = instr.Operand as MethodReference;
            bool methodStatic = IsStatic(methodRef);
            bool returnVoid = IsReturnVoid(methodRef);

            int iParam = methodRef.Parameters.Count;
            ExpressionList parameters = new ExpressionList();
            // Arguments are popped last first, so the list holds them in reverse of declaration
            // order.
            for (int i = iParam - 1; i >= 0; i--) {
                parameters.Add(PopExpression(true));
            }
            
            Expression target = null;
            if (!methodStatic) {
                // For instance calls the target is taken only when both stacks are non-empty: if
                // their tops are the same kind, both are popped and the collected node is used;
                // otherwise only the live value is popped and used.
                if(_decompilerStack.Count != 0 && _methodObjectsStack.Count != 0) {
                    bool isEqual = _decompilerStack.Peek().NodeType == _methodObjectsStack.Peek().NodeType;
                    if (isEqual) {
                        target = PopExpression(true, true);
                    } else {
                        target = PopExpression(true, false);
                    }
                }
            }

            // The ldtoken node pushed earlier is turned into a typeof; the call itself is never
            // recorded, and if the argument is neither type node nothing is pushed.
            if(methodRef.Name == "GetTypeFromHandle") {
                if(parameters[0] is TypeDefinitionExpression) {
                    Push(new TypeOfExpression(this._MetadataTokenContainer, (parameters[0] as TypeDefinitionExpression).TypeDefinition), true);
                }
                
                if(parameters[0] is UnresolvedTypeDefinitionExpression) {
                    Push(new TypeOfExpression(this._MetadataTokenContainer, (parameters[0] as UnresolvedTypeDefinitionExpression).TypeDefinition), true);
                }

                return;
            }

            // A void call that receives a function reference is dropped entirely, after its
            // arguments and target have already been consumed.
            foreach(Expression parameter in parameters) {
                if(parameter is FunctionReferenceExpression) {
                    if(returnVoid) {
                        return;
                    }
                }
            }

            // The ldloca, args, call .ctor shape on a local is rewritten as local = new T(args);
            // .ctor returns void, so this assignment becomes a statement only.
            if (target != null && (target is LocalVariableReferenceExpression) && methodRef.Name.Equals(".ctor")) {
                LocalVariableReferenceExpression local = target as LocalVariableReferenceExpression;
                AssignExpression expr = new AssignExpression(new LocalVariableExpression(local.LocalVarToken), new NewObjectExpression(MetadataTokenContainer, methodRef, parameters));
                Push(expr, !returnVoid);
                return;
            }

            string name = methodRef.Name;

            // The getter check needs zero parameters and the setter check exactly one, so at most
            // one of these renames applies.
            string getName = IsObfuscatedGetter(methodRef);
            if(getName != null) {
                name = "get_" + getName;
            } 

            string setName = IsObfuscatedSetter(methodRef);
            if (setName != null) {
                name = "set_" + setName;
            }


            Push(new MethodCallExpression(MetadataTokenContainer, methodRef, name, parameters, target), !returnVoid);
        }

        /// <summary>
        /// Returns the field name when the resolved body contains ldarg.0, ldfld F, ret anywhere;
        /// methods already named get_, methods with parameters, and unresolvable or bodyless
        /// methods give null.
        /// </summary>
        private string IsObfuscatedGetter(MethodReference method) {
            if (method.Name.StartsWith("get_") || method.Parameters.Count > 0)
                return null;

            MethodDefinition definition = null;
            try {
                definition = method.Resolve();
            } catch {}

            if (definition == null || definition.Body == null)
                return null;

            var instructions = definition.Body.Instructions;

            // The bound Count - 2 keeps i + 2 in range; a three-instruction body is checked only
            // at i = 0.
            for(int i = 0; i < instructions.Count - 2; i++) {
                if(instructions[i].OpCode.Code == Code.Ldarg_0) { 
                    if(instructions[i + 1].OpCode.Code == Code.Ldfld) {
                        if(instructions[i + 2].OpCode.Code == Code.Ret) {
                            FieldReference field = instructions[i + 1].Operand as FieldReference;
                            if (field == null)
                                return null;
                            return field.Name;
                        }
                    }
                }
            }
            return null;
        }

        private string IsObfuscatedSetter(MethodReference method) {
            if (method.Name.StartsWith("set_") || method.Parameters.Count != 1)
                return null;

            MethodDefinition definition = null;
            try {
                definition = method.Resolve();
            } catch {}

            if (definition == null || definition.Body == null)
                return null;

            var instructions = definition.Body.Instructions;

            for (int i = 0; i < instructions.Count - 2; i++) {
                if (instructions[i].OpCode.Code == Code.Ldarg_0) {
                    if (instructions[i + 1].OpCode.Code == Code.Ldarg_1) {
                        if (instructions[i + 2].OpCode.Code == Code.Stfld) {
                            FieldReference field = instructions[i + 2].Operand as FieldReference;
                            if (field == null)
                                return null;
                            return field.Name;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Value and object are popped in that order; when the operand is not a FieldDefinition,
        /// both are consumed and no assignment is recorded.
        /// </summary>
        private void Stfld(Instruction instr)
        {
            FieldDefinition fieldDef = instr.Operand as FieldDefinition;
            Expression value = PopExpression(true);
            Expression target = PopExpression(true);
            if (fieldDef != null) {
                Push(new AssignExpression(new FieldReferenceExpression(MetadataTokenContainer, fieldDef, target), value));
            }
        }

        private void Ldarg_0()
        {
            Push(new ThisReferenceExpression(), true);
        }

        /// <summary>
        /// Every argument except this is modelled as a null literal, so a conditional branch on
        /// such an argument is evaluated as if the value were null.
        /// </summary>
        private void Ldarg_1()
        {
            Push(new LiteralExpression(null), true); // We don't know what type this argument has
        }

        /// <summary>
        /// When any constructor argument is a function reference, which is the delegate
        /// construction shape, that reference is pushed instead of a new-object node; with several,
        /// the one popped last, the leftmost argument, wins.
        /// </summary>
        private void NewObj(Instruction instr)
        {
            FunctionReferenceExpression funcExpr = null;
            MethodReference methodRef = instr.Operand as MethodReference;
            int iParam = methodRef.Parameters.Count;
            ExpressionList parameters = new ExpressionList();
            for (int i = iParam - 1; i >= 0; i--) {
                Expression expr = PopExpression(true);
                if (expr is FunctionReferenceExpression) {
                    funcExpr = (FunctionReferenceExpression)expr;
                }
                parameters.Add(expr);
            }

            if (funcExpr != null) {
                Push(funcExpr, true);
            }
            else {
                Push(new NewObjectExpression(_MetadataTokenContainer, methodRef, parameters), true);
            }

        }

        private void Castclass(Instruction instr)
        {
        }

        bool IsStatic(MethodReference methodRef)
        {
            // Cecil's HasThis is false for methods called without an instance, which is what
            // decides whether Call pops a target.
            return !methodRef.HasThis;
        }

        bool IsReturnVoid(MethodReference methodRef)
        {
            // Compared by full type name, so only System.Void counts as a void return.
            return methodRef.ReturnType.FullName == "System.Void";
        }

        /// <summary>
        /// Each stack receives its own LiteralExpression instance, and unlike the node overload, no
        /// idiom pass is run.
        /// </summary>
        private void PushNull(bool virtualStack = false)
        {
            _methodObjectsStack.Push(new LiteralExpression(null));
            if (virtualStack) {
                _decompilerStack.Push(new LiteralExpression(null));
            }
        }

        private void Push(Object literal, bool virtualStack = false)
        {
            _methodObjectsStack.Push(new LiteralExpression(literal));
            if (virtualStack) {
                _decompilerStack.Push(new LiteralExpression(literal));
            }
        }

        /// <summary>
        /// The idiom crawler runs after every node push, before the node is mirrored onto the
        /// evaluation stack, so it only sees the collecting stack.
        /// </summary>
        private void Push(INode node, bool virtualStack = false)
        {
            _methodObjectsStack.Push(node);
            IdiomStackCrawler.Perform(_methodObjectsStack, this.MetadataTokenContainer, false);
            if (virtualStack) {
                _decompilerStack.Push(node);
            }
        }


        INode Pop(bool virtualStack = false)
        {
            _decompilerStack.Pop();
            return _methodObjectsStack.Pop();
        }

        /// <summary>
        /// With virtualStack false only the collecting stack is popped. With virtualStack true and
        /// methodStack true, both stacks are popped and the collected node is returned. With
        /// methodStack false, only the live value is popped and returned, so the collecting stack
        /// keeps its top.
        /// </summary>
        Expression PopExpression(bool virtualStack = false, bool methodStack = true)
        {
            if (virtualStack) {
                if (!methodStack) {
                    return _decompilerStack.Pop() as Expression;
                }
                else {
                    _decompilerStack.Pop();
                }
            }
            return _methodObjectsStack.Pop() as Expression;
        }

        /// <summary>
        /// A static field has no instance, so the target is null, and the node goes on both stacks
        /// like any loaded value.
        /// </summary>
        private void Ldsfld(Instruction instr)
        {
            FieldReference fieldRef = instr.Operand as FieldReference;
            Push(new FieldReferenceExpression(_MetadataTokenContainer, fieldRef, null), true);
        }



    }

}
