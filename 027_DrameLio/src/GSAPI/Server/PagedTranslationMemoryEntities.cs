namespace DrameLio.GSAPI.Server;

/// <summary>
/// Represents a page of Translation Memory Entities.
/// </summary>
public class PagedTranslationMemoryEntities
{
	/// <summary>
	/// Index of the page of entities being returned.
	/// </summary>
	public int Index { get; set; }

	/// <summary>
	/// Size of the page of entities being returned.
	/// </summary>
	public int Size { get; set; }

	/// <summary>
	/// Total number of entities on the server.
	/// </summary>
	public int TotalEntities { get; set; }

	/// <summary>
	/// The entities included in the paged collection
	/// </summary>
	public TranslationMemoryEntity[] TranslationMemoryEntities { get; set; }
}
