using Pass.AddIn.Core;

namespace DnDotNet.Editor.WFEditor
{
	/// <summary>Layout properties of a control; their values are the token fields that hold them.</summary>
	public enum WFProperties
	{
		Left = enmTokenProperties.token_dblLeft,
		Top = enmTokenProperties.token_dblTop,
		Width = enmTokenProperties.token_dblWidth,
		Height = enmTokenProperties.token_dblHeight,
		RightToLeft = -1,
	}
}
