using System;

namespace DraviRia.Ast
{
    /// <summary>
    /// A local variable of the decompiled method: its slot, display name and type.
    /// </summary>
    [Serializable]
    public class VariableMetadata
    {
        public VariableMetadata(int index, string name, string typeFullName)
        {
            Index = index;
            Name = name;
            TypeFullName = typeFullName;
        }

        public int Index { get; private set; }
        public string Name { get; private set; }
        public string TypeFullName { get; private set; }
    }
}
