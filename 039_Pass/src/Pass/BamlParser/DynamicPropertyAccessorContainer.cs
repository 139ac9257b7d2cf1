/*
 * Hands out property accessors for reflected properties. A fixed table of DynamicPropertyAccessor
 * instances serves frequently used WPF properties, and a DefaultPropertyAccessor serves everything
 * else. The table is filled once in the static constructor and is only read afterwards.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Pass.BamlParser
{
	internal static class  DynamicPropertyAccessorContainer
	{
		/// <summary>
		/// Keys join the declaring type's full name and the property name, for example
		/// "System.Windows.Style.Setters".
		/// </summary>
		static Dictionary<string, IDynamicPropertyAccessor> _cache;

		/// <summary>
		/// Each key must match the type and property it wraps, because a mistyped key is never hit
		/// and lookups fall back to DefaultPropertyAccessor. A key added twice would make Add throw
		/// inside the type initializer.
		/// </summary>
		static DynamicPropertyAccessorContainer()
		{
			_cache = new Dictionary<string, IDynamicPropertyAccessor>();
			_cache.Add("System.Windows.Documents.Run.Text", new DynamicPropertyAccessor(typeof(System.Windows.Documents.Run).GetProperty("Text")));

			_cache.Add("System.Windows.Controls.Grid.ColumnDefinitions", new DynamicPropertyAccessor(typeof(System.Windows.Controls.Grid).GetProperty("ColumnDefinitions")));
			_cache.Add("System.Windows.Controls.Grid.RowDefinitions", new DynamicPropertyAccessor(typeof(System.Windows.Controls.Grid).GetProperty("RowDefinitions")));
			_cache.Add("System.Windows.Controls.ContentControl.Content", new DynamicPropertyAccessor(typeof(System.Windows.Controls.ContentControl).GetProperty("Content")));
			_cache.Add("System.Windows.Controls.ItemsControl.Items", new DynamicPropertyAccessor(typeof(System.Windows.Controls.ItemsControl).GetProperty("Items")));
			_cache.Add("System.Windows.Controls.Panel.Children", new DynamicPropertyAccessor(typeof(System.Windows.Controls.Panel).GetProperty("Children")));
			_cache.Add("System.Windows.Controls.ControlTemplate.Triggers", new DynamicPropertyAccessor(typeof(System.Windows.Controls.ControlTemplate).GetProperty("Triggers")));
			_cache.Add("System.Windows.Controls.ControlTemplate.TargetType", new DynamicPropertyAccessor(typeof(System.Windows.Controls.ControlTemplate).GetProperty("TargetType")));

			_cache.Add("System.Windows.Setter.Value", new DynamicPropertyAccessor(typeof(System.Windows.Setter).GetProperty("Value")));
			_cache.Add("System.Windows.Setter.Property", new DynamicPropertyAccessor(typeof(System.Windows.Setter).GetProperty("Property")));
			_cache.Add("System.Windows.Setter.TargetName", new DynamicPropertyAccessor(typeof(System.Windows.Setter).GetProperty("TargetName")));

			_cache.Add("System.Windows.Style.BasedOn", new DynamicPropertyAccessor(typeof(System.Windows.Style).GetProperty("BasedOn")));
			_cache.Add("System.Windows.Style.Setters", new DynamicPropertyAccessor(typeof(System.Windows.Style).GetProperty("Setters")));
			_cache.Add("System.Windows.Style.Triggers", new DynamicPropertyAccessor(typeof(System.Windows.Style).GetProperty("Triggers")));
			_cache.Add("System.Windows.Style.TargetType", new DynamicPropertyAccessor(typeof(System.Windows.Style).GetProperty("TargetType")));

			_cache.Add("System.Windows.Trigger.SourceName", new DynamicPropertyAccessor(typeof(System.Windows.Trigger).GetProperty("SourceName")));
			_cache.Add("System.Windows.Trigger.Value", new DynamicPropertyAccessor(typeof(System.Windows.Trigger).GetProperty("Value")));
			_cache.Add("System.Windows.Trigger.Setters", new DynamicPropertyAccessor(typeof(System.Windows.Trigger).GetProperty("Setters")));
			_cache.Add("System.Windows.Trigger.Property", new DynamicPropertyAccessor(typeof(System.Windows.Trigger).GetProperty("Property")));

			_cache.Add("System.Windows.Controls.Decorator.Child", new DynamicPropertyAccessor(typeof(System.Windows.Controls.Decorator).GetProperty("Child")));
			_cache.Add("System.Windows.Media.GradientBrush.GradientStops", new DynamicPropertyAccessor(typeof(System.Windows.Media.GradientBrush).GetProperty("GradientStops")));

		}

		public static IDynamicPropertyAccessor RequestAccessor(PropertyInfo info)
		{
			// Null info gives a null accessor.
			if (info == null)
				return null;

			// Because the key uses DeclaringType, inherited properties hit the shared entry.
			// typeof(Button).GetProperty("Content") is declared by ContentControl, which gives
			// "System.Windows.Controls.ContentControl.Content".
			string key = string.Format("{0}.{1}", info.DeclaringType.FullName, info.Name);
			// search in cache
			if (_cache.ContainsKey(key))
				return _cache[key];

			// Accessors for properties outside the table are created anew on every call and are
			// not cached.
			return new DefaultPropertyAccessor(info);
		}
	}
}
