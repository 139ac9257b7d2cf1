using System;
using DrameLio.GSAPI.Entities;

namespace DrameLio.GSAPI.Server
{
	/// <summary>
	/// A reference to another GS Entity
	/// </summary>
	/// <typeparam name="T">The type of the entity</typeparam>
	public class ItemReference<T> : ItemReference where T : Item, new()
	{
		/// <summary>
		/// Constructs a new ItemReference
		/// </summary>
		public ItemReference() {}

		/// <summary>
		/// Constructs a new item reference
		/// </summary>
		/// <param name="entity">The entity to make a reference to</param>
		public ItemReference(T entity)
		{
			// The key stays unset here, so ForeignKey is taken from this entity's Id.
			_relatedEntity = entity;
		}

		/// <summary>
		/// Constructs a new item reference
		/// </summary>
		/// <param name="foreignKey">The foreign key pointing to the other entity</param>
		public ItemReference(ItemIdentity foreignKey)
		{
			ForeignKey = foreignKey;
		}

		/// <summary>
		/// Constructs a new item reference
		/// </summary>
		/// <param name="foreignKey">The foreign key pointing to the other entity</param>
		public ItemReference(Guid foreignKey)
			: this(new ItemIdentity(foreignKey)) {}

		/// <summary>
		/// Gets or sets the entity itself
		/// </summary>
		public T Entity
		{
			// Returns null when only a foreign key is held.
			get { return (T)_relatedEntity; }
			// The entity is assigned before the key, so the dirty check compares the new entity's
			// Id with the previous key. The key then follows the entity, or becomes null when the
			// entity is cleared.
			set
			{
				((IItemReference)this).Entity = value;
				if (((IItemReference)this).Entity != null)
					ForeignKey = ((IItemReference)this).Entity.Id;
				else
					ForeignKey = null;
			}
		}
	}

	/// <summary>
	/// A reference to another GS Entity
	/// </summary>
	public abstract class ItemReference : IItemReference
	{
		/// <summary>
		/// The foreign key of the entity linked to or NULL
		/// </summary>
		protected ItemIdentity _foreignKey;

		/// <summary>
		/// The related entity
		/// </summary>
		protected Item _relatedEntity;
		private Boolean _isDirty;

		/// <summary>
		/// Gets or sets the id of the entity
		/// </summary>
		public ItemIdentity ForeignKey
		{
			get
			{
				// With no explicit key, the key is read from the related entity's Id, or null if
				// there is no entity.
				if (_foreignKey == null)
				{
					var i = (_relatedEntity != null) ? _relatedEntity.Id : null;
					return i;
				}
				else
				{
					return _foreignKey;
				}
			}
			set
			{
				// Dirty is sticky: once true it stays true. Setting a key when none was held does
				// not mark it dirty; replacing a held key with an unequal value does.
				_isDirty = _isDirty
				           || (_foreignKey != null
				               && (_foreignKey.Equals(value) == false));
				_foreignKey = value;
			}
		}

		/// <summary>
		/// Gets or sets the entity
		/// </summary>
		Item IItemReference.Entity
		{
			get { return _relatedEntity; }
			set
			{
				_relatedEntity = value;
				// Marks dirty when an entity with an Id is attached whose Id differs from the
				// stored key. Clearing the entity never sets the flag.
				_isDirty = _isDirty
				           || (_relatedEntity != null
				               && _relatedEntity.Id != null
				               && _relatedEntity.Id.Equals(_foreignKey) == false);
			}
		}

		/// <summary>
		/// Gets whether the entity is loaded
		/// </summary>
		public Boolean IsLoaded
		{
			// Also counts as loaded when there is nothing to load, meaning no key or a key whose
			// value is null.
			get { return _relatedEntity != null || (_foreignKey == null || _foreignKey.Value == null); }
		}
	}
}
