using DotNetCoreSupport.Common;
using DraviRia.Ast;

namespace DraviRia
{
    /// <summary>
    /// Walks a decompiled tree: Visit(Expression) hands each node to the overload of its kind; the
    /// overloads do nothing unless a visitor overrides them, and a block or list visits its
    /// expressions in order.
    /// </summary>
    public abstract class BaseVisitor
    {
        /// <summary>
        /// Set once the code reaches BeginInit or SuspendLayout: from there on the code sets
        /// properties of controls already created.
        /// </summary>
        protected bool _BeginInitOrSuspendLayoutSeen;

        /// <summary>
        /// A new instance of the type built with the arguments (arguments as the evaluation popped
        /// them); a failing constructor makes the expression non-evaluatable.
        /// </summary>
        protected static IDotNetBasicObject CreateObject(IDotNetType type, object[] args)
        {
            DotNetCoreSupportResult result = type.TryActivatorCreateInstance(args, true);
            if (result.IsError())
                throw new NonEvaluatableExpressionException("Instance creation failed: " + result.Error.Message, true);
            return result.Data as IDotNetBasicObject;
        }

        protected virtual void Visit(Expression expression)
        {
            switch (expression)
            {
                case null: return;
                case MethodCallExpression e: Visit(e); return;
                case AssignExpression e: Visit(e); return;
                case NewObjectExpression e: Visit(e); return;
                case LiteralExpression e: Visit(e); return;
                case ThisReferenceExpression e: Visit(e); return;
                case FieldReferenceExpression e: Visit(e); return;
                case LocalVariableExpression e: Visit(e); return;
                case LocalVariableReferenceExpression e: Visit(e); return;
                case TypeOfExpression e: Visit(e); return;
                case NewArrayExpression e: Visit(e); return;
                case ArrayIndexExpression e: Visit(e); return;
                case ConversionExpression e: Visit(e); return;
                case BinaryOperationExpression e: Visit(e); return;
                case LoadFieldAddressExpression e: Visit(e); return;
                case PopStatement e: Visit(e); return;
            }
        }

        protected virtual void Visit(ExpressionList expressions)
        {
            foreach (Expression e in expressions)
                Visit(e);
        }

        protected virtual void Visit(BlockStatement statement)
        {
            foreach (Expression e in statement.Expressions)
                Visit(e);
        }

        protected virtual void Visit(MethodCallExpression expression) { }
        protected virtual void Visit(AssignExpression expression) { }
        protected virtual void Visit(NewObjectExpression expression) { }
        protected virtual void Visit(LiteralExpression expression) { }
        protected virtual void Visit(ThisReferenceExpression expression) { }
        protected virtual void Visit(FieldReferenceExpression expression) { }
        protected virtual void Visit(LocalVariableExpression expression) { }
        protected virtual void Visit(LocalVariableReferenceExpression expression) { }
        protected virtual void Visit(TypeOfExpression expression) { }
        protected virtual void Visit(NewArrayExpression expression) { }
        protected virtual void Visit(ArrayIndexExpression expression) { }
        protected virtual void Visit(ConversionExpression expression) { }
        protected virtual void Visit(BinaryOperationExpression expression) { }
        protected virtual void Visit(LoadFieldAddressExpression expression) { }
        protected virtual void Visit(PopStatement expression) { }
    }
}
