/*
 * Lazily creates the one settings object shared by the add-in; AddInComponent saves and then
 * clears it on exit.
 */
using DrameLio.Contracts;
using DrameLio.Data;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;

namespace DrameLio
{
   public sealed class GlobalAddinSetup
   {
      static volatile IAddinSetup _Instance = null;
      static readonly object _Lock = new object();

      // Disable default constructor to prevent multiple instances
      GlobalAddinSetup() {}

      public static IAddinSetup Singleton
      {
          get 
         {
            // The lock covers both the check and the creation, so concurrent first reads get a
            // single instance.
            lock (_Lock)
            {
               if (_Instance == null)
                  _Instance = new AddinSetup();
               return _Instance;
            }
         }
      }
   }
}
