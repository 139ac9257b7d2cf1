/*
 * Node for a reference to 'this', carrying no data beyond its NodeType.
 */
using System;

namespace DraviRia.Ast
{
    [Serializable]
    public class ThisReferenceExpression : Expression
    {
        public override NodeType NodeType
        {
            get { return NodeType.ThisReferenceExpression; }
        }
    }
}
