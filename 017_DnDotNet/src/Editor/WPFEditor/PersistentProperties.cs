/*
 * Declares an internal enum with one member, ElementRootType, set to 0x0F00.
 */
namespace DnDotNet.Editor.WPFEditor {
	using System.Windows;

	using DnDotNet.ReflectionHelper;

	using MSComponentModel = System.ComponentModel;

	internal enum PersistentProperties {
		ElementRootType     = 0x0F00,
	}
}
