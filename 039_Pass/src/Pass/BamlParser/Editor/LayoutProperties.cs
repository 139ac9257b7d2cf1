/*
 * Describes the layout properties the WPF editor can rewrite (Width, Height, Margin, Canvas.Left
 * and Canvas.Top) as ILayoutProperty objects. Each subclass overrides the virtual getters of
 * AbstractLayoutProperty to give a name, whether it is an attached property, a BAML parser
 * property declaration, a WPF DependencyProperty and a TypeConverter for text values. The explicit
 * ILayoutProperty members wrap those results for callers. LayoutProperties exposes one shared
 * static instance of each.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DotNetCoreSupport.Common;
using System.ComponentModel;
using Pass.BamlParser.App;

namespace Pass.BamlParser.Editor
{
	/// <summary>
	/// LayoutPropertyのひな形
	/// </summary>
	public abstract class AbstractLayoutProperty : ILayoutProperty
	{
		/// <summary>
		/// Name
		/// </summary>
		public virtual string Name{
			get{
				// The base getters throw, so a subclass must override every member reached through
				// ILayoutProperty, or callers get an exception.
				throw new Exception("The method or operation is not implemented.");
			}
		}
		/// <summary>
		/// IsAttachedProperty
		/// </summary>
		public virtual bool IsAttachedProperty{
			get{
				throw new Exception("The method or operation is not implemented.");
			}
		}
		/// <summary>
		/// ParserProp
		/// </summary>
		public virtual BamlProperty ParserProp{
			get{
				throw new Exception("The method or operation is not implemented.");
			}
		}
		/// <summary>
		/// Dp
		/// </summary>
		public virtual DependencyProperty Dp{
			get{
				throw new Exception("The method or operation is not implemented.");
			}
		}
		/// <summary>
		/// TypeConverter
		/// </summary>
		public virtual TypeConverter Tc{
			get{
				throw new Exception("The method or operation is not implemented.");
			}
		}

		#region ILayoutProperty メンバ

		/// <summary>
		/// The explicit interface members forward to the virtual getters, so each access re-runs
		/// the override.
		/// </summary>
		IBamlProperty ILayoutProperty.ParserProperty{
			get{
				return ParserProp;
			}
		}

		IBamlDependencyProperty ILayoutProperty.Dependency{
			get{
				// Wraps whatever Dp returns, including null for Height, Width and Margin, in a new
				// BamlDependencyProperty on every access.
				return new BamlDependencyProperty(Dp);
			}
		}

		IBamlTypeConverter ILayoutProperty.TypeConverter{
			get{
				// A new wrapper around a new converter is made on every access, so callers share
				// no instance.
				return new BamlTypeConverter(Tc);
			}
		}

		#endregion

	}


	/// <summary>
	/// Canvas.Leftクラス
	/// </summary>
	class CanvasLeftProperty : AbstractLayoutProperty
	{
		/// <summary>
		/// Converter
		/// </summary>
		public override TypeConverter Tc{
			get{
				// DoubleConverter turns text such as "12.5" into the double position value.
				return new DoubleConverter();
			}
		}
		/// <summary>
		/// IsAttachedProperty
		/// </summary>
		public override bool IsAttachedProperty{
			get{
				return true;
			}
		}
		/// <summary>
		/// Name
		/// </summary>
		public override string Name{
			get{
				return "Canvas.Left";
			}
		}
		/// <summary>
		/// Dp
		/// </summary>
		public override DependencyProperty Dp{
			get{
				// The attached Canvas.Left dependency property, which goes with IsAttachedProperty
				// returning true.
				return Canvas.LeftProperty;
			}
		}
		/// <summary>
		/// ParserProp
		/// </summary>
		public override BamlProperty ParserProp{
			get{
				// Builds a fresh declaration of Canvas.Left in System.Windows.Controls from
				// PresentationFramework on each get, so changes to the returned object do not
				// reach other callers.
				TypeDeclaration TFE = new TypeDeclaration("Canvas", "System.Windows.Controls", BamlHelper.GetDefaultAssembly(DefaultAssemblyID.PresentationFramework));
				BamlProperty bp = new BamlProperty(PropertyType.Value);
				PropertyDeclaration PD = new PropertyDeclaration("Left", TFE);
				bp.PropertyDeclaration = PD;
				return bp;
			}
		}
	}

	/// <summary>
	/// Canvas.Topクラス
	/// </summary>
	class CanvasTopProperty : AbstractLayoutProperty
	{
		/// <summary>
		/// Converter
		/// </summary>
		public override TypeConverter Tc{
			get{
				return new DoubleConverter();
			}
		}
		/// <summary>
		/// IsAttachedProperty
		/// </summary>
		public override bool IsAttachedProperty{
			get{
				return true;
			}
		}
		/// <summary>
		/// Name
		/// </summary>
		public override string Name{
			get{
				return "Canvas.Top";
			}
		}
		/// <summary>
		/// Dp
		/// </summary>
		public override DependencyProperty Dp{
			get{
				return Canvas.TopProperty;
			}
		}
		/// <summary>
		/// ParserProp
		/// </summary>
		public override BamlProperty ParserProp{
			get{
				// Same construction as Canvas.Left with the member name Top.
				TypeDeclaration TFE = new TypeDeclaration("Canvas", "System.Windows.Controls", BamlHelper.GetDefaultAssembly(DefaultAssemblyID.PresentationFramework));
				BamlProperty bp = new BamlProperty(PropertyType.Value);
				PropertyDeclaration PD = new PropertyDeclaration("Top", TFE);
				bp.PropertyDeclaration = PD;
				return bp;
			}
		}
	}

	/// <summary>
	/// Heightクラス
	/// </summary>
	public class HeightProperty : AbstractLayoutProperty
	{
		/// <summary>
		/// Name
		/// </summary>
		public override string Name{
			get{
				return "Height";
			}
		}
		/// <summary>
		/// IsAttachedProperty
		/// </summary>
		public override bool IsAttachedProperty{
			get{
				return false;
			}
		}
		/// <summary>
		/// ParserProp
		/// </summary>
		public override BamlProperty ParserProp{
			get{
				// Height is declared on FrameworkElement, the WPF type that defines it.
				TypeDeclaration TFE = new TypeDeclaration("FrameworkElement", "System.Windows", BamlHelper.GetDefaultAssembly(DefaultAssemblyID.PresentationFramework));
				BamlProperty bp = new BamlProperty(PropertyType.Value);
				PropertyDeclaration PD = new PropertyDeclaration("Height", TFE);
				bp.PropertyDeclaration = PD;
				return bp;
			}
		}
		/// <summary>
		/// Dp
		/// </summary>
		public override DependencyProperty Dp{
			get{
				// These non-attached properties supply no DependencyProperty; only the Canvas
				// properties do.
				return null;
			}
		}
		/// <summary>
		/// Converter
		/// </summary>
		public override TypeConverter Tc{
			get{
				return new DoubleConverter();
			}
		}
	}

	/// <summary>
	/// LayoutPropertyデフォルトまとめ
	/// </summary>
	public class LayoutProperties
	{
		/// <summary>
		/// Single instances created when the type initializes and shared by every caller.
		/// </summary>
		private static ILayoutProperty _height = new HeightProperty();
		/// <summary>
		/// heightプロパティ
		/// </summary>
		public static ILayoutProperty Height{
			get{
				return _height;
			}
		}

		private static ILayoutProperty _width = new WidthProperty();
		/// <summary>
		/// 幅プロパティ
		/// </summary>
		public static ILayoutProperty Width{
			get{
				return _width;
			}
		}

		private static ILayoutProperty _canvasTop = new CanvasTopProperty();
		/// <summary>
		/// 横位置プロパティ
		/// </summary>
		public static ILayoutProperty CanvasLeft{
			// Returns _canvasLeft, which is declared below; static initializers finish before any
			// getter runs, so the order of the fields does not matter.
			get{
				return _canvasLeft;
			}
		}

		private static ILayoutProperty _canvasLeft = new CanvasLeftProperty();
		/// <summary>
		/// 縦位置プロパティ
		/// </summary>
		public static ILayoutProperty CanvasTop{
			get{
				return _canvasTop;
			}
		}

		private static ILayoutProperty _margin = new MarginProperty();
		/// <summary>
		/// 余白プロパティ
		/// </summary>
		public static ILayoutProperty Margin{
			get{
				return _margin;
			}
		}
	}


	/// <summary>
	/// Marginクラス
	/// </summary>
	public class MarginProperty : AbstractLayoutProperty
	{
		/// <summary>
		/// Name
		/// </summary>
		public override string Name{
			get{
				return "Margin";
			}
		}
		/// <summary>
		/// IsAttachedProperty
		/// </summary>
		public override bool IsAttachedProperty{
			get{
				return false;
			}
		}
		/// <summary>
		/// ParserProp
		/// </summary>
		public override BamlProperty ParserProp{
			get{
				TypeDeclaration TFE = new TypeDeclaration("FrameworkElement", "System.Windows", BamlHelper.GetDefaultAssembly(DefaultAssemblyID.PresentationFramework));
				BamlProperty bp = new BamlProperty(PropertyType.Value);
				PropertyDeclaration PD = new PropertyDeclaration("Margin", TFE);
				bp.PropertyDeclaration = PD;
				return bp;
			}
		}
		/// <summary>
		/// Dp
		/// </summary>
		public override DependencyProperty Dp{
			get{
				return null;
			}
		}
		/// <summary>
		/// Converter
		/// </summary>
		public override TypeConverter Tc{
			get{
				// ThicknessConverter accepts forms such as "5" or "1,2,3,4" for Margin.
				return new ThicknessConverter();
			}
		}
	}

	/// <summary>
	/// Widthクラス
	/// </summary>
	public class WidthProperty : AbstractLayoutProperty
	{
		/// <summary>
		/// プロパティ名
		/// </summary>
		public override string Name{
			get{
				return "Width";
			}
		}
		/// <summary>
		/// 追加プロパティかどうか
		/// </summary>
		public override bool IsAttachedProperty{
			get{
				return false;
			}
		}
		/// <summary>
		/// ParserProp
		/// </summary>
		public override BamlProperty ParserProp{
			get{
				TypeDeclaration TFE = new TypeDeclaration("FrameworkElement", "System.Windows", BamlHelper.GetDefaultAssembly(DefaultAssemblyID.PresentationFramework));
				BamlProperty bp = new BamlProperty(PropertyType.Value);
				PropertyDeclaration PD = new PropertyDeclaration("Width", TFE);
				bp.PropertyDeclaration = PD;
				return bp;
			}
		}
		/// <summary>
		/// 依存関係プロパティ
		/// </summary>
		public override DependencyProperty Dp{
			get{
				return null;
			}
		}
		/// <summary>
		/// 幅のコンバーター
		/// </summary>
		public override TypeConverter Tc{
			get{
				// Width has the same shape as Height: a FrameworkElement declaration, no
				// DependencyProperty and a DoubleConverter.
				return new DoubleConverter();
			}
		}
	}
}
