namespace DnFTPExportTarget
{
	/// <summary>
	/// One file to send or fetch, with its state while the transfer runs.
	/// </summary>
	public class FtpClientTask
	{
		public FtpClientTask(FTPDirection direction, FTPConnection connection, string localpath, string remotepath)
		{
			Direction = direction;
			Connection = connection;
			LocalPath = localpath;
			RemotePath = remotepath;
			Status = FTPStatus.Waiting;
			ErrorMessage = "";
		}

		public FTPDirection Direction { get; private set; }
		public FTPConnection Connection { get; private set; }
		public string LocalPath { get; private set; }
		public string RemotePath { get; private set; }
		public FTPStatus Status { get; set; }
		public string ErrorMessage { get; set; }
		/// <summary>Percent done, 0 to 100.</summary>
		public int Progress { get; set; }
	}

	/// <summary>
	/// The state of a run: the task being transferred.
	/// </summary>
	public class FtpProgress
	{
		FtpClientTask _task;

		public void SetCurrentTask(FtpClientTask task)
		{
			_task = task;
		}

		public FtpProgressArgs MakeArgs(string message)
		{
			FtpProgressArgs args = new FtpProgressArgs();
			args.Task = _task;
			args.TotalProgress = _task == null ? 0 : _task.Progress;
			args.Message = message;
			return args;
		}
	}

	public class FtpProgressArgs : System.EventArgs
	{
		public FtpClientTask Task { get; set; }
		public int TotalProgress { get; set; }
		public string Message { get; set; }
	}

	/// <summary>
	/// The argument of one background transfer.
	/// </summary>
	public class FTPArgument
	{
		public string LocalPath { get; set; }
		public string RemotePath { get; set; }
		public long TotalBytes { get; set; }
	}
}
