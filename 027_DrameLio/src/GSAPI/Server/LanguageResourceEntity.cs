using System;
using Garletor.LanguagePlatform.Core.Resources;
using DrameLio.GSAPI.Entities;

namespace DrameLio.GSAPI.Server;

/// <summary>
/// Class for server side resource item client entity.
/// </summary>
public class LanguageResourceEntity : Item
{
	private Guid? _uniqueId;

	/// <summary>
	/// Gets or sets this language resource's unique id.
	/// </summary>
	public Guid? UniqueId
	{
		get => _uniqueId;
		set
		{
			// Nullable comparison: null to null counts as no change.
			if (_uniqueId == value)
				return;
			_uniqueId = value;
			MarkAsDirty();
		}
	}

	private LanguageResourceType? _type;

	/// <summary>
	/// Gets or sets the type of language resource of this item.
	/// </summary>
	public LanguageResourceType? Type
	{
		get => _type;
		set
		{
			if (_type == value)
				return;
			_type = value;
			MarkAsDirty();
		}
	}

	private string _cultureName;

	/// <summary>
	/// Gets or sets the culture name associated with this language resource.  This can be null or empty.
	/// </summary>
	public string CultureName
	{
		get => _cultureName;
		set
		{
			if (_cultureName == value)
				return;
			_cultureName = value;
			MarkAsDirty();
		}
	}

	private byte[] _data;

	/// <summary>
	/// Gets or sets the data associated with this language resource.  This is an arbitrary byte array that can represent
	/// text or any other binary type data.  For example a list resource may be UTF8 encoded text.
	/// </summary>
	public byte[] Data
	{
		get => _data;
		set
		{
			// This compares array references. A new array with the same bytes still marks the
			// entity dirty, while changing bytes inside the current array does not.
			if (_data == value)
				return;
			_data = value;
			MarkAsDirty();
		}
	}

	/// <summary>
	/// Creates a shallow Clone of a LanguageResourceEntity.
	/// </summary>
	/// <returns>The Language Resource item.</returns>
	public LanguageResourceEntity Clone()
	{
		// The copy shares the Data array with the original, so writing into its bytes changes
		// both.
		return MemberwiseClone() as LanguageResourceEntity;
	}
}
