/*
 * Pairs a WFControl with a WFBinaryProperty; both are set once in the constructor and kept as
 * fields.
 */
using DotNetCoreSupport.Common;

using Pass.AddIn.Core;

namespace DnDotNet.WFControlModel
{
	internal class BinaryToken
	{
		internal WFControl Control;
		internal WFBinaryProperty Property;

		internal BinaryToken(WFControl control, WFBinaryProperty property)
		{
			this.Control = control;
			this.Property = property;
		}
	}
}
