/*
 * Pairs a statement block with the metadata token container its nodes refer to, and converts that
 * pair to and from a byte array with BinaryFormatter. The byte-array constructor deserializes a
 * whole container object and copies its two properties into the new instance. A nested binder
 * checks every type named in the stream and rejects any that it does not allow before the
 * formatter creates them.
 */
using System;
using DraviRia.Ast;

namespace DraviRia
{
    [Serializable]
    public class CodeDataContainer
    {
        public BlockStatement Block 
        { 
            get; 
            private set; 
        } 

        public MetadataTokenContainer MetadataTokenContainer
        {
            get;
            private set;
        }

        public CodeDataContainer( BlockStatement block, MetadataTokenContainer mtc )
        {
            Block = block;
            MetadataTokenContainer = mtc;
        }

        /// <summary>
        /// The cast throws InvalidCastException if the root object is of some other allowed type. A
        /// type refused by the binder stops deserialization with a SerializationException.
        /// </summary>
        public CodeDataContainer( byte[] data )
        {
            using( System.IO.MemoryStream ms = new System.IO.MemoryStream( data ) )
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                bf.Binder = new RestrictedBinder();
                CodeDataContainer cdc = ( CodeDataContainer )bf.Deserialize( ms );
                Block = cdc.Block;
                MetadataTokenContainer = cdc.MetadataTokenContainer;
            }
        }

        /// <summary>
        /// Formats the whole object graph rooted at this instance, including the block and the
        /// token container.
        /// </summary>
        public byte[] Serialize()
        {
            using( System.IO.MemoryStream ms = new System.IO.MemoryStream() )
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                bf.Serialize( ms, this );
                ms.Flush();
                return ms.GetBuffer();
            }
        }

        private sealed class RestrictedBinder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// The type is resolved from "typeName, assemblyName" without throwing on failure. Both
            /// an unresolvable name and a type refused by IsAllowed abort with a
            /// SerializationException that names the type.
            /// </summary>
            public override Type BindToType( string assemblyName, string typeName )
            {
                Type type = Type.GetType( typeName + ", " + assemblyName, false );
                if( type == null || !IsAllowed( type ) )
                {
                    throw new System.Runtime.Serialization.SerializationException( "Type not allowed: " + typeName );
                }
                return type;
            }

            /// <summary>
            /// Arrays, pointers and by-ref types are judged by their element type. A closed generic
            /// passes only if every type argument passes, and then its open definition is checked.
            /// For example, List&lt;int&gt; needs int to pass and then List&lt;&gt; to pass.
            /// </summary>
            private static bool IsAllowed( Type type )
            {
                if( type.HasElementType )
                {
                    return IsAllowed( type.GetElementType() );
                }
                if( type.IsGenericType && !type.IsGenericTypeDefinition )
                {
                    foreach( Type arg in type.GetGenericArguments() )
                    {
                        if( !IsAllowed( arg ) )
                        {
                            return false;
                        }
                    }
                    type = type.GetGenericTypeDefinition();
                }

                // Types from the assemblies of this class, BlockStatement and
                // MetadataTokenContainer are accepted outright. Any other assembly except the one
                // defining object is refused. From that core assembly, only the listed value
                // kinds, enums, strings and System.Collections.Generic types are accepted.
                System.Reflection.Assembly asm = type.Assembly;
                if( asm == typeof( CodeDataContainer ).Assembly
                    || asm == typeof( BlockStatement ).Assembly
                    || asm == typeof( MetadataTokenContainer ).Assembly )
                {
                    return true;
                }
                if( asm != typeof( object ).Assembly )
                {
                    return false;
                }
                return type.IsPrimitive
                    || type.IsEnum
                    || type == typeof( string )
                    || type == typeof( decimal )
                    || type == typeof( DateTime )
                    || type == typeof( TimeSpan )
                    || type == typeof( Guid )
                    || type == typeof( Nullable<> )
                    || type.Namespace == "System.Collections.Generic";
            }
        }
    }
}
