/*
 * Owns a named-pipe client connection and a child process and releases both together. Close shuts
 * the pipe and kills the process, then clears each reference so that a later Close skips it.
 * ExitHandler, when attached to a process exit event, clears the process reference so that Close
 * does not kill a process that has already ended, and it records a nonzero error code.
 */
using PASSOLO.DotNetSupport;
using PASSOLO.DotNetSupport.NamedPipes;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal class CBuildServerConnector : IDisposable
{
    // Private Fields
    private ClientPipeConnection ClientConnection;
    private Process Proc;
    private string Pipename;
    public uint ErrorCode;

    // Event Handlers
    public void ExitHandler(object sender, EventArgs e)
    {
        Proc = null;
        // Dropping the reference first means a later Close will not call Kill on this process.
        ErrorCode = 3u;
    }

    // Constructor
    public CBuildServerConnector()
    {
        ErrorCode = 0u;
        Proc = null;
        Pipename = null;
    }

    // Methods
    private void Destroy()
    {
    }

    public void Close()
    {
        // Reading the field into a local means the null test and the Close call act on the same
        // object.
        var clientConnection = ClientConnection;
        if (clientConnection != null)
        {
            clientConnection.Close();
            ClientConnection = null;
        }

        var process = Proc;
        if (process != null)
        {
            // The process is killed only if it is still referenced, meaning ExitHandler has not
            // already run.
            process.Kill();
            Proc = null;
        }
    }

    // Dispose Methods
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
        GC.KeepAlive(this);
    }
}
