/*
 * Maps a child name to its parent's name and an order number, held in ChildParentItem entries
 * whose properties are set once at construction.
 */
namespace DnDotNet.ReflectionHelper
{
	using System.Collections.Generic;

	public class ChildParentItem
	{
		public string ParentName { get; private set; }
		public int Order { get; private set; }

		public ChildParentItem(string parentName, int order)
		{
			ParentName = parentName;
			Order = order;
		}
	}

	public class ChildParentMapper : Dictionary<string, ChildParentItem>
	{
    }
}
