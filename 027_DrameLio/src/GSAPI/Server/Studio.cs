/*
 * Supplies the product name and the running application's version to REST client settings.
 */
using System.Windows.Forms;

namespace DrameLio.GSAPI.Server;

internal class Studio
{
	public static string ProductDescription => "Passolo";

	internal static string GetBuildVersion()
	{
		return Application.ProductVersion;
	}
}
