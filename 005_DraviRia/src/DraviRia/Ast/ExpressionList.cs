using System;
using System.Collections.Generic;

namespace DraviRia.Ast
{
    /// <summary>
    /// Ordered expressions: call and constructor arguments (last argument first, as popped), array
    /// indices and initializers, the statements of a block.
    /// </summary>
    [Serializable]
    public class ExpressionList : List<Expression>
    {
    }
}
