/*
 * Declares the FTP client contract: connect with an FTPConnection, abort, disconnect, report
 * connected and busy state, transfer files, and delete or rename remote files.
 */
using System.Windows.Forms;

using Chilkat;

namespace DnFTPExportTarget
{
	interface IFtp
	{
		bool Connect(FTPConnection connection);
		bool Connected { get; }
		void Abort();
		bool Disconnect();

		bool Busy { get;  }

		void Upload(string localpath, string remotepath, long size);
		void Download(string remotepath, string localpath);

		bool DeleteRemoteFile(string remotepath);
		bool RenameFile(string existingpath, string newpath); 
	}
}
