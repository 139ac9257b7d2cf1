using System;
using Garletor.LanguagePlatform.Core;
using Garletor.LanguagePlatform.TranslationMemory;
using DrameLio.GSAPI.Entities;

namespace DrameLio.GSAPI.Server;

/// <summary>
/// Represents a language direction within a server-based TranslationMemory.
/// </summary>
public class ServerBasedTranslationMemoryLanguageDirection
{
	/// <summary>
	/// Initializes a new instance of the ServerBasedTranslationMemoryLanguageDirection class 
	/// with the specified server translation memory and language direction entity.
	/// </summary>
	/// <param name="translationMemory">A server-based translation memory.</param>
	/// <param name="entity">A language direction entity.</param>
	internal ServerBasedTranslationMemoryLanguageDirection(ServerBasedTranslationMemory translationMemory, LanguageDirectionEntity entity)
	{
		// Both arguments are checked before any state is set, so a failed call leaves no partly
		// built instance.
		if (translationMemory == null) throw new ArgumentNullException(nameof(translationMemory));
		if (entity == null) throw new ArgumentNullException(nameof(entity));
		// Every server call below passes Entity.LanguageDirectionIdentity, so an entity without an
		// id value is rejected here instead of failing on the first request.
		if (entity.Id == null || entity.Id.Value == null) throw new ArgumentException("The language direction entity should have a valid id.", nameof(entity));
		// Only the server is kept from the translation memory. All searches, counts and imports go
		// through that server's Service.
		TranslationProviderServer = translationMemory.TranslationProviderServer;
		// CachedTranslationUnitCount reads TuCount from this entity and gives 0 when it is null.
		// It reflects whatever the entity holds, whereas GetTranslationUnitCount asks the server
		// on every call.
		Entity = entity;
	}

	/// <summary>
	/// Gets the language direction entity data.
	/// </summary>
	private LanguageDirectionEntity Entity { get; }

	/// <summary>
	/// Gets the <see cref="TranslationProviderServer"/> associated with this <see cref="ServerBasedTranslationMemoryLanguageDirection"/>.
	/// </summary>
	private TranslationProviderServer TranslationProviderServer { get; }

	/// <summary>
	/// Gets the translation memory's source language code.
	/// </summary>
	public string SourceLanguageCode => Entity.SourceCultureName;

	/// <summary>
	/// Gets the translation memory's target language code.
	/// </summary>
	public string TargetLanguageCode => Entity.TargetCultureName;

	/// <summary>
	/// Gets the translation unit count for this language direction.
	/// </summary>
	public int GetTranslationUnitCount() => TranslationProviderServer.Service.GetTuCount(Entity.LanguageDirectionIdentity);

	/// <summary>
	/// Searches the translation memory language direction for translation units matching the specified text.
	/// </summary>
	/// <param name="settings">A search settings object.</param>
	/// <param name="segment">The segment to search for. The segment does not need to
	/// contain tag information.</param>
	/// <returns>Matching translation units.</returns>
	public SearchResults SearchText(SearchSettings settings, string segment) =>
		TranslationProviderServer.Service.SearchText(Entity.LanguageDirectionIdentity, settings, segment);

	/// <summary>
	/// Searches the translation memory language direction for translation units matching the specified segment.
	/// </summary>
	/// <param name="settings">A search settings object.</param>
	/// <param name="segment">Tagged segment to search for.</param>
	/// <returns>Matching translation units.</returns>
	public SearchResults SearchSegment(SearchSettings settings, Segment segment) =>
		TranslationProviderServer.Service.SearchSegment(Entity.LanguageDirectionIdentity, settings, segment);

	/// <summary>
	/// Adds a new translation unit to the translation memory language direction.
	/// </summary>
	/// <param name="translationUnit">Translation unit to import.</param>
	/// <param name="settings">Settings to control how the translation unit is added.</param>
	/// <returns>The ImportResult object.</returns>
	public ImportResult AddTranslationUnit(TranslationUnit translationUnit, ImportSettings settings) =>
		TranslationProviderServer.Service.AddTranslationUnit(Entity.LanguageDirectionIdentity, translationUnit, settings);

	/// <summary>
	/// Updates a given translation Unit in the server.
	/// </summary>
	/// <param name="translationUnit">Translation Unit to update.</param>
	/// <returns>The ImportResult object.</returns>
	public ImportResult UpdateTranslationUnit(TranslationUnit translationUnit) =>
		TranslationProviderServer.Service.UpdateTranslationUnit(Entity.LanguageDirectionIdentity, translationUnit);

	/// <summary>
	/// Gets the cached translation unit count for this language direction.  This value is derived
	/// from a table stored on the server that contains the past number of translation units for each
	/// language direction of the translation memory.  Therefore it is possible this cached count
	/// can be slightly out of date compared to the actual number of translation units.
	/// </summary>
	public int CachedTranslationUnitCount => Entity.TuCount.HasValue ? Entity.TuCount.GetValueOrDefault() : 0;
}
