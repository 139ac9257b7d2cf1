/*
 * Owner-drawn list with one UploadListViewItem row per export file, showing file name, direction,
 * assigned user or connection, and status. SetUsersAndConnections supplies the user and connection
 * lists and rebinds every row to them; the popup menus enumerate those same lists, so it has to
 * run before a popup can open. Clicking the drop-down glyph at the right edge of the User or
 * Connection cell opens a menu of choices, and picking one assigns it to that row and redraws it.
 * Each row owns its progress bar, which is repositioned here when the Status column is resized.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Pass.AddIn.Core;
using DnFTPExportTarget.Properties;
using System.IO;

namespace DnFTPExportTarget
{
	class UploadListView : ListView
	{
		/// <summary>
		/// Both stay null until SetUsersAndConnections is called.
		/// </summary>
		FTPUsers _Users;
		FTPConnections _Connections;

		/// <summary>
		/// Values are cast directly from column and subitem indices, so their order has to match
		/// the order of the columns.
		/// </summary>
		internal enum ColumnIndex
		{
			FileName,
			Direction,
			User,
			Connection,
			Status,
			Error
		}

		/// <summary>
		/// Returns the new row so the caller can later push status and progress into it.
		/// </summary>
		internal UploadListViewItem AddUploadItem(CPAIExportTargetFile file)
		{
			UploadListViewItem item = new UploadListViewItem(file);
			this.Items.Add(item);

			return item;
		}

		/// <summary>
		/// Rows in bundle mode are bound to a user and rows in project mode to a connection; any
		/// other row is left as it is.
		/// </summary>
		internal void SetUsersAndConnections(FTPUsers users, FTPConnections connections)
		{
			_Users = users;
			_Connections = connections;

			// Counts rows per ExportID that need a best-match user; for three such rows sharing
			// ExportID 7, the post-increment gives each one its own count of 0, 1 and 2.
			Dictionary<int, int> duplicates = new Dictionary<int, int>();
			foreach (object oitem in this.Items)
			{
				UploadListViewItem item = oitem as UploadListViewItem;
				if (item == null)
					continue;

				if (item.SyncWithBundle)
				{
					if (_Users.Count == 0)
						item.User = null;
					else
					{
						// Keeps the current choice by looking up its name again in the new list;
						// if the name is missing, Find's result replaces the user.
						if (item.User != null)
						{
							string username = item.User.Name;
							item.User = _Users.Find(username);
						}
					}
					if (item.User == null)
					{
						int duplicatesCount = 0;
						if (duplicates.ContainsKey(item.File.ExportID))
							duplicatesCount = duplicates[item.File.ExportID]++;
						else
							duplicates[item.File.ExportID] = 1;
						// Called only when no user could be kept, which includes the case of an
						// empty user list.
						item.User = _Users.FindBestMatch(item.File.LangID, item.File.ExportInfo, duplicatesCount);
					}
				}
				else if (item.SyncWithProject)
				{
					// Fallback order: the current connection by name, then ExportInfo used as a
					// connection name, then the first connection in the list.
					if (_Connections.Count == 0)
						item.Connection = null;
					else
					{
						if (item.Connection != null)
						{
							string connectionName = item.Connection.Name;
							item.Connection = _Connections.Find(connectionName);
						}

						if (item.Connection == null)
							// we haven't found it yet, in the ExportInfo string
							if (!string.IsNullOrEmpty(item.File.ExportInfo))
								item.Connection = _Connections.Find(item.File.ExportInfo);

						if (item.Connection == null)
							// asign first connection
							item.Connection = _Connections[0];
					}
				}
			}
		}



		protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
		{
			// Ignora il draw personalizzato
			e.DrawDefault = true;
		}

		/// <summary>
		/// Fills only the row background, light blue when selected; OnDrawSubItem draws the text of
		/// each cell.
		/// </summary>
		protected override void OnDrawItem(DrawListViewItemEventArgs e)
		{
			Color bkcolor = this.BackColor;
			if ((e.State & ListViewItemStates.Selected) != 0)
				bkcolor = Color.FromArgb(196, 221, 252);

			e.Graphics.FillRectangle(new SolidBrush(bkcolor), e.Bounds);
		}

		const int MARGIN = 2;

		protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
		{
			UploadListViewItem item = e.Item as UploadListViewItem;
			if (item == null)
				return;

			// Text is drawn into this rectangle, which may be narrowed below to leave room for the
			// glyph.
			Rectangle rect = e.Bounds;

			string str = "";
			switch ((ColumnIndex)e.ColumnIndex)
			{
			case ColumnIndex.FileName:
				str = Path.GetFileName(item.File.Path);
				break;

			case ColumnIndex.Direction:
				if (item.IsDownload)
					str = "Download";
				else if (item.IsUpload)
					str = "Upload";
				break;

			case ColumnIndex.User:
				if (item.SyncWithBundle)
				{
					if (item.User != null)
						str = item.User.Name;
					// Reserves 18 pixels (a 16-pixel glyph plus MARGIN) on the right, then draws
					// the glyph just past the narrowed text area; OnMouseClick tests the same
					// 18-pixel strip.
					rect.Width -= 16 + MARGIN;
					e.Graphics.DrawImage(Resources.ComboDown, new Point(rect.Right + 1, rect.Top + 2));
				}
				break;

			case ColumnIndex.Connection:
				// In bundle mode this cell shows the user's connection as plain text with no
				// glyph, because only the User column is editable there.
				if (item.SyncWithBundle)
				{
					if (item.User != null)
						str = item.User.Connection;
				}
				else if (item.SyncWithProject)
				{
					if (item.Connection != null)
						str = item.Connection.Name;
					rect.Width -= 16 + MARGIN;
					e.Graphics.DrawImage(Resources.ComboDown, new Point(rect.Right + 1, rect.Top + 2));
				}
				break;

			case ColumnIndex.Status:
				switch (item.Status)
				{
					case FTPStatus.Waiting:
						str = "Waiting";
						break;
					case FTPStatus.Connecting:
						str = "Connecting...";
						break;
					case FTPStatus.OK:
						str = "OK";
						break;
					case FTPStatus.Error:
						str = "Error";
						break;
					case FTPStatus.FileNotFound:
						str = "File not found";
						break;
					default:
						break;
				}
				break;
			}

			// An empty string draws nothing; text stays on one line and is cut with an ellipsis.
			if (!string.IsNullOrEmpty(str))
			{
				SolidBrush brush = new SolidBrush(Color.Black);

				StringFormat sf = new StringFormat();
				sf.FormatFlags = StringFormatFlags.NoWrap;
				sf.Trimming = StringTrimming.EllipsisCharacter;

				e.Graphics.DrawString(str, Font, brush, rect, sf);

				brush.Dispose();
			}
		}



		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);

			ListViewHitTestInfo hit = this.HitTest(e.Location);
			if (hit == null || hit.Item == null)
				return;
			UploadListViewItem item = hit.Item as UploadListViewItem;
			if (item == null)
				return;
			// Only one column per row is editable: Connection for project-synced rows, User
			// otherwise.
			int iColumnIndex = -1;
			if (item.SyncWithProject)
				iColumnIndex = (int)ColumnIndex.Connection;
			else
				iColumnIndex = (int)ColumnIndex.User;
			Rectangle subItemRect = hit.Item.SubItems[iColumnIndex].Bounds;
			// Narrows the hit area to the rightmost 18 pixels of the cell, where OnDrawSubItem
			// puts the glyph.
			subItemRect.X = subItemRect.Right - 18;
			subItemRect.Width = 18;
			if (!subItemRect.Contains(e.Location))
				return;
			// The menu is anchored at the bottom-right corner of the glyph and extends to the
			// left.
			Point pt = new Point(subItemRect.Right, subItemRect.Bottom);
			if (item.SyncWithProject)
				DoConnectionPopup(hit, pt);
			else
				DoUserPopup(hit, pt);
		}

		private void DoUserPopup(ListViewHitTestInfo hit, Point pt)
		{
			ContextMenu subMenu = new ContextMenu();

			// aggiunge la lista di users disponibili
			foreach (FTPUser user in _Users)
			{
				MenuItem mi = new MenuItem(user.Name, OnUserPopupItem);
				// The tag carries the clicked row, so the handler knows which row to update.
				mi.Tag = hit.Item;
				subMenu.MenuItems.Add(mi);
			}

			subMenu.Show(this, pt, LeftRightAlignment.Left);
		}

		private void OnUserPopupItem(object sender, EventArgs e)
		{
			MenuItem mi = (MenuItem)sender;
			// mi.Index is the item's position in the menu, and it maps back to _Users by index
			// because the menu was built in enumeration order; the range check drops the click if
			// the list has since shrunk.
			if (mi.Index < 0 || mi.Index >= _Users.Count)
				return;
			UploadListViewItem item = mi.Tag as UploadListViewItem;
			if (item == null)
				return;
			item.User = _Users[mi.Index];
			// A redraw is needed because the cell text comes from item.User only at paint time.
			this.RedrawItems(item.Index, item.Index, true);
		}



		private void DoConnectionPopup(ListViewHitTestInfo hit, Point pt)
		{
			ContextMenu subMenu = new System.Windows.Forms.ContextMenu();

			// aggiunge la lista di connections
			foreach (FTPConnection connection in _Connections)
			{
				MenuItem mi = new MenuItem(connection.Name, OnConnectionPopupItem);
				mi.Tag = hit.Item;
				subMenu.MenuItems.Add(mi);
			}

			subMenu.Show(this, pt, LeftRightAlignment.Left);
		}

		private void OnConnectionPopupItem(object sender, EventArgs e)
		{
			MenuItem mi = (MenuItem)sender;
			if (mi.Index < 0 || mi.Index >= _Connections.Count)
				return;
			UploadListViewItem item = mi.Tag as UploadListViewItem;
			if (item == null)
				return;
			item.Connection = _Connections[mi.Index];
			this.RedrawItems(item.Index, item.Index, true);
		}



		protected override void OnColumnWidthChanged(ColumnWidthChangedEventArgs e)
		{
			base.OnColumnWidthChanged(e);
			// Only the Status column's width is checked; each row's progress bar is a separate
			// control laid over that cell.
			if (e.ColumnIndex == (int)ColumnIndex.Status)
			{
				foreach (object oitem in this.Items)
				{
					UploadListViewItem item = oitem as UploadListViewItem;
					if (item == null)
						continue;
					item.RepositionProgressBar();
				}
			}
		}
	}
}
