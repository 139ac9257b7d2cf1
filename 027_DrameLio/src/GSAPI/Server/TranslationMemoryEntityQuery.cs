namespace DrameLio.GSAPI.Server;

/// <summary>
/// Represents a query object for querying Translation Memory Entities
/// </summary>
public class TranslationMemoryEntityQuery
{
	/// <summary>
	/// Initializes a new instance of the TranslationMemoryEntityQuery class.
	/// </summary>
	public TranslationMemoryEntityQuery()
	{
		// Language filters start as empty arrays, not null.
		SourceLanguageCodes = [];
		TargetLanguageCodes = [];
		// With IncludeChildResourceGroups set, the default query covers the root group and every
		// group beneath it. Index and Size stay 0 until the caller sets them.
		ResourceGroupPath = "/"; // Root context on Server
		OwnerId = null;
		IncludeChildResourceGroups = true;
	}

	/// <summary>
	/// Index of the page on the server to get.
	/// </summary>
	public int Index { get; set; }

	/// <summary>
	/// The size of the page of items to get.
	/// </summary>
	public int Size { get; set; }

	/// <summary>
	/// Resource group path on the server to query.
	/// </summary>
	public string ResourceGroupPath { get; set; }

	/// <summary>
	/// Whether to query just the resource group specified or search it's children as well.
	/// </summary>
	public bool IncludeChildResourceGroups { get; set; }

	/// <summary>
	/// Source languages 11 char codes to search for.
	/// </summary>
	public string[] SourceLanguageCodes { get; set; }

	/// <summary>
	/// Target languages 11 char codes to search for.
	/// </summary>
	public string[] TargetLanguageCodes { get; set; }

	/// <summary>
	/// Whether to query strictly local Project TMs.
	/// </summary>
	public bool IsProject { get; set; } = false;

	/// <summary>
	/// The OwnerId to search for if any.
	/// </summary>
	public string OwnerId { get; set; } = null;
}
