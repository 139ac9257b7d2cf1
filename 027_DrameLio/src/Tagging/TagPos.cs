/*
 * One collapsed tag: its offset and length in the stripped string, and the text put back there.
 */
using System;
namespace DrameLio.Tagging
{
    public class TagPos
    {
        public TagPos()
        { }

        public int From { get; set;}

        public int Length {get;set;}

        public String TagString {get;set;}
    }
}
