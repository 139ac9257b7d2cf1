/*
 * Wraps a translation provider server connection for one server description. Init builds the
 * connection on first use after renewing credentials, and every query method calls Init first, so
 * callers need no separate setup step. GetTranslationMemories pages through the server's memory
 * list in blocks of 100 and caches the complete list. Reset drops both the connection and that
 * cache, so the next call reconnects and refetches. ConnectionState is only stored here for
 * callers to read and set.
 */
#define TRACE_TM

using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Garletor.LanguagePlatform.TranslationMemory;
using Garletor.LanguagePlatform.Core;
using DrameLio.Data;
using Garletor.Core.Globalization;
using DrameLio.Tools;
using Newtonsoft.Json;
using System.Net.Http;
using System.Windows.Forms;
using System.Linq;
using DrameLio.GSAPI;
using DrameLio.GSAPI.Server;

namespace DrameLio.TMInternals
{
    /// <summary>
    /// Extend TM Server using GSAPI8
    /// </summary>
    public class GARLETORDrarovexTMServer
    {
        // Server
        private GARLETORServerInfo _garletorServerInfo = null;
        /// <summary>
        /// Null until Init succeeds; Init leaves it null if credential renewal or construction
        /// throws, so the next call tries again.
        /// </summary>
        private GSAPI.Server.TranslationProviderServer _tmServer = null;
        /// <summary>
        /// Filled only after a full listing (all == true); a partial first page is returned without
        /// being stored here.
        /// </summary>
        private ReadOnlyCollection<DrameLio.GSAPI.Server.ServerBasedTranslationMemory> _serverTMList = null;
        private ServerConnectionState _connectionState = ServerConnectionState.NotLoggedIn;


        public GARLETORDrarovexTMServer(GARLETORServerInfo garletorServerInfo)
        {
            _garletorServerInfo = garletorServerInfo;
        }

        public ServerConnectionState ConnectionState
        {
            get { return _connectionState; }
            set { _connectionState = value; }
        }

        public string User
        {
            get { return _garletorServerInfo.User; }
        }

        public void Init()
        {
            if (null == _tmServer)
            {
                try
                {
                    // Credential renewal runs before the server object is built, so the connection
                    // uses the renewed info rather than the stored one.
                    var serverInfo = GSAPI.Server.TranslationMemoryAdmin.PromptRenewCredentials(_garletorServerInfo);

                    _tmServer = new GSAPI.Server.TranslationProviderServer(serverInfo);
                }
                catch(Exception e)
                {
                    _tmServer = null;
                    throw e;
                }
            }
        }

        public void Reset()
        {
            _serverTMList = null;
            _tmServer = null;
        }

        public ReadOnlyCollection<ServerBasedTranslationMemory> GetTranslationMemories(bool all)
        {
            Init();

            // Once cached, the full list is returned for any later call, even with all set to
            // false, until Reset clears it.
            if (null == _serverTMList)
            {

                List<ServerBasedTranslationMemory> serverTMList = new List<ServerBasedTranslationMemory>();

                int startIndex = 0;

                GSAPI.Server.PagedTranslationMemories pagedProjectMemories;
                do
                {
                    TranslationMemoryQuery query = new TranslationMemoryQuery();
                    query.IsProject = true;
                    query.Size = 100;
                    query.Index = startIndex;

                    pagedProjectMemories = _tmServer.GetTranslationMemoriesByQuery(query);
                    // Memories flagged as project memories are dropped from each page, so a page
                    // can add fewer entries than it returned.
                    List<ServerBasedTranslationMemory> exportableMemories =
                        pagedProjectMemories.TranslationMemories
                        .Where(item => !item.IsProjectTranslationMemory).ToList();

                    serverTMList.AddRange(exportableMemories);

                    // Paging continues while the server reports a full page of 100; e.g. pages of
                    // 100, 100 and 37 take three requests with indexes 0, 100 and 200.
                    startIndex += 100;
                    // With all false only the first page is returned, and it is not cached.
                    if (false == all)
                    {
                        return new ReadOnlyCollection<ServerBasedTranslationMemory>(serverTMList);
                    }
                } while (pagedProjectMemories.Size == 100);

                _serverTMList = new ReadOnlyCollection<ServerBasedTranslationMemory>(serverTMList);
            }

            return _serverTMList;
        }

        public ServerBasedTranslationMemory GetTranslationMemory(Guid guid, TranslationMemoryProperties addProps)
        {
            Init();
            return _tmServer.GetTranslationMemory(guid, addProps);
        }

        public ServerBasedTranslationMemory GetTranslationMemory(string path, TranslationMemoryProperties addProps)
        {
            Init();
            return _tmServer.GetTranslationMemory(path, addProps);
        }
    }
}
