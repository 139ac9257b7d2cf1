/*
 * Wraps a host resource and, whenever the wrapped resource is set, builds a map from token element
 * names to indices, so tokens can be fetched by name as well as by position. The indexers call
 * GetToken with true, while GetReadOnlyToken calls it with false. Both wrap the result in
 * CPAIToken2 and return null for out-of-range indices, unknown names or failed fetches. The Find
 * methods reach other resources through this resource's string list and wrap them the same way.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Pass.AddIn.Core;
using DnDotNet.Tools;
using DnDotNet.ReflectionHelper;

namespace DnDotNet.WFControlModel
{
    public class PAIResourceE
    {
        /// <summary>
        /// Maps each element name to the index of its first token; only the Inner setter builds it.
        /// </summary>
        Dictionary<string, int> _NameToIndexMapping;
        /// <summary>
        /// Raw token count from the resource, used for index bounds; it can exceed TokenCount when
        /// names repeat or the first token is unnamed.
        /// </summary>
        int _RawTokenCount;

        CPAIResource _Inner;
        public PAIResourceE(CPAIResource resource)
        {
            Inner = resource;
        }

        public CPAIResource Inner
        {
            get { return _Inner; }
            set
            {
                _Inner = value;
                // A null resource is stored without rebuilding the map or the count.
                if (_Inner == null) return;
                
                _NameToIndexMapping = new Dictionary<string, int>();
                _RawTokenCount = 0;
                int? tokenCount = Inner.GetProperty(enmDefaultResourceProperties.rpcTokenCount) as int?;
                // A missing or non-int count leaves the map empty and the raw count at zero.
                if (tokenCount == null) return;
                _RawTokenCount = tokenCount.Value;

                for (int i = 0; i < tokenCount; i++)
                {
                    CPAIToken token = Inner.GetToken(i, false);
                    if (token == null)
                        throw new Exception("GetToken Failed");
                    object id = token.GetProperty(enmTokenProperties.tpcElement);
                    if (id == null)
                        throw new Exception("GetProperty Failed");
                    string ident = id as string;
                    // A non-string element is allowed only on the first token, and only if it is
                    // an int; that token gets no map entry. Any other non-string element throws.
                    if (ident == null)
                    {
                        if (i != 0 || (id is int) == false)
                            throw new Exception("Property ID is not string type");
                        continue;
                    }
                    // A repeated name keeps its first index. A repeat whose language ID is an int
                    // above 1 is skipped quietly, and any other repeat logs a duplicate-name
                    // error. For example, A at 0, B at 1 and A at 2 with language 2 give {A:0,
                    // B:1}, TokenCount 2 and raw count 3.
                    if (_NameToIndexMapping.ContainsKey(ident))
                    {
                        id = token.GetProperty(enmTokenProperties.tpcLanguageID);
                        if (id is int)
                        {
                            int langid = (int)id;
                            if (langid > 1) continue;
                        }

                        GlobalParseData.Singleton().AppTools.WriteLog(
                            string.Format(Messages.ErrMsgDupControlName, ident), Pass.AddIn.Core.ATLogType.atLogError_Replace);
                    }
                    else
                    {
                        _NameToIndexMapping.Add(ident, i);
                    }
                }
            }
        }

        public int TokenCount
        {
            // This counts unique names, not raw tokens; index bounds below use the resource's real
            // token count.
            get { return _NameToIndexMapping == null ? 0 : _NameToIndexMapping.Count; }
        }

        public CPAIToken2 this[int index]
        {
            get
            {
                if (index < 0 || index >= _RawTokenCount) return null;

                CPAIToken token = _Inner.GetToken(index, true);
                if (token == null) return null;

                return new CPAIToken2(token);
            }
        }

        public CPAIToken2 this[string id]
        {
            get
            {
                if (_NameToIndexMapping.ContainsKey(id) == false) return null;

                CPAIToken token = _Inner.GetToken(_NameToIndexMapping[id], true);
                if (token == null) return null;

                return new CPAIToken2(token);
            }
        }

        public int GetTokenIndex(string id)
        {
            if (_NameToIndexMapping.ContainsKey(id) == false) return -1;

            return _NameToIndexMapping[id];
        }

        /// <summary>
        /// Passes this resource as the third argument to the string list's FindResource, unlike
        /// FindResource below, which searches by type name and resource name alone.
        /// </summary>
        public PAIResourceE FindSubResource(enmPredefinedResourceTypes type, string name)
        {
            CPAIStringList stringlist = _Inner.GetStringList();
            if (stringlist == null) return null;
            CPAIResource resource = stringlist.FindResource(type, name, _Inner);
            if (resource == null) return null;
            return new PAIResourceE(resource);
        }

        public PAIResourceE FindResource(string type, string name)
        {
            CPAIStringList sl = _Inner.GetStringList();
            if (sl == null) return null;
            
            CPAIResource resource = sl.FindResource(type, name);
            if (resource == null) return null;
            return new PAIResourceE(resource);
        }

        public CPAIToken2 GetReadOnlyToken(int index)
        {
            if (index < 0 || index >= _RawTokenCount) return null;

            CPAIToken token = _Inner.GetToken(index, false);
            if (token == null) return null;

            return new CPAIToken2(token);
        }

        public CPAIToken2 GetReadOnlyToken(string id)
        {
            if (_NameToIndexMapping.ContainsKey(id) == false) return null;

            CPAIToken token = _Inner.GetToken(_NameToIndexMapping[id], false);
            if (token == null) return null;

            return new CPAIToken2(token);
        }

        public object GetProperty(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;

            return _Inner.GetProperty(name);
        }

        public string GetSourceFilePath()
        {
            CPAIStringList sl = _Inner.GetStringList();
            if (sl == null) return null;

            // Returns the directory part of the string list's file class path property.
            return Path.GetDirectoryName(sl.GetProperty(StringListProperties.sllcFileClassPath) as string);
        }        
    }
}
