/*
 * One list row for an export file, holding its assigned user or connection plus the transfer
 * status, progress and error text. The mode properties sort File.Mode into upload or download and
 * into bundle or project sync; for each of the six modes they test, exactly one of each pair is
 * true. UpdateProgress copies state from an FtpClientTask, shows a progress bar over the Status
 * cell while the transfer is Active, and otherwise redraws the row so the status text appears.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Pass.AddIn.Core;

namespace DnFTPExportTarget
{
	class UploadListViewItem : ListViewItem
	{
		public CPAIExportTargetFile	File;
		public FTPUser				User;
		public FTPConnection		Connection;
		public FTPStatus			Status;
		public int					Progress;
		public string				ErrorMessage;
		ProgressBar					ProgressBar;

		public UploadListViewItem(CPAIExportTargetFile file)
		{
			File = file;
			User = null;
			Status = FTPStatus.Null;
			Progress = 0;
			ErrorMessage = "";

			// Together with the item text, these make five cells, indexed FileName through Status.
			SubItems.Add("");
			SubItems.Add("");
			SubItems.Add("");
			SubItems.Add("");
		}


		
		public bool IsUpload
		{
			get
			{
				if (File.Mode == SyncBundleMode.BUNDLE_TO_PROJECT_UPLOAD ||
					File.Mode == SyncBundleMode.BUNDLE_TO_FTP_UPLOAD ||
					File.Mode == SyncBundleMode.BUNDLE_TO_CONNECTION_UPLOAD)
					return true;
				return false;
			}
		}
		
		public bool IsDownload
		{
			get
			{
				if (File.Mode == SyncBundleMode.FTP_TO_BUNDLE_DOWNLOAD ||
					File.Mode == SyncBundleMode.PROJECT_TO_BUNDLE_DOWNLOAD ||
					File.Mode == SyncBundleMode.CONNECTION_TO_BUNDLE_DOWNLOAD)
					return true;
				return false;
			}
		}

		public bool SyncWithProject
		{
			get
			{
				// BUNDLE_TO_PROJECT_UPLOAD counts as bundle sync, not project sync; only the three
				// modes listed here make a row pick a connection.
				if (File.Mode == SyncBundleMode.PROJECT_TO_BUNDLE_DOWNLOAD ||
					File.Mode == SyncBundleMode.CONNECTION_TO_BUNDLE_DOWNLOAD ||
					File.Mode == SyncBundleMode.BUNDLE_TO_CONNECTION_UPLOAD)
					return true;
				return false;
			}
		}

		public bool SyncWithBundle
		{
			get
			{
				if (File.Mode == SyncBundleMode.FTP_TO_BUNDLE_DOWNLOAD ||
					File.Mode == SyncBundleMode.BUNDLE_TO_FTP_UPLOAD ||
					File.Mode == SyncBundleMode.BUNDLE_TO_PROJECT_UPLOAD)
					return true;
				return false;
			}
		}



		internal void UpdateProgress(FtpClientTask task)
		{
			// Returns without any drawing when neither status nor progress has changed.
			if (Status == task.Status && Progress == task.Progress)
				return;

			// testa il cambio di stato active
			bool activeChanged = false;
			// Detects a move into or out of Active, the only case where the progress bar is shown
			// or hidden.
			if ((Status == FTPStatus.Active) != (task.Status == FTPStatus.Active))
				activeChanged = true;
			Status = task.Status;
			Progress = task.Progress;
			ErrorMessage = task.ErrorMessage;
			if (activeChanged)
			{
				this.ListView.RedrawItems(this.Index, this.Index, false);
				SwitchProgressBar((Status == FTPStatus.Active));
			}
			if (Status == FTPStatus.Active)
			{
				// Out-of-range progress values are ignored, since a default ProgressBar throws
				// outside 0 to 100.
				if (Progress >= 0 && Progress <= 100)
					ProgressBar.Value = Progress;
			}
			else
			{
				// Outside Active the status cell shows text, so the row has to be repainted.
				this.ListView.RedrawItems(this.Index, this.Index, false);
			}
		}

		private void SwitchProgressBar(bool bShow)
		{
			if (bShow)
			{
				// The bar is created on first use and parented to the list, then reused on later
				// transfers.
				if (ProgressBar == null)
				{
					ProgressBar = new ProgressBar();
					ProgressBar.Parent = this.ListView;
				}
				ProgressBar.Visible = true;
				RepositionProgressBar();
			}
			else
				ProgressBar.Visible = false;
		}

		internal void RepositionProgressBar()
		{
			if (ProgressBar == null)
				return;

			Rectangle rect = SubItems[(int)UploadListView.ColumnIndex.Status].Bounds;
			// Shrinks the cell by 2 pixels on each side: a 100x20 cell becomes a 96x16 bar.
			rect.Inflate(-2, -2);
			ProgressBar.SetBounds(rect.Left, rect.Top, rect.Width, rect.Height);
		}
	}
}
