using DnDotNet.WFControlModel;
using Mono.Cecil;
using System;

namespace DraviRia.Ast
{
    #region Parsed Hierarchies

    /// <summary>
    /// Node kinds across the tree; expression and statement kinds share this one list.
    /// </summary>
    [Serializable]
    public enum NodeType
    {
        #region Expressions

        MethodCallExpression,
        AssignExpression,
        NewObjectExpression,
		///<summary>
		///Literal expressions store literal values.
		///</summary>
		LiteralExpression,        
        ///<summary>
		///A block of statements that may have declared variables.
		///</summary>
        BlockStatement,
		///<summary>
		///A reference to 'this'.  Used as target of field references and method invocations.
		///</summary>
        ThisReferenceExpression,        
        ///<summary>
		///A field value stored in another object or stack variable.  This expression node type acts as an l-value or r-value, depending on usage
		///</summary>
        FieldReferenceExpression,
        ///<summary>
		///A local variable definition.  This expression node type acts as an l-value.
		///</summary>
        LocalVariableExpression,
        ///<summary>
		///A reference to a local variable definition.  This expression node type acts as an r-value, or l-value if being assigned to (stloc0, For loop var.)
		///</summary>
        LocalVariableReferenceExpression,
		///<summary>
		///A type reference value used for assignment (variable declaration, global object, metadata.)
		///</summary>
        TypeDefinitionExpression,
		///<summary>
		///A type reference value that's encountered in code.  Should be resolved to a TypeDefinitionExpression.
		///</summary>
        TypeOfExpression,
		///<summary>
		///A new array value, used in assignment statements.
		///</summary>
        NewArrayExpression,
		///<summary>
		///A reference to an indexed value in an array expression.
		///</summary>
        ArrayIndexExpression,
        /// <summary>
        /// The entries below carry no summaries; their meaning rests on the node classes that
        /// return them.
        /// </summary>
        FunctionReferenceExpression,
        InvalidExpression,
    	ConversionExpression,
    	BinaryOperationExpression,
        PopExpression,
        LoadFieldAddressExpression,
        /// <summary>
        /// Kinds are compared by value, so adding entries at the end keeps the values of existing
        /// ones unchanged.
        /// </summary>
        UnresolvableTypeDefinitionExpression
        #endregion
    }
    #endregion

    /// <summary>
    /// Common contract for tree nodes: each reports its kind so consumers can switch without type
    /// tests.
    /// </summary>
    public interface INode
    {
        NodeType NodeType { get; }
    }

}
