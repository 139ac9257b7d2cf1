/*
 * Represents a constructor call: the constructor is registered in the token container with its
 * declaring type's metadata, and the argument list is kept as given.
 */
using ExtensionMethods;
using Mono.Cecil;
using System;

namespace DraviRia.Ast
{
    [Serializable]
    public class NewObjectExpression : Expression
    {
        public NewObjectExpression(MetadataTokenContainer mtc, MethodReference ctor, ExpressionList args)
        {
            // ObjectToken is the token mtc returns for the constructor reference, not a separate
            // token for the type alone.
            ObjectToken = mtc.Add(ctor, new TypeMetadata(ctor.DeclaringType.GetScopeFullName(), ctor.DeclaringType.FullName));
            Arguments = args;
        }

        public uint ObjectToken { get; private set; }

        public ExpressionList Arguments { get; private set; }

        #region INode Members

        public override NodeType NodeType
        {
            get { return NodeType.NewObjectExpression; }
        }

        #endregion
    }
}
