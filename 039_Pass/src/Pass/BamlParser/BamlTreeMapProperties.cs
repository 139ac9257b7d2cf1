using System;
using System.Windows;
using DotNetCoreSupport.Common;


namespace Pass.BamlParser
{
	/// <summary>
	/// An event that holds the item added to an ObservableList{T}
	/// </summary>
	/// <typeparam name="T">The type of the item added</typeparam>
	public class ItemAddedArgs<T> : System.EventArgs
	{
		private T _item;

		public ItemAddedArgs(T item)
		{
			_item = item;
		}

		public T Item
		{
			get { return _item; }
		}
	}

	public class LocalizabilityInfo
	{
		private LocalizationCategory _category;
		public LocalizationCategory Category
		{
			get { return _category; }
			set { _category = value; }
		}

		private Readability _readability = Readability.Readable;
		public Readability Readability
		{
			get { return _readability; }
			set { _readability = value; }
		}

		private Modifiability _modifiability = Modifiability.Modifiable;
		public Modifiability Modifiability
		{
			get { return _modifiability; }
			set { _modifiability = value; }
		}

		public string Comment { get; set; }
	}
}
