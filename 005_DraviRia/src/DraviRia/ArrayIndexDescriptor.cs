/*
 * Holds an array object and an integer index, so that a later assignment can store a value into
 * that array slot.
 */
using System;

namespace DraviRia
{
    internal class ArrayIndexDescriptor
    {
        public object Array {
            get;
            private set;
        }

        public int Index {
            get;
            private set;
        }

        public ArrayIndexDescriptor( object array, int index )
        {
            Array = array;
            Index = index;
        }
    }
}
