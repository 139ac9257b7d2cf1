/*
 * Describes how a ControlListView cell is shown and edited: a control type, plus the allowed range
 * for number cells. The factory methods each build one definition for their type. The constructor
 * gives type Normal with range 0 to 0, which ControlListView draws as plain text.
 */
using System.Windows.Forms;

namespace TelmeTo.Setup
{
   internal class ControlListViewDefinition
   {
      public ControlListViewDefinition()
      {
         ControlType = ControlListViewType.Normal;
         MinValue = 0;
         MaxValue = 0;
      }

      public static ControlListViewDefinition GetCheckBox()
      {
         ControlListViewDefinition def = new ControlListViewDefinition();
         def.ControlType = ControlListViewType.CheckBox;
         return def;
      }

      public static ControlListViewDefinition GetRadioButton()
      {
         ControlListViewDefinition def = new ControlListViewDefinition();
         def.ControlType = ControlListViewType.RadioButton;
         return def;
      }


      /// <summary>
      /// The range becomes the editor's Minimum and Maximum when such a cell is clicked.
      /// </summary>
      public static ControlListViewDefinition GetNumericUpDown(int minValue, int maxValue)
      {
         ControlListViewDefinition def = new ControlListViewDefinition();
         def.ControlType = ControlListViewType.NumericUpDown;
         def.MinValue = minValue;
         def.MaxValue = maxValue;
         return def;
      }


      public ControlListViewType ControlType { get; set; }
      public int MinValue { get; set; }
      public int MaxValue { get; set; }
   }
}
