using System.Collections.Generic;
using Mono.Cecil;
using Mono.Cecil.Cil;

namespace DnDotNet.Parser.Resources
{
	/// <summary>
	/// Constructors that may stand in for a missing InitializeComponent: those whose body creates a
	/// ComponentResourceManager or calls SuspendLayout/ApplyResources (designer-generated code).
	/// </summary>
	internal class ICCandidates : List<MethodDefinition>
	{
		public void EvaluateConstructor(MethodDefinition candidate)
		{
			if (!candidate.HasBody)
			{
				return;
			}
			foreach (Instruction instruction in candidate.Body.Instructions)
			{
				MethodReference method = instruction.Operand as MethodReference;
				if (method == null)
				{
					continue;
				}
				if ((instruction.OpCode == OpCodes.Newobj && method.DeclaringType.FullName == "System.ComponentModel.ComponentResourceManager")
					|| method.Name == "SuspendLayout" || method.Name == "ApplyResources")
				{
					Add(candidate);
					return;
				}
			}
		}
	}
}
