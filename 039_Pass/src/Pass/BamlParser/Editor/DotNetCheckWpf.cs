/*
 * Checks a WPF editing screen for layout problems and collects them per localization resource
 * name. PerformCheck lays out the designer visuals and then runs the enabled checks on each key of
 * the target editor's Visuals. The checks are text fitting its frame, an element lying outside its
 * logical parent, repeated keyboard mnemonics and overlapping elements, and results go into
 * CtrlIssues through AddIssues. When a reference editor is given and issues were found, its
 * elements are matched by resource name and re-checked, so that size, outside and overlap issues
 * that exist there too are dropped. Results accumulate across calls until Reset, and GetIssues
 * reads them back by index in first-found order.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;
using DotNetCoreSupport.Common;
using DotNetCoreSupport.Common.Editor;
using IDotNetEditorController = DotNetCoreSupport.Common.IDotNetEditorControllerVirt;

namespace Pass.BamlParser.Editor
{
	/// <summary>
	/// Owns the two editors handed to PerformCheck: Dispose closes them.
	/// </summary>
	class DotNetCheckWpf : IDisposable, IDotNetCheckWpf
	{
		/// <summary>
		/// Keyed by resource name, so elements of the two editors are matched by that name and not
		/// by instance.
		/// </summary>
		private Dictionary<string,CheckIssues> CtrlIssues;		// コントロール検出レポート
		/// <summary>
		/// Holds the same keys as CtrlIssues in insertion order; GetIssues indexes this list
		/// because the dictionary offers no positional access.
		/// </summary>
		private List<string> CtrlIssuesName;					// コントロール名
		private ICheckOptions Options;							// 検出条件
		private IDotNetEditorController Controller;				// コントローラその1
		private WpfEditor SrcWPFEditor;							// 参照編集画面
		private WpfEditor TrgWPFEditor;							// 編集画面
		private TabItem CurrentTabItem;							// テキストチェック中、現在のTabItem
		/// <summary>
		/// Created on the first mnemonic found inside a TabItem; each (letter, tab) pair is
		/// recorded once so that a letter may repeat across tabs.
		/// </summary>
		private List<KeyValuePair<char,TabItem>> MnemonicInTabItem;	// テキストチェック中、タブアイテム・ニーモニック文字のリスト
		/// <summary>
		/// Holds the first control seen for each lowercased mnemonic letter across the whole
		/// screen; later controls with the same letter are reported against it.
		/// </summary>
		private Dictionary<char,FrameworkElement> MnemonicDict;	// テキストチェック中、ニーモニック文字・ウィンドウ上Visual辞書

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="options">検出条件</param>
		/// <param name="parent">コントローラー</param>
		public DotNetCheckWpf(ICheckOptions options, IDotNetEditorController parent)
		{
			this.Options = options;
			this.Controller = parent;
			CtrlIssues = new Dictionary<string,CheckIssues>();
			CtrlIssuesName = new List<string>();
			MnemonicDict = new Dictionary<char,FrameworkElement>();
		}

		/// <summary>
		/// チェックを実行します
		/// </summary>
		/// <param name="srcEditor">参照画面エディタ</param>
		/// <param name="trgEditor">開いている画面エディタ</param>
		public void PerformCheck(IWpfEditor srcEditor, IWpfEditor trgEditor)
		{
			// まず初期化
			this.SrcWPFEditor = srcEditor as WpfEditor;
			// Both arguments are cast with as. The target must be a WpfEditor because
			// UpdateDesignerLayout dereferences it, while a null or non-WpfEditor source simply
			// skips the reference pass.
			this.TrgWPFEditor = trgEditor as WpfEditor;

			// レイアウトの更新
			UpdateDesignerLayout();

			// 開いている編集画面をチェック
			foreach(object o in TrgWPFEditor.Visuals.Keys){
				// Keys that are not a FrameworkElement become null here, and CheckFrameworkElement
				// ignores them.
				CheckFrameworkElement(o as FrameworkElement);
			}

			// 被りチェック
			if(Options.CheckControlOverlap){
				// Runs after the per-element pass, so it can append to entries that pass has
				// already created.
				CheckFrameworkElementsOverlapped(TrgWPFEditor);
			}

			// 開いている編集画面で、指摘項目が無いものは参照編集画面としては、チェックの要まなし
			if(CtrlIssues.Count==0){
				// The reference pass only removes existing issues, so with none found there is
				// nothing to filter.
				return;
			}

			if(SrcWPFEditor!=null){
				// 参照編集画面をチェック
				foreach(object o in SrcWPFEditor.Visuals.Keys){
					// Depends on the target pass having filled CtrlIssues: only resource names
					// already present there are inspected.
					CheckSrcFrameworkElement(o as FrameworkElement);
				}

				// 被りチェック
				if(Options.CheckControlOverlap){
					CheckSrcFrameworkElementsOverlapped(SrcWPFEditor);
				}
			}
		}

		/// <summary>
		/// リセットします
		/// </summary>
		public void Reset()
		{
			// PerformCheck never clears these collections, so call Reset before re-checking or
			// results from earlier runs stay and merge with new ones.
			CtrlIssues.Clear();
			CtrlIssuesName.Clear();
			MnemonicDict.Clear();
			// MnemonicInTabItem is created lazily and may still be null.
			if(MnemonicInTabItem != null)
				MnemonicInTabItem.Clear();
		}

		/// <summary>
		/// デザインの再レイアウトを行う
		/// </summary>
		private void UpdateDesignerLayout()
		{
			// レイアウトの更新
			TrgWPFEditor.DesignerVisual.Measure( new Size(double.PositiveInfinity,double.PositiveInfinity));
			// Measuring with infinite space and arranging at the desired size makes ActualWidth,
			// RenderSize and the transforms used by the checks current before any element is
			// inspected.
			TrgWPFEditor.DesignerVisual.Arrange( new Rect(TrgWPFEditor.DesignerVisual.DesiredSize));
			if(SrcWPFEditor!=null){
				SrcWPFEditor.DesignerVisual.Measure( new Size(double.PositiveInfinity,double.PositiveInfinity));
				SrcWPFEditor.DesignerVisual.Arrange( new Rect(SrcWPFEditor.DesignerVisual.DesiredSize));
			}
		}

		/// <summary>
		/// インデックスから該当するReportデータを取得します
		/// </summary>
		/// <param name="index">インデックス</param>
		/// <param name="name">コントロール名</param>
		/// <returns>レポートデータ</returns>
		public ICheckIssues GetIssues(int index,ref string name)
		{
			// An index at or past the count returns null and leaves name unchanged; a negative
			// index throws from the list indexer.
			if(index>=CtrlIssuesName.Count)
				return null;
			name = CtrlIssuesName[index];
			return CtrlIssues[name];
		}

		#region 開いている編集画面をチェック

		/// <summary>
		/// 要素をチェックします
		/// </summary>
		/// <param name="control">コントロール</param>
		private void CheckFrameworkElement(FrameworkElement control)
		{
			if(control == null)
				return;

			// タブアイテムの場合は、前回チェックしたタブアイテムを記憶しておく
			bool isTabItem = control is TabItem;
			TabItem previousTabItem = null;
			// CurrentTabItem is the nearest TabItem enclosing this element while its checks run
			// and is restored at the end, so the mnemonic check can tell which tab it is in.
			previousTabItem = CurrentTabItem;
			// The search starts from the logical parent, so a TabItem gets the TabItem that
			// encloses it, or null.
			CurrentTabItem = FindParentTabItem(control);

			// まずはインスタンス作成
			CheckIssues checkIssues = new CheckIssues();

			// テキストが表示範囲内に収まっているか?
			if(Options.CheckControlSize){
				if(!CheckFrameworkElementFitsTextSize(control)){
					checkIssues.AddIssue(new CheckIssue(EIssueType.TextFitsSize));
				}
			}

			// コントロールはパーレントからはみ出していないか?
			if(Options.CheckControlOutside){
				if(CheckFrameworkElementOutsideParent(control)){
					checkIssues.AddIssue(new CheckIssue(EIssueType.OutsideParent));
				}
			}

			// キーボードのニーモニック(テキスト中のアンダースコア)が同一画面上で
			// 複数のコントロールに設定されていないか?
			if(Options.CheckMnemonic){
				// Mnemonic issues are added straight to checkIssues and name the earlier control
				// that has the same letter.
				CheckFrameworkElementMnemonic(control,checkIssues);
			}

			// チェック結果をリストに格納
			if(checkIssues.Count>0){
				// Elements without findings are not registered here.
				AddIssues(control,TrgWPFEditor,checkIssues);
			}

			// Restored so that CurrentTabItem does not carry over to the next element.
			CurrentTabItem = previousTabItem;
		}

		private TabItem FindParentTabItem(FrameworkElement control)
		{
			DependencyObject parent = LogicalTreeHelper.GetParent(control);
			// Walks LogicalTreeHelper parents until it reaches a TabItem or the root, and returns
			// null when no TabItem encloses the control.
			while(parent != null && !(parent is TabItem)){ parent = LogicalTreeHelper.GetParent(parent); }
			return parent as TabItem;
		}

		/// <summary>
		/// チェック結果をコレクションへ格納します
		/// 
		/// ※チェック結果を格納するのは、コントロールのResource名とDotNetCheckIssues
		///   WPFは、コントロールにキーと名称を持たせることが、必須ではないため。
		/// </summary>
		/// <param name="control">コントロール</param>
		/// <param name="editor">エディタ</param>
		/// <param name="checkIssues">指摘</param>
		private void AddIssues(FrameworkElement control,WpfEditor editor, CheckIssues checkIssues)
		{
			// コントロールからリソース名を取り出す
			string resName = GetControlResourceName(control,editor);

			// リソース名が取得できていない場合、追加不可
			if(string.IsNullOrEmpty(resName))
				return;

			// コントロール名がLocalizeファイル中に定義されているか?
			if(!Controller.ResourceExists(resName))
				return;

			// すでに同一キーで登録があるかどうか確認
			if(!CtrlIssues.ContainsKey(resName)){
				// 新規登録
				CtrlIssues.Add(resName,checkIssues);
				// A name goes into the ordered list only on first registration, so each resource
				// name appears there once.
				CtrlIssuesName.Add(resName);
			}else{
				// 同一キー存在した場合は、指摘事項があれば、加えていく
				CheckIssues issues = CtrlIssues[resName];
				// A later element with the same resource name has its issues appended one by one
				// to the existing entry.
				for(int i=0,j=checkIssues.Count;i<j;i++){
					issues.AddIssue(checkIssues.GetIssue(i));
				}
			}
		}

		/// <summary>
		/// コントロールからResource名を取得します
		/// </summary>
		/// <param name="control">コントロール</param>
		/// <param name="editor">エディタ</param>
		/// <returns>Resource名</returns>
		private string GetControlResourceName(FrameworkElement control, WpfEditor editor)
		{
			// コントロールの存在チェック
			if(!editor.Visuals.ContainsKey(control))
				return "";
			// XAMLファイル上のコントロール名の取得
			string name = editor.Visuals[control];
			// Local用Resourceファイル保存名の取得
			name = Controller.GetControlResourceName(name);
			// Returns an empty string when the control is not a key of editor.Visuals; otherwise
			// the controller maps the XAML name to its resource name.
			return name;
		}

		/// <summary>
		/// Sizableなコントロールならtrueを返します
		/// </summary>
		/// <param name="control">コントロール</param>
		/// <returns>Sizableならtrue</returns>
		private bool IsSizeableControl(FrameworkElement control)
		{
			// HeaderedContentControl subclasses such as TabItem, GroupBox and Expander are
			// excluded from the text-size and outside-parent checks, and cannot be the first
			// element of an overlap pair.
			if(control is HeaderedContentControl)
				return false;

			return true;
		}

		/// <summary>
		/// コントロールのテキストを取得します
		/// </summary>
		/// <param name="control">コントロール</param>
		/// <returns>テキスト文字列</returns>
		private string GetControlText(FrameworkElement control)
		{
			// テキスト文字列を取得
			string text = null;
			// HeaderedContentControl is tested before ContentControl because it derives from it; a
			// Header or Content that is not a string yields null, which callers treat as no text.
			if(control is HeaderedContentControl){
				// ヘッダーを持っているコントロール
				text = ((HeaderedContentControl)control).Header as string;
			}else if(control is ContentControl){
				// コンテンツを持っているコントロール
				text = ((ContentControl)control).Content as string;
			}else if(control is TextBlock){
				// テキストプロパティを持っているコントロール
				text = ((TextBlock)control).Text;
			}

			return text;
		}

		/// <summary>
		/// テキストチェック対象でサイズ内に収まっていればtrue
		/// 
		///	※コントロールの大きさは日本語独自の計算が必要であるため、WPF上のコントロールがサポートしているActualWidth,Heightでの
		///	  算出結果では正しくないため、別のアプローチをしている
		///     今回のチェックは、将来のテキスト変更に伴いサイズに収まらない場合があるため、初期状態の大きさのみでのチェックではなく
		///		もう少し先、例えば多少のテキスト変更の場合にズレがないかをチェックしたい
		///	    
		///	   この関数自体は、コントロールのRenderSizeを変更する可能性があるため、ParentがGridの場合、Gridの設定により変更が
		///	   戻されてしまう場合がある
		/// </summary>
		/// <param name="control">コントロール</param>
		/// <returns>テキストが枠内に収まっていればtrue</returns>
		private bool CheckFrameworkElementFitsTextSize(FrameworkElement control)
		{
			// 実際の枠のサイズ
			double actualWidth = Math.Min(control.ActualWidth, double.IsNaN(control.Width) ? double.MaxValue : control.Width);
			// The frame is the smaller of the laid-out size and the explicit size, where NaN means
			// no explicit size. Example: ActualWidth 120 with Width 100 gives 100, and with Width
			// NaN it gives 120.
			double actualHeight = Math.Min(control.ActualHeight, double.IsNaN(control.Height) ? double.MaxValue : control.Height);

			// テキストが無い場合は何も無いので、テキストは正しく収まっていることにする
			if(string.IsNullOrEmpty(GetControlText(control)))
				return true;

			// Sizableなコントロールではない場合も、テキストは正しく収まっていることにする
			if(!this.IsSizeableControl(control))
				return true;

			// 正しく収まっているかどうかのフラグ
			bool isFits = true;

			// 初期状態を保存
			double currentW = control.Width;
			double currentH = control.Height;
			Thickness currentT = control.Margin;
			Size currentS = control.DesiredSize;
			// These values are saved because the steps below relax them to measure the natural
			// size of the text.
			Rect currentSlot = LayoutInformation.GetLayoutSlot(control);

			// サイズを取得するために自由なサイズに再設定
			control.Width = double.NaN;
			control.Height = double.NaN;
			// Clearing the explicit size and margin lets a Measure with infinite space report the
			// unconstrained size of the text.
			control.Margin = new Thickness(0.0);

			// レイアウトの更新
			control.Measure(new System.Windows.Size(double.PositiveInfinity , double.PositiveInfinity ));  
			control.Arrange(new System.Windows.Rect(control.DesiredSize));  

			// 必要なサイズが実際の枠より大きければチェック
			if(    actualWidth < control.ActualWidth 
				|| actualHeight < control.ActualHeight	){
				// Only a TextBlock with wrapping enabled can recover by growing downward; any
				// other control that is too wide or too tall fails.
				if( control is TextBlock 
					&& 	(TextWrapping)control.GetValue(TextBlock.TextWrappingProperty) != TextWrapping.NoWrap){

					// 折り返しが可能な場合
					// 枠の横に収まるまで行を追加して、コントロールのサイズを拡大し
					// 設定されている枠のサイズより大きければ、枠外にはみ出していることを意味する
					if(actualHeight > control.ActualHeight){
						// 枠の横に収まるまで行を追加して、コントロールのサイズを拡大
						control.Measure(new System.Windows.Size(actualWidth , double.PositiveInfinity ));  
						control.Arrange(new System.Windows.Rect(control.DesiredSize));  

						// 設定されている枠のサイズより大きければ、枠外にはみ出していることを意味する
						if(    actualWidth >= control.ActualWidth 
							&& actualHeight >= control.ActualHeight	){
							isFits = true;
						}else{
							isFits = false;
						}
					}else{
						// The single-line height already reaches the frame height, so wrapping
						// cannot help.
						isFits = false;
					}
				}else{
					isFits = false;
				}
			}

			// 初期状態に戻す
			control.Width = currentW;
			control.Height = currentH;
			control.Margin = currentT;
			// Restores the saved values and lays the control out again in its previous layout
			// slot; a Grid parent may still override the restored size.
			control.Measure(currentS);  
			control.Arrange(currentSlot);  

			return isFits;
		}

		/// <summary>
		/// パーレント相対で外側にある場合はtrue
		/// </summary>
		/// <param name="control">コントロール</param>
		/// <returns>外側にある場合はtrue</returns>
		private bool CheckFrameworkElementOutsideParent(FrameworkElement control)
		{
			if(!IsSizeableControl(control))
				return false;

			// Parentを取得
			UIElement parent = control.Parent as UIElement;
			// Only the logical Parent is used; a parent that is not a UIElement, or no parent at
			// all, counts as inside.
			if(parent!=null){
				// サイズを取得 - 初期サイズを取得
				Rect parentRect = new Rect(parent.RenderSize);
				// TransformToAncestor throws when parent is not a visual ancestor, and that case
				// is reported as inside. Example: a parent of 200x100 and a control of 40x20 at
				// (180,10) that ends at x 220 is outside.
				try{
					// 論理親と相対位置から初期サイズを求める
					Rect controlRect = control.TransformToAncestor(parent).TransformBounds(new Rect(control.RenderSize));

					// ParentのサイズがControlのサイズを含んでいなければ、Parentからはみだしていることになる
					if(!parentRect.Contains(controlRect)){
						return true;
					}
				}catch(Exception){
				}
			}
			return false;
		}

		/// <summary>
		/// コントロールのテキストからニーモニック文字を取得します
		/// </summary>
		/// <param name="str">取得対象文字列</param>
		/// <returns>ニーモニック文字</returns>
		private char GetMnemonic(string str)
		{
			for(int i=0;i<str.Length;i++){
				if(str[i]=='_'){
					// The prefix ++i consumes the character after '_'. A doubled "__" is skipped
					// as an escaped underscore, and a trailing '_' yields nothing. Example:
					// "Save__As_x" skips the pair at indexes 4 and 5 and returns 'x'.
					if(++i != str.Length && str[i] != '_'){
						// Lowercased so that mnemonics differing only in case count as the same
						// key.
						return char.ToLower(str[i]);
					}
				}
			}
			// A null character means no mnemonic, which the caller tests against 0.
			return '\0';
		}

		/// <summary>
		/// コントロールのニーモニック文字をチェックします
		/// </summary>
		/// <param name="control">コントロール</param>
		/// <param name="issues">ニーモニック文字指摘</param>
		private void CheckFrameworkElementMnemonic(FrameworkElement control, CheckIssues issues)
		{
			// ニーモニック文字を取得
			string text = GetControlText(control);
			if(string.IsNullOrEmpty(text)){
				return;
			}
			char mnemonic = GetMnemonic(text);

			// ニーモニック文字が無い場合は、チェックに引っかかる事はない
			if(mnemonic==0)
				return;

			// Inside a TabItem a letter may repeat across different tabs; a repeat within the same
			// tab falls through as if outside any tab. Example: "_Open" in tab A and then
			// "_Options" in tab B give no issue, while a second "_Other" in tab A is reported.
			bool isInTabItem = (CurrentTabItem != null);

			// TabItem内だったら
			if(isInTabItem){
				// TabItem内のMnemonicを記録
				KeyValuePair<char,TabItem> keyValue = new KeyValuePair<char,TabItem>(mnemonic,CurrentTabItem);

				// ニーモニックのリストがまだ生成されていなければ
				if(MnemonicInTabItem == null){
					// ニーモニックリスト生成
					MnemonicInTabItem = new List<KeyValuePair<char,TabItem>>();
				}

				// ニーモニックがリストにまだ存在しないなら
				if(!MnemonicInTabItem.Contains(keyValue)){
					// ニーモニックをリストに保存しておく
					MnemonicInTabItem.Add(keyValue);
				}else{
					// ニーモニックが同じTabItemの中に存在する事になった
					// このままディクショナリの登録へ行かせてエラーになるようにする
					isInTabItem = false;
				}
			}


			// ニーモニック文字がディクショナリに保存されていなければ
			if(!MnemonicDict.ContainsKey(mnemonic)){
				// 新規追加
				MnemonicDict.Add(mnemonic,control);
				// The first control with a letter is only recorded, never reported; reports go to
				// later controls.
				return;
			}

			// ニーモニック文字が既に保存されていて、TabItemの外側だったら
			if(!isInTabItem){
				// ディクショナリが保存していたコントロールからResource名取得
				string resName = GetControlResourceName(MnemonicDict[mnemonic],TrgWPFEditor);
				// No issue is raised when the stored control has no resource name, since the
				// report could not name it.
				if(string.IsNullOrEmpty(resName))
					return;

				// Attached to the current control, naming the control first stored for that
				// letter, which may be in another tab.
				CheckIssueExt issueExt = new CheckIssueExt(EIssueType.Mnemonic);
				issueExt.RefCtrlNames.Add(resName);
				issues.AddIssue(issueExt);
			}
		}

		/// <summary>
		/// コントロール同士が被っているかどうかチェック
		/// </summary>
		/// <param name="editor">開いているエディタ</param>
		private void CheckFrameworkElementsOverlapped(WpfEditor editor)
		{
			// Each pair is visited once, with j after i, so an overlap is reported only on the
			// element that comes first in key order.
			int cnt = editor.Visuals.Keys.Count;
			// フレームワークエレメントを順に探す
			for(int i=0;i<cnt;i++){
				FrameworkElement ctrl = editor.Visuals.Keys.ElementAt(i) as FrameworkElement;
				if(ctrl == null)
					continue;

				// Only the first element of a pair is filtered by IsSizeableControl; the partner
				// is not.
				if(!IsSizeableControl(ctrl))
					continue;

				// エディター内の位置取得
				Rect rect;
				try{
					// Bounds are converted to DesignerVisual coordinates so that elements under
					// different parents compare in one space; elements that cannot be transformed
					// are skipped.
					rect = ctrl.TransformToAncestor(editor.DesignerVisual).TransformBounds((new Rect(ctrl.RenderSize)));
				}catch(Exception){
					continue;
				}
				
				CheckIssueExt issueExt = null;

				for(int j=i+1;j<cnt;j++){
					FrameworkElement other = editor.Visuals.Keys.ElementAt(j) as FrameworkElement;
					if(other == null)
						continue;

					// 親子関係があるとダメなので先にチェック
					if(other.IsAncestorOf(ctrl)||ctrl.IsAncestorOf(other))
						continue;

					// エディター内の位置取得
					Rect otherRect;
					try{
						otherRect = other.TransformToAncestor(editor.DesignerVisual).TransformBounds((new Rect(other.RenderSize)));
					}catch(Exception){
						continue;
					}

					if(rect.IntersectsWith(otherRect)){
						// レポートの作成
						if(issueExt == null){
							issueExt = new CheckIssueExt(EIssueType.Overlapped);
						}

						// 被っているコントロールの名前を格納する
						string name = GetControlResourceName(other,editor);
						issueExt.RefCtrlNames.Add(name);
						// The break keeps only the first overlapping partner, so RefCtrlNames gets
						// at most one name here.
						break;
					}
				}

				if(issueExt !=null){
					string name = GetControlResourceName(ctrl,editor);
					CheckIssues issues;
					// An element with no earlier entry gets a fresh CheckIssues registered through
					// AddIssues; the dictionary keeps that same instance, so adding issueExt
					// afterwards still reaches CtrlIssues. If AddIssues rejects the name, the
					// issue goes only into the unregistered object.
					if(!CtrlIssues.TryGetValue(name, out issues)){
						issues = new CheckIssues();
						AddIssues(ctrl,editor,issues);
					}
					issues.AddIssue(issueExt);
				}
			}
		}
		#endregion 開いている編集画面をチェック

		#region 参照編集画面をチェック

		/// <summary>
		/// 参照編集画面の要素をチェックします
		/// </summary>
		/// <param name="control">コントロール</param>
		private void CheckSrcFrameworkElement(FrameworkElement control)
		{
			if(control == null)
				return;

			// コントロールからリソース名を取り出す
			string resName = GetControlResourceName(control,SrcWPFEditor);

			// リソース名が取得できていない場合、追加不可
			if(string.IsNullOrEmpty(resName))
				return;

			// ウィンドウ上の存在チェック - 前チェック時に指摘事項があるようなら
			if(CtrlIssues.ContainsKey(resName)){
				// チェックしているコントロールのチェック項目に対応しているか調べる
				//
				// 参照編集画面をチェックする理由は、開いている編集画面で見つけた指摘事項が
				// 参照編集画面では正しい可能性があるかどうか調べるために必要
				// 反対方向では、局面が多くなるため、チェックしないことにした

				// ディクショナリの検出リストを調べる
				CheckIssues issues = CtrlIssues[resName];
				// Iterates backward so that RemoveAt does not shift entries still to be visited.
				for(int i=issues.Count-1 ;i>=0;i--){
					switch(issues.GetIssue(i).Type){
					// ニーモニックは対象外
					case EIssueType.Mnemonic:
						// Mnemonic issues from the target screen are kept as they are.
						break;
					// TextFitsSizeは、参照編集画面でも収まっていなければ除外
					case EIssueType.TextFitsSize:
						if(!CheckFrameworkElementFitsTextSize(control)){
							// Removed when the reference screen has the same problem, leaving only
							// the issues that are new in the target.
							issues.RemoveAt(i);
 						}
						break;
					//外部にはみ出していた場合は、除外
					case EIssueType.OutsideParent:
						// Same rule as for text size: an element that is outside in the reference
						// screen too is not reported.
						if(CheckFrameworkElementOutsideParent(control)){
							issues.RemoveAt(i);
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// 参照編集画面のコントロール同士が被っているかどうかチェック
		/// </summary>
		/// <param name="editor">参照エディタ</param>
		private void CheckSrcFrameworkElementsOverlapped(WpfEditor editor)
		{
			int cnt = editor.Visuals.Keys.Count;
			// フレームワークエレメントを順に探す
			for(int i=0;i<cnt;i++){
				FrameworkElement ctrl = editor.Visuals.Keys.ElementAt(i) as FrameworkElement;
				if(ctrl == null)
					continue;

				// コントロールからリソース名を取り出す
				string resName = GetControlResourceName(ctrl,editor);

				// ウィンドウ上の存在チェック - 前チェック時に指摘事項が見つかった場合
				if(!CtrlIssues.ContainsKey(resName))
					continue;

				CheckIssues issues = CtrlIssues[resName];
				// Only elements whose target entry already holds an Overlapped issue are examined.
				CheckIssueExt issue = issues.GetIssue(EIssueType.Overlapped) as CheckIssueExt;
				if(issue == null)
					continue;

				// エディター内の位置取得
				Rect rect;
				try{
					rect = ctrl.TransformToAncestor(editor.DesignerVisual).TransformBounds((new Rect(ctrl.RenderSize)));
				}catch(Exception){
					continue;
				}
				
				// Only partners later in the reference editor's key order are compared, as in the
				// target pass.
				for(int j=i+1;j<cnt;j++){
					FrameworkElement other = editor.Visuals.Keys.ElementAt(j) as FrameworkElement;
					if(other == null)
						continue;

					// 親子関係があるとダメなので先にチェック
					if(other.IsAncestorOf(ctrl)||ctrl.IsAncestorOf(other))
						continue;

					Rect otherRect;
					try{
						otherRect = other.TransformToAncestor(editor.DesignerVisual).TransformBounds((new Rect(other.RenderSize)));
					}catch(Exception){
						continue;
					}

					if(rect.IntersectsWith(otherRect)){
						// 参照編集画面でも被っているコントロールの名前を指摘から除外する
						string name = GetControlResourceName(other,editor);
						// Partners that overlap in the reference screen too are taken off the
						// issue by resource name.
						issue.RemoveCtrlName(name);
					}
				}
				// 指摘事項0個なら意味が無いので削除する
				if(issue.RefCtrlNames.Count==0){
					// An Overlapped issue with all its names removed is dropped, but the entry
					// stays in CtrlIssues even if it is now empty.
					issues.RemoveIssue(issue);
				}
			}
		}
		#endregion 参照編集画面をチェック


		#region IDisposable メンバ
		public void Dispose() {
			Dispose(true);
			//SuppressFinalize : 指定されたオブジェクトのファイナライザが呼び出されないようにします。
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Set after the first Dispose, so later calls do nothing.
		/// </summary>
		private bool Disposed;
		private void Dispose(bool disposing) {
			//すでにDisposeが実行されている場合は二重処理を避ける。
			if (!Disposed) {
				//明示的な開放かどうかを判定する。
				if (disposing) {
					//明示的な開放
					try {
						//ここにDispose可能な複数のオブジェクトを列挙する。
						if(SrcWPFEditor!=null){
							// Exceptions thrown by Close are swallowed by the surrounding catch.
							SrcWPFEditor.Close();
							SrcWPFEditor = null;
						}
						if(TrgWPFEditor!=null){
							TrgWPFEditor.Close();
							TrgWPFEditor = null;
						}
					} catch {
						//Dispose中のエラーは無視する
					}
				}
				Disposed = true;
			}
		}
		#endregion
	}
}
