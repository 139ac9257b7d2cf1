// Stand-in for the licence persistence SDK (com.sntl.lspmgmtinit), a native licence-server library that
// cannot be had here. Only the members 042 calls. No persistence store can be created: create always
// fails with a status code, and the context keeps that error for getInfo.
using System;

namespace com.sntl.lspmgmtinit
{
    public static class LsPmgmtConstants
    {
        public const int SNTL_PRS_QUERY_ERR_INFO_LATEST = 1;
    }

    public class LsPmgmtException : Exception
    {
        readonly int _statusCode;

        public LsPmgmtException(int statusCode, string message) : base(message)
        {
            _statusCode = statusCode;
        }

        public int getStatusCode()
        {
            return _statusCode;
        }
    }

    public class LsPmgmtContext : IDisposable
    {
        /// <summary>Status of a refused creation: no licensing runtime is installed.</summary>
        public const int StatusNoRuntime = 3;
        /// <summary>Status of a call on a disposed context or of an unknown query.</summary>
        public const int StatusInvalidContext = 1;

        readonly int _slotId;
        string _lastError;
        bool _disposed;

        public LsPmgmtContext(int slotId, string vendorInfo)
        {
            _slotId = slotId;
        }

        public void create(string persistenceDevice)
        {
            CheckOpen();
            _lastError = "slot " + _slotId + ", device " + (persistenceDevice ?? "(default)")
                + ": persistence not created, status " + StatusNoRuntime + " (no licensing runtime)";
            throw new LsPmgmtException(StatusNoRuntime, _lastError);
        }

        public string getInfo(string persistenceDevice, int query)
        {
            CheckOpen();
            if (query != LsPmgmtConstants.SNTL_PRS_QUERY_ERR_INFO_LATEST)
                throw new LsPmgmtException(StatusInvalidContext, "unknown query " + query);
            return _lastError ?? "no error";
        }

        void CheckOpen()
        {
            if (_disposed)
                throw new LsPmgmtException(StatusInvalidContext, "context disposed");
        }

        public void Dispose()
        {
            _disposed = true;
        }
    }

    public static class LsPmgmtAPI
    {
        public static void cleanup()
        {
        }
    }
}
