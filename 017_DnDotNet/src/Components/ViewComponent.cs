using System;
using System.Drawing;
using System.Windows.Forms;
using Pass.AddIn.Core;
using DotNetCoreSupport.Common;
using DnDotNet.Editor.WFEditor;
using DnDotNet.Editor.WPFEditor;
using DnDotNet.ReflectionHelper;
using DnDotNet.WFControlModel;

namespace DnDotNet.Components
{
	/// <summary>
	/// The custom editor the host opens on a resource: a BAML resource gets the WPF view (BamlView),
	/// a form (Dialog.NET) the WinForms design surface in a panel that becomes the editor's child,
	/// loaded from the strings by WFDesignerLoader.
	/// </summary>
	public class ViewComponent : IPAINetCustomEditor
	{
		private const int ResourceTypeProperty = -2;

		private readonly IPAINetCustomEditor _bamlView;
		private readonly QuarovioEditorControler _editorControler;
		private readonly WFDesignSurface _surface;
		private readonly WFDesignerLoader _loader;
		private readonly Panel _panel;

		public ViewComponent(CPAIResourceEditor editor, CPAIResource resource, CPAIAddIn addin)
		{
			GlobalParseData gp = GlobalParseData.Singleton();
			if (resource.GetProperty((enmDefaultResourceProperties)ResourceTypeProperty) as string == "BAML")
			{
				_bamlView = new BamlView(editor, resource, gp.AppTools, addin, new FrameworkVersion());
				return;
			}
			PAIResourceE resourceE = new PAIResourceE(resource);
			_editorControler = new QuarovioEditorControler(editor, resourceE, addin);
			CPAIToken2 root = resourceE["$this"];
			bool isForm = root != null && ((TokenFlags)Convert.ToInt32(root.GetProperty(enmTokenProperties.PAIToken_Flags) ?? 0) & TokenFlags.IsWinForm) != 0;

			_panel = new Panel { Dock = DockStyle.Fill };
			editor.SetChild(_panel, true);
			_surface = new WFDesignSurface(_editorControler);
			_surface.Surface.InitializeSurface(_panel.Handle);
			_loader = new WFDesignerLoader(_editorControler, _surface, isForm ? WinFormBaseType.Form : WinFormBaseType.UserControl);
			_surface.Surface.DoBeginLoad(_loader.Loader);
		}

		/// <summary>The errors of the last load (empty when the form loaded).</summary>
		public string GetErrors()
		{
			return _surface != null ? _surface.Surface.GetErrors() : string.Empty;
		}

		public int Destroy()
		{
			if (_bamlView != null)
				return _bamlView.Destroy();
			_loader.Dispose();
			_surface.Surface.Dispose();
			_panel.Dispose();
			return 0;
		}

		public int GetInfoData(ref CPAICEInfo info)
		{
			if (_bamlView != null)
				return _bamlView.GetInfoData(ref info);
			info.SizeMode = enmCustomEditorSizeMode.SettableFillParent;
			return 0;
		}

		public int OnSelChange(CPAITokenSelection tokensel, ref bool redraw)
		{
			if (_bamlView != null)
				return _bamlView.OnSelChange(tokensel, ref redraw);
			int index = 0;
			CPAIToken token = tokensel.GetCount() > 0 ? tokensel.GetToken(0, ref index) : null;
			if (token != null)
				_editorControler.SelectComponent(new CPAIToken2(token), false);
			return 0;
		}

		public int OnWindowMessage(int msg, IntPtr lparam, IntPtr wparam, ref bool cancel)
		{
			return _bamlView != null ? _bamlView.OnWindowMessage(msg, lparam, wparam, ref cancel) : 0;
		}

		public int Paint(int hdc)
		{
			return _bamlView != null ? _bamlView.Paint(hdc) : 0;
		}

		public int OnSize(Size size)
		{
			if (_bamlView != null)
				return _bamlView.OnSize(size);
			_surface.Surface.OnSize(size.Width, size.Height);
			return 0;
		}

		public int UpdateCtrl(int inx, UpdateCtrlFlags flags)
		{
			if (_bamlView != null)
				return _bamlView.UpdateCtrl(inx, flags);
			_surface.Surface.RefreshView();
			return 0;
		}

		public int OnTextInput(CPAITokenSelection toksel, string text)
		{
			return _bamlView != null ? _bamlView.OnTextInput(toksel, text) : 0;
		}

		public int OnFilterToken(int inx, ref bool display)
		{
			return _bamlView != null ? _bamlView.OnFilterToken(inx, ref display) : 0;
		}
	}
}
