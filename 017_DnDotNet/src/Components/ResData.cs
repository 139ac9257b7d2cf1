namespace DnDotNet.Components
{
	/// <summary>Names and descriptions of the add-in's target path rules (ParserComponent.GetTargetPathRule).</summary>
	internal static class ResData
	{
		internal static string SLAssemblyRule => "Satellite assembly";
		internal static string SLAssemblyRuleDesc => "Translated resources go into <language>\\<name>.resources.dll next to the source assembly.";
		internal static string SLSatelliteAssemblyRule => "Satellite assembly from satellite";
		internal static string SLSatelliteAssemblyRuleDesc => "A source satellite assembly gets its translation in the sibling language folder under the same name.";
		internal static string SLResxRule => "Resx/Resw file";
		internal static string SLResXRuleDesc => "The add-in names the target: <name>.<language code>.<extension> in the source folder.";
		internal static string SLReswRule => "Resw language folder";
		internal static string SLReswRuleDesc => "The target goes into the <language> folder beside the source language folder, under the source name.";
	}
}
