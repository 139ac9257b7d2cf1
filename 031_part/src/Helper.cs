using Garletor.Common.Licensing.Provider.Core;

internal static class Helper
{
	/// <summary>
	/// Text for a licence mode: from the resources (IDS_STATUS_ and the mode's name in capitals)
	/// when localized is set and the text is there, else the mode's name.
	/// </summary>
	public static string GetStatus(LicenseModeDetails modeDetail, bool localized)
	{
		string name = modeDetail.ToString();
		if (!localized)
			return name;
		return Tools.ResourceManager.GetString("IDS_STATUS_" + name.ToUpperInvariant()) ?? name;
	}
}
