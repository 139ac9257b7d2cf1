/*
 * Turns a statement tree back into C#-like source text, wrapping keywords, constants, function
 * names and comments in HTML tags through the helper. ToCSharp stores the indent string, walks the
 * block and returns the text built up so far. Type, variable and method names are looked up in the
 * metadata token container using the tokens held by each node. Two pieces of state outlive one
 * call: the text buffer and the map of declared locals. Repeated calls on one instance therefore
 * append to earlier output and treat earlier locals as already declared.
 */
using DraviRia.Ast;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DraviRia
{
    public class CSharpWriterVisitor : BaseVisitor
    {
        private MetadataTokenContainer _MetadataTokenContainer;
        /// <summary>
        /// Receives all output; it is never cleared, so its text grows across ToCSharp calls.
        /// </summary>
        private StringBuilder  _buffer   = new StringBuilder();
        /// <summary>
        /// Indent text written after every line break, so each statement after the first starts at
        /// the same column.
        /// </summary>
        private string         _Spaces;
        /// <summary>
        /// Keyed by the local variable's index and set to true once that local has been written
        /// with its type name, so the first use reads as a declaration and later uses show only the
        /// name.
        /// </summary>
        private Dictionary<int,bool> _initLocalsMap = new Dictionary<int,bool>();

        public CSharpWriterVisitor(MetadataTokenContainer mtc)
        {
            _MetadataTokenContainer = mtc;
        }

        /// <summary>
        /// The leading indent is written here because the block visitor writes the indent only
        /// after each line break, never before the first statement.
        /// </summary>
        public string ToCSharp( BlockStatement statement, string spaces)
        {
            _Spaces = spaces;
            _buffer.Append( _Spaces );
            Visit( statement );
            return _buffer.ToString();
        }


        /// <summary>
        /// The element type comes from the DeclaringType of the TypeMetadata behind
        /// ElementTypeToken, and is shortened with FullNameToName rather than the relaxed variant
        /// used elsewhere. A dimension of 3 with initializers a and b renders as "new T[3] { a, b }
        /// ", ending with a space.
        /// </summary>
        protected override void Visit( NewArrayExpression expression )
        {
            _buffer.Append( ReflectionHelper.HTMLHelper.TagPair(ReflectionHelper.HTMLHelper.HTMLTag.Keyword, "new ") );
            TypeMetadata arg = _MetadataTokenContainer.GetData(expression.ElementTypeToken) as TypeMetadata;
            _buffer.Append(DnDotNet.ResNameMapper.FullNameToName(arg.DeclaringType));
            _buffer.Append( "[" );
            Visit( expression.Dimension );
            _buffer.Append( "]" );
            // The brace list is written only for a non-empty initializer, with commas between
            // items and none after the last.
            if(expression.Initializer.Count > 0 ) {
                _buffer.Append( " { " );
                for( int x = 0; x < expression.Initializer.Count; x++ ) {
                    Visit( expression.Initializer[x] );
                    if( x+1 < expression.Initializer.Count ) {
                        _buffer.Append( ", " );
                    }
                }

                _buffer.Append( " } " );
            }
        }

        /// <summary>
        /// Indices is visited as a single node, so whatever it renders appears between the
        /// brackets.
        /// </summary>
        protected override void Visit( ArrayIndexExpression expression )
        {
            Visit( expression.Array );
            _buffer.Append( "[" );
            Visit( expression.Indices );
            _buffer.Append( "]" );
        }

        /// <summary>
        /// If the token's data is not TypeMetadata, the as-cast gives null and reading
        /// DeclaringType throws. The catch then writes a fixed marker, so the parentheses stay
        /// balanced.
        /// </summary>
        protected override void Visit( TypeOfExpression expression )
        {
            _buffer.Append(ReflectionHelper.HTMLHelper.TagPair(ReflectionHelper.HTMLHelper.HTMLTag.Keyword, "typeof") + "(");
            try
            {
                TypeMetadata arg = _MetadataTokenContainer.GetData(expression.TypeDefinitionToken) as TypeMetadata;
                _buffer.Append(DnDotNet.ResNameMapper.RelaxedFullNameToName(arg.DeclaringType));
            }
            catch
            {
                _buffer.Append("Unresolved Type!");
            }

            _buffer.Append(")");
        }

        protected override void Visit( AssignExpression expression )
        {
            Visit( expression.Target );
            _buffer.Append( " = " );
            Visit( expression.Value );
        }

        protected override void Visit( FieldReferenceExpression expression )
        {
            // A field with no target object is written as static, prefixed by the type name taken
            // from the field token's metadata. Otherwise the target expression is written before
            // the dot.
            if( expression.TargetObject == null ) {
                var arg = _MetadataTokenContainer.GetData(expression.FieldToken) as TypeMetadata;
                _buffer.Append(DnDotNet.ResNameMapper.RelaxedFullNameToName(arg.DeclaringType));
            } else {
                Visit( expression.TargetObject );
            }
            _buffer.Append( "." );
            _buffer.Append( expression.Name );
        }

        protected override void Visit( ThisReferenceExpression expression )
        {
            _buffer.Append( "this" );
        }

        /// <summary>
        /// Null becomes the constant "null". A char is put in single quotes and a string in double
        /// quotes, with no escaping of quotes or control characters inside. Any other value uses
        /// ToString, so a bool true is written as True.
        /// </summary>
        protected override void Visit( LiteralExpression expression )
        {
            if (expression.Value == null)
            {
                _buffer.Append(ReflectionHelper.HTMLHelper.TagPair(ReflectionHelper.HTMLHelper.HTMLTag.Constant, "null"));
                return;
            }

            switch (Type.GetTypeCode(expression.Value.GetType()))
            {
                case TypeCode.Char:
                    _buffer.Append(ReflectionHelper.HTMLHelper.TagPair(ReflectionHelper.HTMLHelper.HTMLTag.Constant, "'" + expression.Value?.ToString() + "'"));
                    break;

                case TypeCode.String:
                    _buffer.Append(ReflectionHelper.HTMLHelper.TagPair(ReflectionHelper.HTMLHelper.HTMLTag.Constant, "\"" + expression.Value.ToString() + "\""));
                    break;

                default:
                    _buffer.Append(ReflectionHelper.HTMLHelper.TagPair(ReflectionHelper.HTMLHelper.HTMLTag.Constant, expression.Value.ToString()));
                    break;
            }
        }

        protected override void Visit( BlockStatement statement )
        {
            // Each expression is written as one statement followed by a semicolon, a line break
            // and the indent.
            foreach( Expression e in statement.Expressions )
            {
                // An issue text is split at tab characters. Before the tab is the visible "//"
                // comment, and after it is the tooltip; the tooltip is null when there is no tab.
                // For example, "Unknown call\tdetails" shows "// Unknown call" with the tooltip
                // "details". The indent is written again because AppendLine ends the line.
                if (e.Issue != null) {
                    var text = e.Issue.Split('\t');
                    _buffer.AppendLine(ReflectionHelper.HTMLHelper.TagPair(ReflectionHelper.HTMLHelper.HTMLTag.Comment
                        , ReflectionHelper.HTMLHelper.TagPair(ReflectionHelper.HTMLHelper.HTMLTag.Tooltip, text.Length > 1 ? text[1] : null, "// " + text[0])));
                    _buffer.Append(_Spaces);
                }

                if (e.Issue != null)
                {
                    // The highlight tag opens before the statement and closes after its semicolon,
                    // so the semicolon is highlighted as well.
                    _buffer.Append(ReflectionHelper.HTMLHelper.StartTag(ReflectionHelper.HTMLHelper.HTMLTag.HightLight));
                }
                Visit( e );
                _buffer.Append( ";" );
                if (e.Issue != null)
                {
                    _buffer.Append(ReflectionHelper.HTMLHelper.EndTag(ReflectionHelper.HTMLHelper.HTMLTag.HightLight));
                }
                _buffer.AppendLine();
                _buffer.Append( _Spaces );
            }
        }


        /// <summary>
        /// The first time a variable index is seen, its type name is written before its name,
        /// turning that use into a declaration.
        /// </summary>
        protected override void Visit( LocalVariableExpression expression )
        {
            VariableMetadata varm = _MetadataTokenContainer.GetData( expression.LocalVarToken ) as VariableMetadata;
            if( !IsLocalVarInitilalized( varm.Index ) ) 
            {
                _buffer.Append(DnDotNet.ResNameMapper.RelaxedFullNameToName(varm.TypeFullName));
                _buffer.Append( " " );
                _initLocalsMap[varm.Index] = true;
            }
            _buffer.Append( varm.Name );
        }

        /// <summary>
        /// This shares the declared-locals map with the plain variable visitor, so whichever form
        /// appears first writes the type.
        /// </summary>
        protected override void Visit( LocalVariableReferenceExpression expression )
        {
            VariableMetadata varm = _MetadataTokenContainer.GetData( expression.LocalVarToken ) as VariableMetadata;
            if( !IsLocalVarInitilalized( varm.Index ) ) 
            {
                _buffer.Append(DnDotNet.ResNameMapper.RelaxedFullNameToName(varm.TypeFullName));
                _buffer.Append( " " );
                _initLocalsMap[varm.Index] = true;
            }
            _buffer.Append( varm.Name );
        }

        /// <summary>
        /// The metadata lookup's result is discarded; the output is the value's text followed by
        /// ".Name".
        /// </summary>
        protected override void Visit( LoadFieldAddressExpression expression )
        {
            Visit( expression.Value );
            _MetadataTokenContainer.GetData( expression.FieldToken );
            _buffer.Append( "." + expression.Name );
        }

        /// <summary>
        /// The map only ever stores true, so this is effectively a check for the key.
        /// </summary>
        private bool IsLocalVarInitilalized( int index )
        {
            return _initLocalsMap.ContainsKey( index ) && _initLocalsMap[index];
        }

        protected override void Visit( NewObjectExpression expression )
        {
            _buffer.Append( ReflectionHelper.HTMLHelper.TagPair(ReflectionHelper.HTMLHelper.HTMLTag.Keyword, "new ") );
            _buffer.Append(DnDotNet.ResNameMapper.RelaxedFullNameToName( ( _MetadataTokenContainer.GetData( expression.ObjectToken ) as TypeMetadata ).DeclaringType ));
            _buffer.Append( "(" );
            for( int x = 0; x < expression.Arguments.Count; x++ )
            {
                Visit( expression.Arguments[x] );
                if( x + 1 < expression.Arguments.Count )
                {
                    _buffer.Append( ", " );
                }
            }
            _buffer.Append( ")" );
        }

        /// <summary>
        /// A "set_" method with exactly one argument is written as a property assignment. For
        /// example, set_Text called with "a" on target becomes target.Text = "a". Getters are not
        /// rewritten and keep their get_ names and parentheses.
        /// </summary>
        protected override void Visit( MethodCallExpression expression )
        {
            if( expression.TargetObject != null )
            {
                Visit( expression.TargetObject );
                _buffer.Append( "." );
            }
            bool isSet = false;
            string name = ( _MetadataTokenContainer.GetData( expression.Token ) as MethodCallMetadata ).MethodName;
            if( name.StartsWith( "set_" ) && expression.Arguments.Count == 1 )
            {
                name = name.Substring( 4 );
                isSet = true;
            }
            _buffer.Append(ReflectionHelper.HTMLHelper.TagPair(ReflectionHelper.HTMLHelper.HTMLTag.Function, name));

            if( isSet )
            {
                _buffer.Append( " = " );
                Visit( expression.Arguments[0] );
                return;
            }

            _buffer.Append( "(" );
            for( int x = 0; x < expression.Arguments.Count; x++ )
            {
                Visit( expression.Arguments[x] );
                if( x + 1 < expression.Arguments.Count )
                {
                    _buffer.Append( ", " );
                }
            }
            _buffer.Append( ")" );
        }

        /// <summary>
        /// The operator is the string form of Instruction between the two operands. No parentheses
        /// are added, so nested operations do not show their grouping.
        /// </summary>
        protected override void Visit( BinaryOperationExpression expression )
        {
            Visit( expression.Op1 );
            _buffer.Append( " " + expression.Instruction + " " );
            Visit( expression.Op2 );
        }


    }
}
