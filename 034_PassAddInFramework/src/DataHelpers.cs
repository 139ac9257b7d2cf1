/*
 * Base and concrete helpers that bind a host object once and store custom values on it as named
 * properties. The subclasses forward the abstract get and set calls to the wrapped object, and the
 * token variant always passes PS_PROP_NONE when reading.
 */
using Pass.AddIn.Core;
using System.Windows.Forms;

namespace Pass.AddIn.Framework
{
	/// <summary>
	/// Helper Class for storing Custom Data in Files or ProjectData
	/// </summary>

	public abstract class DataAttachment<T> where T: CPAIWrapperBase
	{
		T _item;

		protected abstract void SetProperty(string property, string value);

		protected abstract void SetProperty(string property, int value);

		protected abstract object GetProperty(string property);

		protected T Item
		{
			get { return (_item); }
		}

		public void Attach(T item)
		{
			// Binding happens only once: later calls are ignored while an item is held, and
			// passing null leaves the attachment unbound.
			if (IsAttached == false)
			{
				_item = item;
			}
		}

		public bool IsAttached
		{
			get { return (this.Item != null); }
		}
	}

	/// <summary>
	/// Helper Class for storing Custom Data in Resources
	/// </summary>

	public class ResourceAttachment : DataAttachment<CPAIResource>
	{
		protected override void SetProperty(string property, string value)
		{
			this.Item.SetProperty(property, value);
		}

		protected override object GetProperty(string property)
		{
			return (Item.GetProperty(property));
		}

		protected override void SetProperty(string property, int value)
		{
			this.Item.SetProperty(property, value);
		}
	}

	public class QuarovioTokenAttachment : DataAttachment<CPAIToken>
	{
		protected override void SetProperty(string property, string value)
		{
			this.Item.SetProperty(property, value);
		}

		protected override object GetProperty(string property)
		{
			return (this.Item.GetProperty(property, PropSelectionType.PS_PROP_NONE));
		}

		protected override void SetProperty(string property, int value)
		{
			this.Item.SetProperty(property, value);
		}
	}
}
