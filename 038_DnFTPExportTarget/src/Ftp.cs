/*
 * Enumerations shared by the FTP export code: protocol kind, transfer direction, transfer status,
 * e-mail mode, import options and startup script mode.
 */
using Chilkat;
using System.Security.Cryptography.X509Certificates;

namespace DnFTPExportTarget
{
    public enum FTPType
    {
        FTP,
        FTPS,
        SFTP
    }

    public enum FTPDirection
    {
        Unknown,
        Upload,
        Download,
        Delete
    }

    /// <summary>
    /// UploadListView shows text only for Waiting, Connecting, OK, Error and FileNotFound; Null,
    /// Active and Cancelled leave the status cell blank, and Active shows a progress bar there
    /// instead.
    /// </summary>
    public enum FTPStatus
    {
        Null,
        Waiting,
        Connecting,
        Active,
        OK,
        Error,
        FileNotFound,
        Cancelled
    }

    // EMailMode
    public enum EMailMode
    {
        SMTP,
        MAPI
    }

    // ImportOptions
    public enum ImportOptions
    {
        ImportLocal,
        ImportFile,
        ImportProject
    }

    // StartupScriptMode
    public enum StartupScriptMode
    {
        None, 
        WriteToProjectFolder,
        SendEMail,
        Count
    }
}
