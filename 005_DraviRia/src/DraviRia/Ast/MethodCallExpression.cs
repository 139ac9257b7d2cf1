/*
 * Builds a method-call node from a Cecil method reference by registering the declaring type, the
 * return type and each parameter type in a shared MetadataTokenContainer. The call itself is
 * registered last. The type tokens are gathered into a MethodCallMetadata, and the token for that
 * record becomes Token, so the type registrations must come before the method's. The argument list
 * and target expression are stored as given, and the target may be any Expression, such as a
 * ThisReferenceExpression.
 */
using ExtensionMethods;
using Mono.Cecil;
using System;

namespace DraviRia.Ast
{
    [Serializable]
    public class MethodCallExpression : Expression
    {
        public ExpressionList Arguments { get; private set; }

        /// <summary>
        /// Gets the target object for the method call
        /// </summary>
        public Expression TargetObject { get; private set; }

        /// <summary>
        /// ID for the method metadata
        /// </summary>
        public uint Token { get; private set; }

        public MethodCallExpression(MetadataTokenContainer mtc, MethodReference method, string methodname, ExpressionList args, Expression targetObject)
        {
            this.TargetObject = targetObject;
            this.Arguments = args;

            string rectype = method.DeclaringType.GetScopeFullName();
            string recname = method.DeclaringType.FullName;
            // Cecil writes nested types as Outer/Inner; the rewrite gives the reflection form
            // Outer+Inner, and the return and parameter type names below get the same treatment.
            recname = recname.Replace("/", "+");
            uint rectoken = mtc.Add(method.DeclaringType, new TypeMetadata(rectype, recname));
            string reltype;
            // A return type from another assembly names that assembly through its
            // AssemblyNameReference scope; otherwise the type's own module supplies the assembly
            // name.
            if (method.ReturnType.Scope is AssemblyNameReference)
            {
                reltype = (method.ReturnType.Scope as AssemblyNameReference).FullName;
            }
            else
            {
                reltype = method.ReturnType.Module.Assembly.Name.FullName;
            }
            string reltypename = method.ReturnType.FullName;
            reltypename = reltypename.Replace("/", "+");
            uint reltypetoken = mtc.Add(method.ReturnType, new TypeMetadata(reltype, reltypename));
            // One token per parameter, kept in declaration order; a parameterless method gets an
            // empty array rather than null.
            uint[] paramtokens = new uint[method.Parameters.Count];
            for (int i = 0; i < method.Parameters.Count; i++)
            {
                var param = method.Parameters[i];
                var paramtype = param.ParameterType.GetScopeFullName();
                var paramname = param.ParameterType.FullName;
                paramname = paramname.Replace("/", "+");
                var paramtoken = mtc.Add(param.ParameterType, new TypeMetadata(paramtype, paramname));
                paramtokens[i] = paramtoken;
            }

            MethodCallMetadata val = new MethodCallMetadata(rectoken, methodname, reltypetoken, paramtokens);

            Token = mtc.Add(method, val);
        }

        #region INode Members

        public override NodeType NodeType
        {
            get { return NodeType.MethodCallExpression; }
        }

        #endregion
    }
}
