/*
 * Provides a bordered, light grey-blue panel that stores an assembly name, a type name and an
 * exception message; the designer serializer skips all three properties, so they aren't written
 * into generated code.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

namespace DotNetCoreSupport.Common
{
	public class __QUAROVIOPanel : Panel, IPSLPanel
	{
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AssemblyFullName { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string TypeFullName { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ExceptionMessage { get; set; }

		public __QUAROVIOPanel()
		{
			BorderStyle = BorderStyle.FixedSingle;
			BackColor = Color.FromArgb(255, 222, 222, 228);
		}

		/// <summary>
		/// Has the same effect as setting ExceptionMessage directly.
		/// </summary>
		public void SetExceptionMessage(string message)
		{
			ExceptionMessage = message;
		}
	}
}
