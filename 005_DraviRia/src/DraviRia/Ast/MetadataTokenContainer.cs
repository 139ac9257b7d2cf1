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
        private Dictionary<uint, object> _Data = new Dictionary<uint, object>();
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
            _Data[token] = data;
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
            _Data[token] = data;
            return token;
        }

        /// <summary>
        /// The data registered under the token; null for an unknown token.
        /// </summary>
        public object GetData(uint token)
        {
            object data;
            return _Data.TryGetValue(token, out data) ? data : null;
        }
    }
}
