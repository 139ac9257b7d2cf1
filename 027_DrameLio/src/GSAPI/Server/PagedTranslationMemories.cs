namespace DrameLio.GSAPI.Server;

/// <summary>
/// Represents a page of Translation Memories.
/// </summary>
public class PagedTranslationMemories
{
	/// <summary>
	/// Index of the page of items being returned.
	/// </summary>
	public int Index { get; set; }

	/// <summary>
	/// Size of the page of items being returned.
	/// </summary>
	public int Size { get; set; }

	/// <summary>
	/// Total number of items on the server.
	/// </summary>
	public int TotalEntities { get; set; }

	/// <summary>
	/// The items included in the paged collection.
	/// </summary>
	public ServerBasedTranslationMemory[] TranslationMemories { get; set; }
}
