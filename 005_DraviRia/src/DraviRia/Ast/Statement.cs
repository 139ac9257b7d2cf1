/*
 * Abstract base for statement nodes; each subclass reports its kind through NodeType.
 */
using Mono.Cecil.Cil;
using System;

namespace DraviRia.Ast
{
    [Serializable]
    public abstract class Statement : INode
    {
        #region INode Members

        protected Statement()
        {
        }

        public abstract NodeType NodeType { get; }

        #endregion
    }
}
