/*
 * A mutable record pairing a ContextType with an optional BamlProperty and Uid; the one-argument
 * constructor leaves Property and Uid null until they are assigned directly.
 */
using System;
using DotNetCoreSupport.Common;
namespace Pass.BamlParser
{
    internal class ContextElement
    {
        public ContextType Type;
        public BamlProperty Property;
        public string Uid;
        public ContextElement(ContextType type)
        {
            Type = type;
        }
        public ContextElement(ContextType type, BamlProperty property)
        {
            Type = type;
            Property = property;
        }
    }
}
