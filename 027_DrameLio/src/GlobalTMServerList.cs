/*
 * Lazily creates one server list shared by every caller of Singleton, using the same locked
 * pattern as the shared settings object.
 */
using DrameLio.Data;

namespace DrameLio
{
   public sealed class  GlobalTMServerList
   {
      static volatile GARLETORServerInfoList _Instance = null;
      static readonly object _Lock = new object();

      // Disable default constructor to prevent multiple instances
      GlobalTMServerList(){}

      public static GARLETORServerInfoList Singleton
      {
         get 
         {
            // Locking on every read keeps two threads from each building a list.
            lock (_Lock)
            {
               if (_Instance == null)
                  _Instance = new GARLETORServerInfoList();
               return _Instance;
            }
         }
      }
   }
}
