using DrameLio.GSAPI.Entities;

namespace DrameLio.GSAPI.Server;

/// <summary>
/// Represents a field group template.
/// </summary>
public class FieldGroupTemplateEntity : ResourceBaseEntity
{
	private string _name;

	/// <summary>
	/// Gets or sets the name of this field group template.
	/// </summary>
	public string Name
	{
		get => _name;
		set
		{
			// The entity is marked dirty only on a real change, so assigning the current value
			// leaves it clean.
			if (_name == value) return;
			_name = value;
			MarkAsDirty();
		}
	}

	private string _description;

	/// <summary>
	/// Gets or sets the optional description of this field group template.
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
	/// Gets or sets the collection of field definitions that this field group defines.
	/// </summary>
	public ItemCollection<FieldEntity> Fields { get; set; } = [];

	private bool? _isTmSpecific;

	/// <summary>
	/// Gets or sets the flag indicating if this field group template is TM specific.
	/// </summary>
	public bool? IsTmSpecific
	{
		get => _isTmSpecific;
		set
		{
			if (_isTmSpecific == value) return;
			_isTmSpecific = value;
			MarkAsDirty();
		}
	}

	/// <summary>
	/// Creates a shallow Clone of a FieldGroupTemplateEntity.
	/// </summary>
	/// <returns>The Field Group Template item.</returns>
	public FieldGroupTemplateEntity Clone()
	{
		var copy = (MemberwiseClone() as FieldGroupTemplateEntity)!;
		// MemberwiseClone would leave the copy sharing the original's Fields collection. A new
		// collection of cloned fields keeps edits to either list apart.
		copy.Fields = [];
		foreach (var field in Fields)
			copy.Fields.Add(field.Clone());
		return copy;
	}
}
