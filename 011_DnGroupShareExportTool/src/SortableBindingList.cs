/*
 * A BindingList that turns on sorting and searching so bound controls can sort by a property.
 * ApplySortCore sorts the property values, then swaps items into that order, using Find to locate
 * each value. It records the pre-sort order in unsortedItems, and RemoveSortCore swaps items back
 * toward that order. Find resolves the property name, and FindCore returns the first item whose
 * value equals the key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace DnGroupShareExportTool
{
	public class SortableBindingList<T> : BindingList<T>
	{
		private bool isSortedValue;

		private ListSortDirection sortDirectionValue;

		private PropertyDescriptor sortPropertyValue;

		/// <summary>
		/// Holds property values, not items, in sorted order.
		/// </summary>
		private ArrayList sortedList;

		private ArrayList unsortedItems;

		protected override bool SupportsSortingCore
		{
			get
			{
				return true;
			}
		}

		protected override bool IsSortedCore
		{
			get
			{
				return this.isSortedValue;
			}
		}

		protected override PropertyDescriptor SortPropertyCore
		{
			get
			{
				return this.sortPropertyValue;
			}
		}

		protected override ListSortDirection SortDirectionCore
		{
			get
			{
				return this.sortDirectionValue;
			}
		}

		public SortableBindingList()
		{
		}

		public SortableBindingList(List<T> list) : base(list)
		{
		}

		protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
		{
			this.sortedList = new ArrayList();
			// The property type must implement non-generic IComparable; otherwise
			// NotSupportedException is thrown.
			if (prop.PropertyType.GetInterface("IComparable") != null)
			{
				this.sortPropertyValue = prop;
				this.sortDirectionValue = direction;
				this.unsortedItems = new ArrayList(this.Count);
				foreach (T item in this.Items)
				{
					T val = item;
					this.sortedList.Add(prop.GetValue(val));
					this.unsortedItems.Add(val);
				}
				this.sortedList.Sort();
				if (direction == ListSortDirection.Descending)
				{
					this.sortedList.Reverse();
				}
				// Each position i receives the first item whose value matches sortedList[i].
				// Example: values [3,1,2] sort to [1,2,3]. At i=0, 1 is found at 1, giving
				// [1,3,2]. At i=1, 2 is found at 2, giving [1,2,3]. At i=2, nothing moves.
				for (int i = 0; i < this.Count; i++)
				{
					int index = this.Find(prop.Name, this.sortedList[i]);
					if (index != i)
					{
						T value = base[i];
						base[i] = base[index];
						base[index] = value;
					}
				}
				this.isSortedValue = true;
				// Reset tells bound controls to reread the whole list after the individual swap
				// notifications.
				this.OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
				return;
			}
			throw new NotSupportedException("Cannot sort by " + prop.Name + ". This" + prop.PropertyType.ToString() + " does not implement IComparable");
		}

		protected override void RemoveSortCore()
		{
			// Does nothing if no sort has been applied.
			if (this.unsortedItems != null)
			{
				int i = 0;
				while (i < this.unsortedItems.Count)
				{
					// When the value's first match sits elsewhere, the items are swapped. In the
					// remaining cases, other than a match at i, the entry is dropped from
					// unsortedItems and the same i is tried again.
					int num = this.Find(this.sortPropertyValue.Name, this.sortPropertyValue.GetValue(this.unsortedItems[i]));
					if (num > 0 && num != i)
					{
						T value = base[i];
						base[i] = base[num];
						base[num] = value;
						i++;
						continue;
					}
					if (num == i)
					{
						i++;
						continue;
					}
					this.unsortedItems.RemoveAt(i);
				}
				this.isSortedValue = false;
				this.OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
			}
		}

		public void RemoveSort()
		{
			this.RemoveSortCore();
		}

		public int Find(string property, object key)
		{
			// Property lookup ignores case and returns -1 for an unknown property name.
			PropertyDescriptor propertyDescriptor = TypeDescriptor.GetProperties(typeof(T)).Find(property, true);
			if (propertyDescriptor == null)
			{
				return -1;
			}
			return this.FindCore(propertyDescriptor, key);
		}

		protected override bool SupportsSearchingCore
		{
			get
			{
				return true;
			}
		}

		protected override int FindCore(PropertyDescriptor prop, object key)
		{
			// Looks up the public property by the descriptor's own name. object.Equals compares
			// boxed values by value, and the scan is linear.
			PropertyInfo property = typeof(T).GetProperty(prop.Name);
			if (property != null)
			{
				T val;
				for (int i = 0; i < this.Count; i++)
				{
					val = this.Items[i];
					if (object.Equals(property.GetValue(val, null), key))
					{
						return i;
					}
				}
			}
			return -1;
		}
	}
}
