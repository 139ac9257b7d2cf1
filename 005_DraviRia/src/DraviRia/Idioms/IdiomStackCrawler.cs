using DraviRia.Ast;
using System.Collections.Generic;

namespace DraviRia.Idioms
{
    /// <summary>
    /// Rewrites known code patterns on the decompiler's statement stack. In array mode: an element
    /// store right after the array's creation (new T[n]; arr[i] = v) is folded into the array's
    /// initializer, so the array stays one value.
    /// </summary>
    static class IdiomStackCrawler
    {
        static readonly IIdiomParser[] _ArrayIdioms = { new ArrayInitializerIdiom() };

        public static void Perform(Stack<INode> stack, MetadataTokenContainer mtc, bool arrayMode)
        {
            if (!arrayMode)
                return;
            foreach (IIdiomParser idiom in _ArrayIdioms)
                idiom.Parse(stack, mtc);
        }
    }

    class ArrayInitializerIdiom : IIdiomParser
    {
        public void Parse(Stack<INode> stack, MetadataTokenContainer mtc)
        {
            AssignExpression store = stack.Count > 1 ? stack.Peek() as AssignExpression : null;
            ArrayIndexExpression element = store?.Target as ArrayIndexExpression;
            if (element == null)
                return;
            NewArrayExpression array = element.Array as NewArrayExpression;
            if (array == null)
                return;
            stack.Pop();
            if (!ReferenceEquals(stack.Peek(), array))
            {
                stack.Push(store);
                return;
            }
            array.Initializer.Add(store.Value);
        }
    }
}
