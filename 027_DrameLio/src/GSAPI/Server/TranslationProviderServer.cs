using System;
using System.Linq;
using System.Collections.Generic;
using Garletor.LanguagePlatform.TranslationMemory;
using DrameLio.GSAPI.Entities;

namespace DrameLio.GSAPI.Server
{
    /// <summary>
    /// Can be used to read and update data on a GSAPI v8 server.
    /// </summary>
    public class TranslationProviderServer
    {
        /// <summary>
        /// Every lookup on this server goes through this client. It is created once in the
        /// constructor and never replaced.
        /// </summary>
        internal ITranslationMemoryAdministrationClient Service { get; }

        /// <summary>
        /// Uniform resource identifier for the server.
        /// </summary>
        public Uri Uri { get; private set; }

        /// <summary>
        /// Instantiate a GSAPI v8 server object based on a URI.
        /// </summary>
        /// <param name="server">TranslationMemoryServerInfo containing URI to use to connect to the server.</param>
        public TranslationProviderServer(TranslationMemoryServerInfo server)
        {
            Uri = server.ServerInfo.GetUri();

            // Each server object builds its own admin client from the same server info that
            // supplied Uri.
            Service = TranslationMemoryAdmin.Create(server);
        }

        /// <summary>
        /// Gets a translation memory by path.
        /// For example the "root" path is "/".
        /// A sub path would be "/SubPath" or possibly "/Sub/Path" depending on your GSAPI.
        /// To refer to a specific translation memory by name use the path "/SubPath/Name" or "/Sub/Path/Name".
        /// </summary>
        /// <param name="path">Path of the translation memory.</param>
        /// <returns>ServerBasedTranslationMemory object or null if the translation memory was not found.</returns>
        public ServerBasedTranslationMemory GetTranslationMemory(string path, TranslationMemoryProperties additionalProperties)
        {
            // Both null and "" are rejected as ArgumentNullException. The root path is "/", never
            // empty.
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));

            // Tells the service which related entities to load along with the TM. See
            // GetTranslationMemoryItems for the mapping.
            string[] relationships = GetTranslationMemoryRelationships(additionalProperties);
            TranslationMemoryEntity tm = Service.GetTranslationMemoryByPath(path, relationships);

            // A path lookup reports "not found" as null, while the id lookup below must catch an
            // exception.
            if (tm == null)
                return null;

            return ServerBasedTranslationMemory.BuildServerBasedTranslationMemory(new ClientObjectBuilder(this), tm);
        }

        /// <summary>
        /// Gets a translation memory by id.
        /// </summary>
        /// <param name="id">Identifier of the translation memory.</param>
        /// <param name="additionalProperties"><see cref="TranslationMemoryProperties"/></param>
        /// <returns>ServerBasedTranslationMemory object or null if the translation memory was not found.</returns>
        public ServerBasedTranslationMemory GetTranslationMemory(Guid id, TranslationMemoryProperties additionalProperties)
        {
            // Guid.Empty is treated as a missing argument and rejected before any service call.
            if (id == Guid.Empty)
                throw new ArgumentNullException(nameof(id));

            string[] relationships = GetTranslationMemoryRelationships(additionalProperties);

            TranslationMemoryEntity tm = null;
            // Only InvalidOperationException is turned into a null result. Any other exception
            // from the service propagates.
            try
            {
                tm = Service.GetTranslationMemoryByUniqueId(id, relationships);
            }
            catch (InvalidOperationException)
            {
                // Exception is throw when the TM is not found...   
            }

            if (tm == null)
                return null;

            return ServerBasedTranslationMemory.BuildServerBasedTranslationMemory(new ClientObjectBuilder(this), tm);
        }

        /// <summary>
        /// Passes true, so the two template relationships are always requested.
        /// </summary>
        internal static string[] GetTranslationMemoryRelationships(TranslationMemoryProperties properties)
        {
            return GetTranslationMemoryItems(properties, true);
        }

        /// <summary>
        /// Gets the Translation Memory Relationships for Import/Export Calls.
        /// </summary>
        /// <param name="properties">Translation Memory Properties.</param>
        /// <returns>Translation <see cref="TranslationMemoryProperties"/> Relationships.</returns>
        private static string[] GetTranslationMemoryItems(TranslationMemoryProperties properties, bool includeTemplates)
        {
            // Dotted entries load nested entities. For example,
            // "FieldGroupTemplate.Fields.PickListItems" loads the fields' pick lists through the
            // field group template.
            var items = new List<string>();

            if (includeTemplates)
            {
                items.Add("FieldGroupTemplate");
                items.Add("LanguageResourceTemplate");
            }

            // A flag counts only when all of its bits are set in properties.
            if (includeTemplates && ((properties & TranslationMemoryProperties.Fields) == TranslationMemoryProperties.Fields))
            {
                items.Add("FieldGroupTemplate.Fields.PickListItems");
            }

            if (includeTemplates && ((properties & TranslationMemoryProperties.LanguageResources) == TranslationMemoryProperties.LanguageResources))
            {
                items.Add("LanguageResourceTemplate.LanguageResources");
            }

            // This adds the same path as the LanguageResources flag.
            if (includeTemplates && ((properties & TranslationMemoryProperties.LanguageResourceData) == TranslationMemoryProperties.LanguageResourceData))
            {
                items.Add("LanguageResourceTemplate.LanguageResources");
            }

            if ((properties & TranslationMemoryProperties.Container) == TranslationMemoryProperties.Container)
            {
                items.Add("Container");
            }

            if ((properties & TranslationMemoryProperties.LanguageDirections) == TranslationMemoryProperties.LanguageDirections)
            {
                items.Add("LanguageDirections");
                items.Add("LanguageDirections.Imports");
                items.Add("LanguageDirections.Exports");
            }

            // The Contains checks keep the entries unique when LanguageDirections already added
            // them. For example, LanguageDirections | ScheduledOperations yields three
            // language-direction entries, not five.
            if ((properties & TranslationMemoryProperties.ScheduledOperations) == TranslationMemoryProperties.ScheduledOperations)
            {
                if (!items.Contains("LanguageDirections.Imports"))
                {
                    items.Add("LanguageDirections.Imports");
                }
                if (!items.Contains("LanguageDirections.Exports"))
                {
                    items.Add("LanguageDirections.Exports");
                }
            }
            // With no flags set the result holds only the two template paths.
            return items.ToArray();
        }

        /// <summary>
        /// Get a fields template based on id.
        /// </summary>
        /// <param name="id">Identifier of the fields template.</param>
        /// <returns>Field template or null.</returns>
        public ServerBasedFieldsTemplate GetFieldsTemplate(Guid id)
        {
            if (id == Guid.Empty)
                throw new ArgumentNullException(nameof(id));

            // Nothing is caught here. A null result maps to null, and service exceptions
            // propagate.
            FieldGroupTemplateEntity item = Service.GetFieldGroupTemplateByUniqueId(id);

            if (item == null)
                return null;

            return ServerBasedFieldsTemplate.BuildServerBasedFieldsTemplate(new ClientObjectBuilder(this), item);
        }

        #region TranslationMemories

        /// <summary>
        /// Returns a TranslationMemory collection by the provided search criteria.
        /// </summary>        
        /// <param name="query">Search criteria of TranslationMemoryQuery</param>
        /// <returns>PagedTranslationMemories object from the results of the query.</returns>
        public PagedTranslationMemories GetTranslationMemoriesByQuery(TranslationMemoryQuery query)
        {
            // query must not be null. Paging and language filters are copied onto the service
            // query one by one.
            var entityToInsert = new TranslationMemoryEntityQuery
            {                
                Index = query.Index,
                IsProject = query.IsProject,
                ResourceGroupPath = query.ResourceGroupPath,
                OwnerId = query.OwnerId,
                IncludeChildResourceGroups = query.IncludeChildResourceGroups,
                Size = query.Size,
                SourceLanguageCodes = query.SourceLanguageCodes,
                TargetLanguageCodes = query.TargetLanguageCodes
            };
            // One builder is shared by every TM built from this page.
            var builder = new ClientObjectBuilder(this);

            var pagedEntites = Service.GetTranslationMemoriesByQuery(entityToInsert);
            // TranslationMemoryEntities must not be null, or Select throws ArgumentNullException.
            var result = new PagedTranslationMemories
            {
                Index = pagedEntites.Index,
                Size = pagedEntites.Size,
                TotalEntities = pagedEntites.TotalEntities,
                TranslationMemories = pagedEntites.TranslationMemoryEntities.Select((tme) => { return ServerBasedTranslationMemory.BuildServerBasedTranslationMemory(builder, tme); }).ToArray()
            };
            return result;
        }

        #endregion
    }
}
