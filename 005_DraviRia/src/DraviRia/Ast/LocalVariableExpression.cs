/*
 * Represents a local variable as a token into a MetadataTokenContainer, built either from a Cecil
 * variable definition or from a token already issued.
 */
using Mono.Cecil.Cil;
using System;

namespace DraviRia.Ast
{
    [Serializable]
    public class LocalVariableExpression : Expression
    {
        public uint LocalVarToken { get; private set; }

        /// <summary>
        /// Registers the variable's index, display name and type name with mtc and keeps the
        /// returned token; the same constant used as the initial value is passed as Add's third
        /// argument.
        /// </summary>
        public LocalVariableExpression(MetadataTokenContainer mtc, VariableDefinition local)
        {
            LocalVarToken = 4227858432u;
            LocalVarToken = mtc.Add(new VariableMetadata(local.Index, local.ToString(), local.VariableType.FullName), local.VariableType.FullName, 4227858432u);
        }

        public LocalVariableExpression(uint tokenid)
        {
            LocalVarToken = tokenid;
        }

        #region INode Members

        public override NodeType NodeType
        {
            get { return NodeType.LocalVariableExpression; }
        }

        #endregion
    }
}
