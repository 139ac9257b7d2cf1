/*
 * An exception that records the component name given to its constructor; its message stays the
 * base default.
 */
using System;

namespace ReflectionHelper
{
   public class UnInitializedComponentException : Exception
   {
      public string ComponentName
      {
         get;
         private set;
      }

      public UnInitializedComponentException(string componentname)
      {
         ComponentName = componentname;
      }
   }
}
