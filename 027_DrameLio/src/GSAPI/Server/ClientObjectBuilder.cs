using System;
using System.Collections.Generic;
using DrameLio.GSAPI.Entities;

namespace DrameLio.GSAPI.Server;

/// <summary>
/// Class for Creating Client Object Graphs from a server entity graph and mapping client objects to server entities so that object identity is preserved on the client from the server.
/// </summary>
internal class ClientObjectBuilder(TranslationProviderServer server)
	: ClientObjectBuilder<TranslationProviderServer>(server);

/// <summary>
/// Class for Creating Client Object Graphs from a server entity graph and mapping client objects to server entities so that object identity is preserved on the client from the server.
/// </summary>
internal class ClientObjectBuilder<TProvider>(TProvider server)
{
	/// <summary>
	/// Keys compare by entity type and id, so one server entity maps to one client object.
	/// </summary>
	private readonly Dictionary<ClientObjectKey, object> _clientObjectCache = [];

	public TProvider Server { get; } = server;

	public object this[ClientObjectKey key]
	{
		get
		{
			// A missing key returns null instead of throwing.
			_clientObjectCache.TryGetValue(key, out var val);
			return val;
		}
		// Assigning to an existing key replaces its object.
		set => _clientObjectCache[key] = value;
	}

	public ClientObjectKey CreateKey(Item entity)
	{
		if (entity == null) throw new ArgumentNullException(nameof(entity));
		// Equality and hashing read Id, so a key without one would throw in GetHashCode.
		if (entity.Id == null) throw new ArgumentNullException(nameof(entity) + ".Id");
		return new ClientObjectKey { EntityType = entity.GetType(), Id = entity.Id };
	}

	public ClientObjectKey CreateKey<TEntity>(ItemIdentity id) where TEntity : Item
	{
		return new ClientObjectKey { EntityType = typeof(TEntity), Id = id };
	}
}

internal class ClientObjectKey
{
	public Type EntityType;
	public ItemIdentity Id;

	public override bool Equals(object obj)
	{
		var checkKey = obj as ClientObjectKey;
		if (checkKey is null)
			return false;
		// Both type and id must match. The same id under two entity types gives two keys.
		return checkKey.Id.Equals(Id) && checkKey.EntityType == EntityType;
	}

	public override int GetHashCode()
	{
		return EntityType.GetHashCode();
	}
}
