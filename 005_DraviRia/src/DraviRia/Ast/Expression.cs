/*
 * Abstract base for expression nodes; each subclass reports its NodeType, and any expression can
 * carry an Issue string.
 */
using Mono.Cecil.Cil;
using System;

namespace DraviRia.Ast
{
    [Serializable]
    public abstract class Expression : INode
    {
        #region INode Members

        public abstract NodeType NodeType { get; }

        #endregion

        public string Issue { get; set; }
    }
}
