using ExtensionMethods;
using Mono.Cecil;
using Mono.Cecil.Cil;
using System;

namespace DraviRia.Ast
{
    /// <summary>
    /// A constant: string, number, or null (also stands for a method argument of unknown value).
    /// </summary>
    [Serializable]
    public class LiteralExpression : Expression
    {
        public LiteralExpression(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }

        public override NodeType NodeType
        {
            get { return NodeType.LiteralExpression; }
        }
    }

    /// <summary>
    /// Target = Value: a field, local or array element store.
    /// </summary>
    [Serializable]
    public class AssignExpression : Expression
    {
        public AssignExpression()
        {
        }

        public AssignExpression(Expression target, Expression value)
        {
            Target = target;
            Value = value;
        }

        public Expression Target { get; set; }
        public Expression Value { get; set; }

        public override NodeType NodeType
        {
            get { return NodeType.AssignExpression; }
        }
    }

    /// <summary>
    /// A field of TargetObject (null: a static field); the token holds the declaring type.
    /// </summary>
    [Serializable]
    public class FieldReferenceExpression : Expression
    {
        public FieldReferenceExpression(MetadataTokenContainer mtc, FieldReference field, Expression target)
        {
            FieldDefinition definition = null;
            try
            {
                definition = field.Resolve();
            }
            catch
            {
            }
            // A private field holds a control only the form itself can change.
            if (definition != null && definition.IsPrivate)
                _ModifiableFlags = (int)DnDotNet.WFControlModel.ModifiableFlags.PrivateDeclaration;
            Name = field.Name;
            TargetObject = target;
            FieldToken = mtc.Add(field, new TypeMetadata(field.DeclaringType.GetScopeFullName(), field.DeclaringType.FullName.Replace("/", "+")));
        }

        public string Name { get; private set; }
        public Expression TargetObject { get; private set; }
        public uint FieldToken { get; private set; }

        private int _ModifiableFlags;

        /// <summary>
        /// How the field is declared, handed to the control created into it.
        /// </summary>
        public DnDotNet.WFControlModel.ModifiableFlags ModifiableFlags
        {
            get { return (DnDotNet.WFControlModel.ModifiableFlags)_ModifiableFlags; }
        }

        public override NodeType NodeType
        {
            get { return NodeType.FieldReferenceExpression; }
        }
    }

    /// <summary>
    /// The address of a field of Value (a value-type member that is changed in place).
    /// </summary>
    [Serializable]
    public class LoadFieldAddressExpression : Expression
    {
        public LoadFieldAddressExpression(Expression value, MetadataTokenContainer mtc, FieldReference field)
        {
            Value = value;
            Name = field.Name;
            FieldToken = mtc.Add(field, new TypeMetadata(field.DeclaringType.GetScopeFullName(), field.DeclaringType.FullName.Replace("/", "+")));
        }

        public Expression Value { get; private set; }
        public string Name { get; private set; }
        public uint FieldToken { get; private set; }

        public override NodeType NodeType
        {
            get { return NodeType.LoadFieldAddressExpression; }
        }
    }

    /// <summary>
    /// The address of a local variable (a value-type local built in place).
    /// </summary>
    [Serializable]
    public class LocalVariableReferenceExpression : Expression
    {
        public uint LocalVarToken { get; private set; }

        public LocalVariableReferenceExpression(MetadataTokenContainer mtc, VariableDefinition local)
        {
            LocalVarToken = mtc.Add(new VariableMetadata(local.Index, local.ToString(), local.VariableType.FullName), local.VariableType.FullName, 4227858432u);
        }

        public override NodeType NodeType
        {
            get { return NodeType.LocalVariableReferenceExpression; }
        }
    }

    /// <summary>
    /// typeof(T); the token holds the type.
    /// </summary>
    [Serializable]
    public class TypeOfExpression : Expression
    {
        public TypeOfExpression(MetadataTokenContainer mtc, TypeReference type)
        {
            TypeDefinitionToken = mtc.Add(type, new TypeMetadata(type.GetScopeFullName(), type.FullName.Replace("/", "+")));
        }

        /// <summary>
        /// A field token (array initialization data) stands for the field's declaring type.
        /// </summary>
        public TypeOfExpression(MetadataTokenContainer mtc, FieldDefinition field)
            : this(mtc, field.DeclaringType)
        {
        }

        public uint TypeDefinitionToken { get; private set; }

        public override NodeType NodeType
        {
            get { return NodeType.TypeOfExpression; }
        }
    }

    /// <summary>
    /// A type token (ldtoken) whose definition was found; it becomes a TypeOfExpression.
    /// </summary>
    [Serializable]
    public class TypeDefinitionExpression : Expression
    {
        [NonSerialized]
        private TypeDefinition _TypeDefinition;

        public TypeDefinitionExpression(TypeDefinition definition)
        {
            _TypeDefinition = definition;
        }

        public TypeDefinition TypeDefinition
        {
            get { return _TypeDefinition; }
        }

        public override NodeType NodeType
        {
            get { return NodeType.TypeDefinitionExpression; }
        }
    }

    /// <summary>
    /// A type token whose definition could not be resolved (assembly missing).
    /// </summary>
    [Serializable]
    public class UnresolvedTypeDefinitionExpression : Expression
    {
        [NonSerialized]
        private TypeReference _TypeReference;

        public UnresolvedTypeDefinitionExpression(TypeReference reference)
        {
            _TypeReference = reference;
        }

        public TypeReference TypeDefinition
        {
            get { return _TypeReference; }
        }

        public override NodeType NodeType
        {
            get { return NodeType.UnresolvableTypeDefinitionExpression; }
        }
    }

    /// <summary>
    /// new T[Dimension] { Initializer }; the token holds the element type.
    /// </summary>
    [Serializable]
    public class NewArrayExpression : Expression
    {
        public NewArrayExpression(MetadataTokenContainer mtc, TypeReference elementType, Expression dimension)
        {
            ElementTypeToken = mtc.Add(elementType, new TypeMetadata(elementType.GetScopeFullName(), elementType.FullName.Replace("/", "+")));
            Dimension = dimension;
            Initializer = new ExpressionList();
        }

        public uint ElementTypeToken { get; private set; }
        public Expression Dimension { get; private set; }

        /// <summary>
        /// The element values stored right after creation, in index order.
        /// </summary>
        public ExpressionList Initializer { get; private set; }

        public override NodeType NodeType
        {
            get { return NodeType.NewArrayExpression; }
        }
    }

    /// <summary>
    /// Array[Indices].
    /// </summary>
    [Serializable]
    public class ArrayIndexExpression : Expression
    {
        public ArrayIndexExpression()
        {
            Indices = new ExpressionList();
        }

        public ArrayIndexExpression(Expression array, ExpressionList indices)
        {
            Array = array;
            Indices = indices;
        }

        public Expression Array { get; set; }
        public ExpressionList Indices { get; private set; }

        public override NodeType NodeType
        {
            get { return NodeType.ArrayIndexExpression; }
        }
    }

    /// <summary>
    /// A method pointer (ldftn), as handed to a delegate constructor.
    /// </summary>
    [Serializable]
    public class FunctionReferenceExpression : Expression
    {
        [NonSerialized]
        private MethodDefinition _Method;

        public FunctionReferenceExpression(MethodDefinition method)
        {
            _Method = method;
        }

        public MethodDefinition Method
        {
            get { return _Method; }
        }

        public override NodeType NodeType
        {
            get { return NodeType.FunctionReferenceExpression; }
        }
    }

    /// <summary>
    /// A numeric conversion (conv.*) of Argument.
    /// </summary>
    [Serializable]
    public class ConversionExpression : Expression
    {
        private int _Code;

        public ConversionExpression(Code code, Expression argument)
        {
            _Code = (int)code;
            Argument = argument;
        }

        public Code Code
        {
            get { return (Code)_Code; }
        }

        public Expression Argument { get; private set; }

        public override NodeType NodeType
        {
            get { return NodeType.ConversionExpression; }
        }
    }

    /// <summary>
    /// Op1 Instruction Op2 (add, or, ...); the constructor takes the operands as popped, right one
    /// first.
    /// </summary>
    [Serializable]
    public class BinaryOperationExpression : Expression
    {
        private int _Code;

        public BinaryOperationExpression(Code code, string instruction, Expression op2, Expression op1)
        {
            _Code = (int)code;
            Instruction = instruction;
            Op1 = op1;
            Op2 = op2;
        }

        public Code Code
        {
            get { return (Code)_Code; }
        }

        public string Instruction { get; private set; }
        public Expression Op1 { get; private set; }
        public Expression Op2 { get; private set; }

        public override NodeType NodeType
        {
            get { return NodeType.BinaryOperationExpression; }
        }
    }

    /// <summary>
    /// A value that was computed and dropped (pop), kept as a statement.
    /// </summary>
    [Serializable]
    public class PopStatement : Expression
    {
        public override NodeType NodeType
        {
            get { return NodeType.PopExpression; }
        }
    }

    /// <summary>
    /// A value that could not be evaluated; Reason says why.
    /// </summary>
    [Serializable]
    public class InvalidExpression : Expression
    {
        public InvalidExpression(string reason)
        {
            Reason = reason;
        }

        public string Reason { get; private set; }

        public override NodeType NodeType
        {
            get { return NodeType.InvalidExpression; }
        }
    }
}
