namespace DrameLio.GSAPI.Server;

/// <summary>
/// Class for holding REST version information for various product into REST services.
/// </summary>
public class RestVersionInfo
{
	/// <summary>
	/// Gets or sets the version for Masterfile.
	/// </summary>
	public string Master { get; set; }

	/// <summary>
	/// Gets or sets the version for ProServer.
	/// </summary>
	public string ProjectServer { get; set; }

	/// <summary>
	/// Gets or sets the version for TmService.
	/// </summary>
	public string TmService { get; set; }

	/// <summary>
	/// Gets or sets the version for UserManager service.
	/// </summary>
	public string ManagementService { get; set; }

	/// <summary>
	/// Gets or sets the version for Multi Term Service.
	/// </summary>
	public string MultiTermServer { get; set; }
}
