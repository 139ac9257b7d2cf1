using System;

namespace DraviRia.Ast
{
    /// <summary>
    /// The decompiled method body: its statements in code order.
    /// </summary>
    [Serializable]
    public class BlockStatement : Statement
    {
        public ExpressionList Expressions { get; private set; }

        public BlockStatement()
        {
            Expressions = new ExpressionList();
        }

        public override NodeType NodeType
        {
            get { return NodeType.BlockStatement; }
        }
    }
}
