/*
 * A ListView subclass that shows one row per translation-memory setup object, with owner-drawn
 * checkbox columns and a shared NumericUpDown editor for a penalty column. PTools supplies static
 * helpers for cultures, dates, string splitting, font sizing and temporary directories, and
 * PCheckBoxItem holds one bool. Rows are filled through AddTMSetupItem or InsertTMSetupItem and
 * read back through GetTMSetupItem. The checkbox states live in five bool lists indexed by row, so
 * every change to Items must change those lists at the same index. Mouse-up stores the clicked
 * cell in currentRow and currentColumn, which the editor's Leave handler and the penalty drawing
 * then read. Defining TRACE keeps the Trace.WriteLine calls in the build, so the caught exceptions
 * are still written to trace listeners.
 */
#define TRACE

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

using DrameLio.Contracts;
using DrameLio.Resources;

namespace DrameLio.Tools
{
	#region Class PListView
	/// <summary>
	/// Drawing and editing rely on the columns following the sub-item order built by
	/// AddTMSetupItem: the name at 0, then Enable, PreTranslation, Fuzzy, Penalty, Concordance and
	/// Update at 1 to 6.
	/// </summary>
	public class PListView : ListView
	{
		#region PListView : Win32 API 구조체
		/// <summary>
		/// Native message support used only by GetSubItemRect to ask the list control for a
		/// sub-item's screen bounds.
		/// </summary>
		internal class Win32
		{
			public const int  LVM_GETSUBITEMRECT = 0x1038; /* 0x1000 + 56 */
			/// <summary>
			/// Passed in RECT.left to ask for the sub-item's full bounds rather than its icon or
			/// label part.
			/// </summary>
			public const int  LVIR_BOUNDS        = 0;

			/// <summary>
			/// SetLastError lets a parameterless Win32Exception pick up the native error code when
			/// the message returns 0.
			/// </summary>
			[DllImport("user32.dll", EntryPoint = "SendMessage", SetLastError = true)]
			public static extern int SendMessage(IntPtr hWnd, int messageID, int wParam, ref RECT lParam);
		}

		/// <summary>
		/// Field order matches the Win32 RECT layout (left, top, right, bottom), and the struct's
		/// default sequential layout relies on it, so the fields must not be reordered.
		/// </summary>
		internal struct RECT
		{
 			public int left;
 			public int top;
 			public int right;
 			public int bottom;
		}
		#endregion

		/// <summary>
		/// Set by OnMouseDown and cleared by OnMouseUp, so the penalty editor is placed only after
		/// a press and release that both reach this control.
		/// </summary>
		private bool mouseDown = false;

		/// <summary>
		/// One editor shared by all rows, kept hidden until the penalty cell is clicked; its 0 to
		/// 100 range also bounds the values that can be typed into that cell.
		/// </summary>
		private NumericUpDown _UpDownPenalty = null;
		
		/// <summary>
		/// These five lists run parallel to Items: entry i is the state of row i, and every add,
		/// insert, remove and clear changes all five with the row, because drawing and clicks index
		/// them by row.
		/// </summary>
		private List<bool> _ChkListEnable = null;	// 사용여부 체크상태
		private List<bool> _ChkListPreTranslation = null; // 표준변환을 위해서 사용여부 체크상태
		private List<bool> _ChkListFuzzy = null;		// Fuzzy체크상태
		private List<bool> _ChkListConcordance = null;		// Concordance체크상태
		private List<bool> _ChkListUpdate = null;		// Update체크상태

		// 마우스 클릭시 클릭된 셀 정보를 가지고 있는다.
		private int currentRow = -1;
		/// <summary>
		/// -1 in either field means no cell is selected; the Leave handler writes nothing back in
		/// that case.
		/// </summary>
		private int currentColumn = -1;

		// sub item의 RECT 얻기
		private RECT GetSubItemRect(Point clickPoint)
		{
			// Before the message, top carries the 1-based sub-item index and left the LVIR_BOUNDS
			// flag; the control overwrites both with the returned bounds.
			RECT subItemRect = new RECT();		// SubItem의 RECT정보

			// 초기화
			currentRow = -1;
			currentColumn = -1;
			// 기준이 되는 item의 RECT 얻기
			ListViewItem item = GetItemAt(clickPoint.X, clickPoint.Y);
			// 유효한 컬럼에 할당
			if(item != null)
			{
				// Asks for sub-items 1, 2 and so on in turn and stops at the first one whose
				// horizontal span holds the click; the returned RECT is whatever the last request
				// wrote.
				for(int i=0; i < this.Columns.Count; i++)
				{
					// Sub-item 0 would report the whole row, so the scan starts at index 1 and a
					// click left of sub-item 1 is taken as column 0.
					subItemRect.top = i + 1;	// i가 0일 경우 item의 left가 subitem의 left와 같으므로
					subItemRect.left = 0;

					int rtn = 0;
					try
					{
						// wParam is the row index; a zero return means the control gave no bounds
						// for that sub-item.
						rtn = Win32.SendMessage(this.Handle, Win32.LVM_GETSUBITEMRECT, item.Index, ref subItemRect);
						if(rtn == 0)
						{
							// The exception is traced by the catch below and the loop goes on to
							// the next index, leaving currentRow and currentColumn at -1 if
							// nothing matches.
							throw new Win32Exception();
						}

						// sub item의 left보다 작으면 sub item 이전 item(ex: 컬럼이 check box인경우 없는 것처럼 인식함) 
						if(clickPoint.X < subItemRect.left)
						{
							// Example: sub-item 1 spans x = 100 to 150; a click at x = 40 lands
							// here and selects column 0 of that row.
							currentRow = item.Index;
							currentColumn = 0;
							break;
						}

						// With the same span, a click at x = 120 selects column i + 1 = 1; both
						// edges count as inside.
						if(clickPoint.X >= subItemRect.left &
							clickPoint.X <= subItemRect.right)
						{
							currentRow = item.Index;
							currentColumn = i + 1;
							break;
						}
					}
					catch(Win32Exception ex)
					{
						System.Diagnostics.Trace.WriteLine(string.Format("Get subitem rect, {0}", ex.Message));
					}
				}
			}

			// When a cell was found this holds the bounds of sub-item currentColumn (of sub-item 1
			// for a column 0 hit), which OnMouseUp uses to place the editor.
			return subItemRect;
		}

		// top, left, right, bottom으로 구성된 구조체를 System.Drawing.Rectangle로 변환한다.
		private Rectangle ConvertRectangle(RECT rc)
		{
			// Turns edge coordinates into position and size, e.g. left 10, top 20, right 60,
			// bottom 38 becomes X 10, Y 20, width 50, height 18.
			return new Rectangle(rc.left, rc.top, rc.right - rc.left, rc.bottom - rc.top);
		}

		#region UI Load/Unload 	- 초기 UI 로딩
		/// <summary>
		/// Constructor
		/// </summary>
		public PListView()
		{
			// All setup, including owner drawing and the event wiring, happens in
			// InitializeComponent.
			InitializeComponent();
		}

		/// <summary>
		/// UI 구성요소를 초기화한다.
		/// </summary>
		private void InitializeComponent()
		{
			_UpDownPenalty = new NumericUpDown();
			_UpDownPenalty.Visible = false;
			_UpDownPenalty.Minimum = 0;
			_UpDownPenalty.Maximum = 100;
			// 업다운 컨트롤 이벤트
			_UpDownPenalty.Leave += new System.EventHandler(this.OnLeaveUpdownPenalty);
			_UpDownPenalty.KeyPress += new KeyPressEventHandler(this.OnKeyPressUpdownPenalty);

			// 컨트롤 추가
			this.Controls.Add(_UpDownPenalty);

			// 체크 상태 관련 변수
			_ChkListEnable = new List<bool>();
			_ChkListPreTranslation = new List<bool>();
			_ChkListFuzzy = new List<bool>();
			_ChkListConcordance = new List<bool>();
			_ChkListUpdate = new List<bool>();

			// 화면에 그릴 수 있도록
			this.OwnerDraw = true;

			this.MouseClick += new MouseEventHandler(this.OnMouseClick);

			this.DrawColumnHeader += new DrawListViewColumnHeaderEventHandler(this.OnDrawColumnHeader);
			this.DrawSubItem += new DrawListViewSubItemEventHandler(this.OnDrawSubItem);
		}
		#endregion

		#region UI 설정하기	- TMSetupCtrl Interface
		/// <summary>
		/// 리스트에 ISetupTranslationMemory 추가
		/// </summary>
		/// <param name="transMemorySetup">ISetupTranslationMemory</param>
		public void AddTMSetupItem(ISetupTranslationMemory transMemorySetup)
		{
			// The row text is the setup's name and Tag keeps the setup object on the row.
			ListViewItem item = this.Items.Add(transMemorySetup.Name);
			item.Tag = transMemorySetup;

			ListViewItem.ListViewSubItem subItem = null;

			subItem = new ListViewItem.ListViewSubItem();
			subItem.Name = "Enable";
			subItem.Text = string.Empty;
			item.SubItems.Add(subItem);
			// The sub-items are added in a fixed order, so Penalty ends up at SubItems[4], the
			// index GetTMSetupItem and OnMouseUp read.
			_ChkListEnable.Add(transMemorySetup.Enable);

			subItem = new ListViewItem.ListViewSubItem();
			subItem.Name = "PreTranslation";
			subItem.Text = string.Empty;
			item.SubItems.Add(subItem);
			_ChkListPreTranslation.Add( transMemorySetup.IsForPreTranslation() );

			subItem = new ListViewItem.ListViewSubItem();
			subItem.Name = "Fuzzy";
			subItem.Text = string.Empty;
			item.SubItems.Add(subItem);
			_ChkListFuzzy.Add( transMemorySetup.IsForFuzzyTranslation() );

			subItem = new ListViewItem.ListViewSubItem();
			subItem.Name = "Penalty";
			// The penalty is kept only as cell text, not in a list; the editor reads and writes
			// this text.
			subItem.Text = transMemorySetup.Penalty.ToString();
			item.SubItems.Add(subItem);

			subItem = new ListViewItem.ListViewSubItem();
			subItem.Name = "Concordance";
			subItem.Text = string.Empty;
			item.SubItems.Add(subItem);
			_ChkListConcordance.Add( transMemorySetup.IsForConcordance() );

			subItem = new ListViewItem.ListViewSubItem();
			subItem.Name = "Update";
			subItem.Text = string.Empty;
			item.SubItems.Add(subItem);
			_ChkListUpdate.Add(transMemorySetup.Update);
		}

		/// <summary>
		/// 리스트에 ISetupTranslationMemory 추가
		/// </summary>
		/// <param name="transMemorySetup">ISetupTranslationMemory</param>
		public void InsertTMSetupItem(int index, ISetupTranslationMemory transMemorySetup)
		{
			// Builds the row fully before inserting it, so the lists and Items end up with the new
			// entry at the same index.
			ListViewItem item = new ListViewItem(transMemorySetup.Name);
			item.Tag = transMemorySetup;

			ListViewItem.ListViewSubItem subItem = null;

			subItem = new ListViewItem.ListViewSubItem();
			subItem.Name = "Enable";
			subItem.Text = string.Empty;
			item.SubItems.Add(subItem);
			// An index outside 0 to Count makes this first Insert throw before anything has
			// changed.
			_ChkListEnable.Insert( index, transMemorySetup.Enable );

			subItem = new ListViewItem.ListViewSubItem();
			subItem.Name = "PreTranslation";
			subItem.Text = string.Empty;
			item.SubItems.Add(subItem);
			_ChkListPreTranslation.Insert( index, transMemorySetup.IsForPreTranslation() );

			subItem = new ListViewItem.ListViewSubItem();
			subItem.Name = "Fuzzy";
			subItem.Text = string.Empty;
			item.SubItems.Add(subItem);
			_ChkListFuzzy.Insert( index, transMemorySetup.IsForFuzzyTranslation() );

			subItem = new ListViewItem.ListViewSubItem();
			subItem.Name = "Penalty";
			subItem.Text = transMemorySetup.Penalty.ToString();
			item.SubItems.Add(subItem);

			subItem = new ListViewItem.ListViewSubItem();
			subItem.Name = "Concordance";
			subItem.Text = string.Empty;
			item.SubItems.Add(subItem);
			_ChkListConcordance.Insert( index, transMemorySetup.IsForConcordance() );

			subItem = new ListViewItem.ListViewSubItem();
			subItem.Name = "Update";
			subItem.Text = string.Empty;
			item.SubItems.Add(subItem);
			_ChkListUpdate.Insert(index, transMemorySetup.Update);

			// Inserting at index shifts later rows down by one, matching the shift already made in
			// the five lists.
			this.Items.Insert(index, item);
		}

		/// <summary>
		/// 리스트에서 ISetupTranslationMemory 얻기
		/// </summary>
		/// <param name="index">리스트 Index</param>
		/// <param name="transMemorySetup">ISetupTranslationMemory</param>
		public void GetTMSetupItem(int index, ISetupTranslationMemory transMemorySetup)
		{
			// Copies the row's current state into the caller's object; index must be a valid row
			// or the indexer throws.
			ListViewItem item = this.Items[index];

			// Enable CheckedBox
			transMemorySetup.Enable      = _ChkListEnable[index];
			transMemorySetup.SetPreTranslationFlag( _ChkListPreTranslation[index] );
			transMemorySetup.SetFuzzyTranslationFlag( _ChkListFuzzy[index] );
			// The text is written either from Penalty.ToString() or from the editor's whole-number
			// value, so it is normally a plain integer such as "15"; other text makes
			// Convert.ToInt32 throw.
			transMemorySetup.Penalty = Convert.ToInt32(item.SubItems[4].Text);
			transMemorySetup.SetConcordanceFlag( _ChkListConcordance[index] );
			transMemorySetup.Update = _ChkListUpdate[index];
		}

		/// <summary>
		/// 리스트 전체 삭제
		/// </summary>
		public void ClearTMSetupItems()
		{
			// Clearing Items and the five lists together keeps row indices and list indices
			// aligned.
			this.Items.Clear();

			_ChkListEnable.Clear();
			_ChkListPreTranslation.Clear();
			_ChkListFuzzy.Clear();
			_ChkListConcordance.Clear();
			_ChkListUpdate.Clear();
		}

		/// <summary>
		/// 해당 index의 리스트 아이템 삭제
		/// </summary>
		/// <param name="index">리스트 Index</param>
		public void RemoveTMSetupItem(int index)
		{
			// Items is changed first, so an invalid index throws here before any list is touched.
			this.Items.RemoveAt(index);

			_ChkListEnable.RemoveAt(index);
			_ChkListPreTranslation.RemoveAt(index);
			_ChkListFuzzy.RemoveAt(index);
			_ChkListConcordance.RemoveAt(index);
			_ChkListUpdate.RemoveAt(index);
		}
		#endregion

		#region Events of ListView	- ListView Event Handler
		/// <summary>
		/// 마우스를 누르면...
		/// </summary>
		/// <param name="e">MouseEventArgs</param>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			try
			{
				// A new press hides any open penalty editor and arms OnMouseUp.
				this.mouseDown = true;
				_UpDownPenalty.Hide();
			}
			catch(System.Exception ex)
			{
				System.Diagnostics.Trace.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// 마우스를 놓으면...
		/// </summary>
		/// <param name="e">MouseEventArgs</param>
		protected override void OnMouseUp(MouseEventArgs e)
		{

			try
			{
				// The editor stays hidden unless the click below lands on the penalty cell.
				_UpDownPenalty.Visible = false;

				// Editing happens only after a press seen by OnMouseDown and only when
				// FullRowSelect is on.
				if(! this.mouseDown || ! this.FullRowSelect)
				{
					return;
				}

				// Cleared right away so a later release without a new press does nothing.
				this.mouseDown = false;

				// GetSubItemRect also sets currentRow and currentColumn, which the checks and the
				// Leave handler below depend on.
				RECT subItemRect = new RECT();		// SubItem의 RECT정보
				// 선택한 셀의 RECT 정보
				subItemRect = GetSubItemRect(new Point(e.X, e.Y));

				// 패널티
				if( currentColumn == 4 )
				{
					// 선택된 셀의 높이
					int itemHeight = Items[currentRow].Bounds.Height;

					// 컨트롤 높이, 폭 설정
					System.Drawing.Size size = new System.Drawing.Size(Columns[currentColumn].Width, itemHeight);

					// 컨트롤 왼쪽, 상단 위치
					Point controlPos = currentColumn == 0 ? new Point(0, subItemRect.top) : new Point(subItemRect.left, subItemRect.top);

					// The editor takes the width of the clicked column and the height of the row
					// so it covers the cell.
					_UpDownPenalty.Size = size;

					// The font is resized so its text fits the row height; see
					// GetFontForControlHeight.
					_UpDownPenalty.Font = PTools.GetFontForControlHeight(itemHeight,  (_UpDownPenalty.Font));

					_UpDownPenalty.Location = controlPos;

					// The editor can be shown but not changed for a row whose Enable box is
					// cleared.
					_UpDownPenalty.Enabled = _ChkListEnable[currentRow];

					int penalty = 0;
					// Text that does not parse leaves the editor's previous value in place.
					if (int.TryParse(Items[currentRow].SubItems[4].Text, out penalty))
					{
						// A value outside 0 to 100 makes this setter throw; the catch traces it
						// and the editor is not shown.
						_UpDownPenalty.Value = (decimal)penalty;
					}

					// Focus is given so that leaving the editor later raises Leave and writes the
					// value back.
					_UpDownPenalty.Show();
					_UpDownPenalty.Focus();
					return;
				}				
			}
			catch(System.Exception ex)
			{
				System.Diagnostics.Trace.WriteLine(ex.ToString());
			}

		}

		/// <summary>
		/// 포커스가 벗어 났을 때...
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">EventArgs</param>
		private void OnLeaveUpdownPenalty(object sender, EventArgs e)
		{
			// Writes the editor's value into the selected cell when focus moves away, then hides
			// it.
			try
			{
				// 선택된 Item이 있으면...
				if(currentRow != -1 && currentColumn != -1)
				{
					// A decimal with no fractional digits prints as a whole number, e.g. 15
					// becomes "15", which GetTMSetupItem parses.
					Items[currentRow].SubItems[currentColumn].Text = _UpDownPenalty.Value.ToString();
					_UpDownPenalty.Hide();
				}
			}
			catch(System.Exception ex)
			{
				System.Diagnostics.Trace.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// 키를 눌렀을 때
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">KeyPressEventArgs</param>
		private void OnKeyPressUpdownPenalty(object sender, KeyPressEventArgs e)
		{
			// Enter, ESC
            if (e.KeyChar == (char) Keys.Enter ||
				e.KeyChar == (char) Keys.Escape)
			{
				// Enter and Escape both just hide the editor.
				_UpDownPenalty.Hide();
			}
		}

		/// <summary>
		/// 마우스 클릭 이벤트
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">MouseEventArgs</param>
		private void OnMouseClick(object sender, MouseEventArgs e)
		{
			try
			{
				// Only left clicks toggle checkboxes.
				if(e.Button != MouseButtons.Left)
				{
					return;
				}

				// HitTest gives the sub-item under the cursor, which names the column through the
				// Name set when the row was built.
				ListViewItem.ListViewSubItem subItem = this.HitTest(e.X, e.Y).SubItem;
        
				// The clickable box is 12 pixels wide, centered as in OnDrawSubItem, and spans the
				// full cell height; e.g. bounds X 200, width 60 give X 224 to 235.
				Point clickPoint = new Point(e.X, e.Y);

				// create a rectangle to represent 12x12 checkbox:
				Rectangle rcCheckBox = new Rectangle(subItem.Bounds.X + (subItem.Bounds.Width / 2 - 6), subItem.Bounds.Y, 12, subItem.Bounds.Height);
        
				// check to see if mouse is on a checkbox or outside of it:
				if (rcCheckBox.Contains(clickPoint))
				{
					// The row under the click is used. With a click outside any sub-item, the
					// exception is caught and traced.
					int itemIndex = this.HitTest(e.X, e.Y).Item.Index;

					// Enable toggles regardless of its current value; the other flags below change
					// only while Enable is set.
					if(subItem.Name == "Enable")
					{
						// Clearing Enable leaves the other flags as they are; they are then drawn
						// disabled.
						_ChkListEnable[itemIndex] = !_ChkListEnable[itemIndex];
					}
					if(subItem.Name == "PreTranslation")
					{
						// 검색가능 상태일 때만 변경 가능하게...
						if( _ChkListEnable[itemIndex] )
						{
							// Each branch flips only the list entry for this row; Enable being
							// cleared makes the click do nothing.
							_ChkListPreTranslation[itemIndex] = !_ChkListPreTranslation[itemIndex];
						}
					}
					else if(subItem.Name == "Fuzzy")
					{
						// 검색가능 상태일 때만 변경 가능하게...
						if( _ChkListEnable[itemIndex] )
						{
							_ChkListFuzzy[itemIndex] = !_ChkListFuzzy[itemIndex];
						}
					}
					else if(subItem.Name == "Concordance")
					{
						// 검색가능 상태일 때만 변경 가능하게...
						if( _ChkListEnable[itemIndex] )
						{
							_ChkListConcordance[itemIndex] = !_ChkListConcordance[itemIndex];
						}
					}
					else if(subItem.Name == "Update")
					{
						// 검색가능 상태일 때만 변경 가능하게...
						if( _ChkListEnable[itemIndex] )
						{
							_ChkListUpdate[itemIndex] = !_ChkListUpdate[itemIndex];
						}
					}

					// Redraws so the checkbox images reflect the changed lists.
					this.Invalidate();
				}
			}
			catch(System.Exception ex)
			{
				System.Diagnostics.Trace.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// 컬럼 헤더 그리기
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">DrawListViewColumnHeaderEventArgs</param>
		private void OnDrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
		{
            // OwnerDraw also routes header drawing here, so headers are handed back to the default
            // renderer.
            e.DrawDefault = true;
		}

		/// <summary>
		/// 서브 아이템 그리기
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">DrawListViewSubItemEventArgs</param>
		private void OnDrawSubItem(object sender, DrawListViewSubItemEventArgs e)
		{
			// 사용여부
			if(e.ColumnIndex == this.Columns.Count - 6)
			{
				// Columns are matched by distance from the last one; with seven columns Count - 6
				// is 1, the Enable column. The box is 12 by 12 and centered by subtracting 6 from
				// the cell's midpoint.
				CheckBoxRenderer.DrawCheckBox(e.Graphics,
					new Point(e.Bounds.X + (e.Bounds.Width / 2 - 6), e.Bounds.Y + (e.Bounds.Height / 2 - 6)),
					(_ChkListEnable[e.ItemIndex]) ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal);
			}
			// 표준변환
			else if(e.ColumnIndex == this.Columns.Count - 5)
			{
				// The other flag columns show their stored state in the disabled style while
				// Enable is cleared, matching the rule that they cannot be toggled then.
				if( _ChkListEnable[e.ItemIndex] )
				{
					CheckBoxRenderer.DrawCheckBox(e.Graphics,
						new Point(e.Bounds.X + (e.Bounds.Width / 2 - 6), e.Bounds.Y + (e.Bounds.Height / 2 - 6)),
						_ChkListPreTranslation[e.ItemIndex] ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal);
				}
				else
				{
					CheckBoxRenderer.DrawCheckBox(e.Graphics,
						new Point(e.Bounds.X + (e.Bounds.Width / 2 - 6), e.Bounds.Y + (e.Bounds.Height / 2 - 6)),
						_ChkListPreTranslation[e.ItemIndex] ? CheckBoxState.CheckedDisabled : CheckBoxState.UncheckedDisabled);
				}
			}
			// Fuzzy
			else if(e.ColumnIndex == this.Columns.Count - 4)
			{
				if( _ChkListEnable[e.ItemIndex] )
				{
					CheckBoxRenderer.DrawCheckBox(e.Graphics,
						new Point(e.Bounds.X + (e.Bounds.Width / 2 - 6), e.Bounds.Y + (e.Bounds.Height / 2 - 6)),
						_ChkListFuzzy[e.ItemIndex] ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal);
				}
				else
				{
					CheckBoxRenderer.DrawCheckBox(e.Graphics,
						new Point(e.Bounds.X + (e.Bounds.Width / 2 - 6), e.Bounds.Y + (e.Bounds.Height / 2 - 6)),
						_ChkListFuzzy[e.ItemIndex] ? CheckBoxState.CheckedDisabled : CheckBoxState.UncheckedDisabled);
				}
			}
			// 패널티
			else if(e.ColumnIndex == this.Columns.Count - 3)
			{
				// Penalty text is drawn by default; for the selected row the open editor's Enabled
				// state follows the Enable flag.
				if( _ChkListEnable[e.ItemIndex] )
				{
					if( e.ItemIndex == currentRow ) _UpDownPenalty.Enabled = true;
					e.DrawDefault = true;
				}
				else
				{
					if( e.ItemIndex == currentRow ) _UpDownPenalty.Enabled = false;
					e.DrawDefault = true;
				}
			}
			// Concordance
			else if(e.ColumnIndex == this.Columns.Count - 2)
			{
				if( _ChkListEnable[e.ItemIndex] )
				{
					CheckBoxRenderer.DrawCheckBox(e.Graphics,
						new Point(e.Bounds.X + (e.Bounds.Width / 2 - 6), e.Bounds.Y + (e.Bounds.Height / 2 - 6)),
						_ChkListConcordance[e.ItemIndex] ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal);
				}
				else
				{
					CheckBoxRenderer.DrawCheckBox(e.Graphics,
						new Point(e.Bounds.X + (e.Bounds.Width / 2 - 6), e.Bounds.Y + (e.Bounds.Height / 2 - 6)),
						_ChkListConcordance[e.ItemIndex] ? CheckBoxState.CheckedDisabled : CheckBoxState.UncheckedDisabled);
				}
			}
			// 업데이트
			else if(e.ColumnIndex == this.Columns.Count - 1)
			{
				if( _ChkListEnable[e.ItemIndex] )
				{
					CheckBoxRenderer.DrawCheckBox(e.Graphics,
						new Point(e.Bounds.X + (e.Bounds.Width / 2 - 6), e.Bounds.Y + (e.Bounds.Height / 2 - 6)),
						_ChkListUpdate[e.ItemIndex] ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal);
				}
				else
				{
					CheckBoxRenderer.DrawCheckBox(e.Graphics,
						new Point(e.Bounds.X + (e.Bounds.Width / 2 - 6), e.Bounds.Y + (e.Bounds.Height / 2 - 6)),
						_ChkListUpdate[e.ItemIndex] ? CheckBoxState.CheckedDisabled : CheckBoxState.UncheckedDisabled);
				}
			}
			else
			{
				// Any other column, such as the name at index 0, is drawn by the default renderer.
				e.DrawDefault = true;
			}
		}
		#endregion
	}
	#endregion

	#region Class PTools
	/// <summary>
	/// 공통으로 사용되는 유틸리티 메소드들을 모아둔 공간입니다.
	/// </summary>
	public static class PTools
	{
		#region Culture Information _ 언어문화정보 관련 메소드

		/// <summary>
		/// Walks up the Parent chain until the parent is the invariant culture, e.g. ko-KR goes to
		/// ko, whose parent is invariant, so ko is returned.
		/// </summary>
		public static System.Globalization.CultureInfo GetNeutralCulture(System.Globalization.CultureInfo culture)
		{
			if(culture.Parent != System.Globalization.CultureInfo.InvariantCulture)
			{
				return GetNeutralCulture(culture.Parent);
			}
			else
			{
				return culture;
			}
		}

		public static string GetLanguageDirection(CultureInfo srcLang, CultureInfo trgLang)
		{
			// Joins the two English names, e.g. ko-KR and en-US give "Korean (Korea)->English
			// (United States)".
			return srcLang.EnglishName + "->" + trgLang.EnglishName;
		}
        
        public static CultureInfo GetLanguageWithRegionCode(int lcid)
        {
            // Conversion is delegated to an external LCID helper, given the add-in's shared app
            // tools and null as its last argument.
            return Pass.AddIn.Framework.CultureInfoLcidConversion.ConvertLcidToCultureInfo(AddInComponent.StaticAppTools, lcid, null);
        }

		public static string GetLanguageDirection(int srcLCID, int trgLCID)
		{
			// Converts both LCIDs first, then formats them with the CultureInfo overload.
			CultureInfo srcLang = PTools.GetLanguageWithRegionCode(srcLCID);
			CultureInfo trgLang = PTools.GetLanguageWithRegionCode(trgLCID);

			return PTools.GetLanguageDirection(srcLang, trgLang);
		}
		#endregion
	
		#region Date-Time Method _ 날짜/시간 관련 메소드
		/// <summary>
		/// String to DateTime - InvariantCulture과 "yyyyMMddHHmmssZ"를 사용한다.
		/// </summary>
		/// <param name="dtString"></param>
		/// <param name="result"></param>
		/// <returns></returns>
		public static bool TryToDateTime(string dtString, out DateTime result)
		{
			// Parses only the exact format from the string table with invariant rules; the styles
			// read the text as UTC and keep the result in UTC. Returns false instead of throwing
			// on a mismatch.
			return DateTime.TryParseExact(dtString, TSStringTable.STR_DATE_TIME_FORMAT, DateTimeFormatInfo.InvariantInfo,
							System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal, out result);
		}
		#endregion

		#region Convert String to List<string>
		/// <summary>
		/// 문자열을 List<string>으로 바꾼다.
		/// </summary>
		/// <param name="values">변환할 문자열</param>
		/// <param name="separator">string 분리자</param>
		/// <returns></returns>
		public static List<string> ToListFromString(this string values, char separator)
		{
			// Splits on the separator, trims each piece and keeps the first occurrence of each, in
			// order; e.g. " a, b,,a ,c" with ',' gives a, b, c.
			List<string> collection = new List<string>();

			foreach(string name in values.Split(new char[] { separator }, StringSplitOptions.RemoveEmptyEntries))
			{
				string trimName = name.Trim();

				// Empty pieces are dropped by the split, but a piece of only spaces trims to ""
				// and is kept once; the check is case-sensitive.
				if(! collection.Contains(trimName))
				{
					collection.Add(trimName);
				}
			}
			
			return collection;
		}
		#endregion

		#region Font Method _ 폰트 관련 메소드
		/// <summary>
		/// 컨트롤 높이에 적합한 폰트를 돌려준다.
		/// </summary>
		/// <param name="controlHeight">적합한 폰트를 가져오기를 원하는 컨트롤의 높이</param>
		/// <param name="OriginalFont">원본 폰트</param>
		/// <returns>적합한 폰트</returns>
		public static System.Drawing.Font GetFontForControlHeight(int controlHeight, System.Drawing.Font OriginalFont)
		{
			// The size is derived from the height: (height - 7) times em height divided by line
			// spacing. E.g. height 20 with em height 2048 and line spacing 2400 gives 13 * 2048 /
			// 2400, about 11.1 pixels.
			float fAdjustedHeight = controlHeight;	// 컨트롤 셀 높이

			// The original's numeric size is reused as pixels here; only its family and style
			// matter for the result.
			System.Drawing.Font pFont = new Font(OriginalFont.FontFamily, OriginalFont.Size, OriginalFont.Style, GraphicsUnit.Pixel);
			
			// 1. 기존 폰트를 이용하여 셀의 높이를 Pixcel 단위로 구한다.
			if(fAdjustedHeight < 8.0f)		// 8로 보정
			{
				// Heights below 8 are raised to 8, so the factor (height - 7) is at least 1. The
				// caller owns the returned Font.
				fAdjustedHeight = 8.0f;
			}
			
            // 3. EM Size의 Ascender Size(Pixel)
			float fEmHeight = pFont.FontFamily.GetEmHeight(pFont.Style);
          
            // 4. EM Size의 Line Size(Pixel)
			float fLineSpacing = pFont.FontFamily.GetLineSpacing(pFont.Style);
			
            // 6. 폰트 스케일(Get corrected value for 'EmHeight to LineSpacing')
			float fAdjustedFontRatio = (fAdjustedHeight - 7) * fEmHeight / fLineSpacing;
			
            // 7. 폰트 크기를 계산해서 Font객체를 생성한다.
			pFont = new Font(pFont.FontFamily, fAdjustedFontRatio, pFont.Style, GraphicsUnit.Pixel);
			
			// 8. 새로운 폰트를 돌려준다.
			return pFont;
		}

		#endregion
		
		#region Temporary Directory Path _ 임시디렉토리 관련 메소드
		/// <summary>
		/// 임시 디렉토리의 위치값을 돌려준다.
		/// </summary>
		/// <returns>임시 디렉토리 경로</returns>
		public static string GetTemporaryFilePath()
		{
			// GetTempPath ends with a separator, so appending a random name gives a full path.
			string subPath = System.IO.Path.GetTempPath() + System.IO.Path.GetRandomFileName();
			
			// New random names are drawn until one does not exist as a directory.
			while( System.IO.Directory.Exists(subPath) )
			{
				  subPath = System.IO.Path.GetTempPath() + System.IO.Path.GetRandomFileName();
			}

			// The directory is created before returning, so the caller gets an existing, new
			// directory path.
			System.IO.Directory.CreateDirectory(subPath);

			return subPath;
		}
		#endregion

		public static string GetLanguageDisplayName(Garletor.Core.Globalization.CultureCode code)
		{
			try
			{
				// The explicit conversion to CultureInfo can throw for codes it cannot map; any
				// exception is swallowed.
				return ((System.Globalization.CultureInfo)code).DisplayName;
			}
			catch
			{ }
			// Falls back to the code's own name when no display name could be obtained.
			return code.Name;
		}
	}
	#endregion

	#region Class PCheckBoxItem
	/// <summary>
	/// Holds one checked state, set from the constructor and readable and writable through
	/// CheckedState.
	/// </summary>
	public class PCheckBoxItem
	{
		private bool _CheckedState;

		public PCheckBoxItem(bool initialState)
		{
			_CheckedState = initialState;
		}

		public bool CheckedState
		{
			get
			{
				return _CheckedState;
			}
			set
			{
				_CheckedState = value;
			}
		}
	}
	#endregion
}
