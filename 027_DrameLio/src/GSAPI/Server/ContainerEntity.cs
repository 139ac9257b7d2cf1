using DrameLio.GSAPI.Entities;

namespace DrameLio.GSAPI.Server;

/// <summary>
/// Class for server-side container entity.
/// </summary>
public class ContainerEntity : ResourceBaseEntity
{
	/// <summary>
	/// Name, Description and DatabaseName mark the entity dirty when they change. Replacing the
	/// TranslationMemories collection does not.
	/// </summary>
	private string _name;
	/// <summary>
	/// Gets or sets the name of the container.
	/// </summary>
	public string Name
	{
		get => _name;
		set
		{
			// String comparison is ordinal, so a change in letter case alone counts as a change.
			if (_name == value) return;
			_name = value;
			MarkAsDirty();
		}
	}

	private string _description;
	/// <summary>
	/// Gets or sets the container's freeform descriptive text.
	/// </summary>
	public string Description
	{
		get => _description;
		set
		{
			if (_description == value) return;
			_description = value;
			MarkAsDirty();
		}
	}

	/// <summary>
	/// Gets or sets the collection of translation memories that this container contains.
	/// </summary>
	public ItemCollection<TranslationMemoryEntity> TranslationMemories { get; set; } =
		new();

	private string _databaseName;
	/// <summary>
	/// Gets or sets the name of the database in SQL Server where this container's information is stored.
	/// </summary>
	public string DatabaseName
	{
		get => _databaseName;
		set
		{
			if (_databaseName == value) return;
			_databaseName = value;
			MarkAsDirty();
		}
	}
}
