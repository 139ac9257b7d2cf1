/*
 * Contract for idiom parsers that work on a node stack with a shared token container.
 */
using DraviRia.Ast;
using Mono.Cecil.Cil;
using System.Collections.Generic;

namespace DraviRia.Idioms
{
    interface IIdiomParser
    {
        void Parse(Stack<INode> stack, MetadataTokenContainer mtc);
    }
}
