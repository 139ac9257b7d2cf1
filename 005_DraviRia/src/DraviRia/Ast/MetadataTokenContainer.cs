using Mono.Cecil;
using System;
using System.Collections.Generic;

namespace DraviRia.Ast
{
    /// <summary>
    /// Holds the metadata the tree refers to by token (type, method, variable descriptions), so the
    /// tree itself keeps no Cecil objects and can be serialized. A member registered twice with the
    /// same kind of data keeps its first token.
    /// </summary>
    [Serializable]
    public class MetadataTokenContainer
    {
        /// <summary>
        /// Holds one piece of data, so the dictionary's value type is one of this assembly (the
        /// reader of a serialized tree accepts only those and plain values).
        /// </summary>
        [Serializable]
        private class Entry
        {
            public object Data;
        }

        private Dictionary<uint, Entry> _Data = new Dictionary<uint, Entry>();
        private Dictionary<string, uint> _Tokens = new Dictionary<string, uint>();
        private uint _Next = 1;

        /// <summary>
        /// Registers data for a member; returns its token.
        /// </summary>
        public uint Add(MemberReference member, object data)
        {
            string key = data.GetType().Name + ":" + member.FullName;
            uint token;
            if (_Tokens.TryGetValue(key, out token))
                return token;
            token = _Next++;
            _Data[token] = new Entry { Data = data };
            _Tokens[key] = token;
            return token;
        }

        /// <summary>
        /// Registers data that has no member of its own (a local variable); the token is the given
        /// token kind combined with a new number.
        /// </summary>
        public uint Add(object data, string name, uint tokenKind)
        {
            uint token = tokenKind | _Next++;
            _Data[token] = new Entry { Data = data };
            return token;
        }

        /// <summary>
        /// The data registered under the token; null for an unknown token.
        /// </summary>
        public object GetData(uint token)
        {
            Entry entry;
            return _Data.TryGetValue(token, out entry) ? entry.Data : null;
        }
    }
}
