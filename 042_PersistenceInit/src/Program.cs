/*
 * Opens a management context on slot 1, asks it to create persistence with a null device, and if
 * creation fails, prints the latest error info from the same context. Failures are reported by
 * status code, and the context is disposed and the library cleaned up afterwards.
 */
using System;
using com.sntl.lspmgmtinit;

namespace PersistenceInit
{
    class Program
    {        
        static void Main(string[] args)
        {            
           
            LsPmgmtContext lsPmgmtContext = null;            
            // Never assigned, so create is always passed null.
            string lsPersistenceDev = null;
            int ctxtSlotId = 1;
            
            try
            {            
            Console.Out.Write("Starting app \n");

            lsPmgmtContext = new LsPmgmtContext(ctxtSlotId, null);                    
            
            try
            {
                Console.Out.Write("Creating persistence based on persistence device provided : \n");
                lsPmgmtContext.create(lsPersistenceDev);                        
            }
            catch (LsPmgmtException e)
            {
                Console.Out.WriteLine(" Failed with status " + e.getStatusCode() + "\n");
                // Reached only when create throws; the context is still open because disposal
                // waits for the finally block.
                get_persistence_info(lsPmgmtContext);
            }
            }
            catch (LsPmgmtException lsException)
            {
                Console.WriteLine(" Failed with status " + lsException.getStatusCode() + "\n");
            }
            catch (Exception exception)
            {
                Console.WriteLine("");
                Console.WriteLine(exception.Message);
            }
            finally
            {
                // Null when the constructor itself threw, leaving nothing to dispose.
                if(lsPmgmtContext != null)
                {
                    lsPmgmtContext.Dispose();
                }
                
                // Runs after disposal, even when construction failed.
                LsPmgmtAPI.cleanup();
                Console.WriteLine("Clean up was successful\n");
            }
        }
        
        static void get_persistence_info(LsPmgmtContext lsPmgmtContext)
        {
            try
            {
                Console.Out.WriteLine("Getting Persistence Info : \n");                
                // A failure here is caught locally, so it prints its own status instead of
                // reaching the outer handlers.
                string info = lsPmgmtContext.getInfo(null,
                                                        LsPmgmtConstants.SNTL_PRS_QUERY_ERR_INFO_LATEST);
                Console.Out.WriteLine(info);
            }
            catch (LsPmgmtException lsException)
            {
                Console.Out.WriteLine(" Failed with status " + lsException.getStatusCode() + "\n");
            }
        }
    }
}
