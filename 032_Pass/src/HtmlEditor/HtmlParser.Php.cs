// The other half of HtmlParser (written from its caller readTag and from Import): PHP blocks.
using System.IO;
using System.Text;

namespace Pass.HtmlEditor
{
	public sealed partial class HtmlParser
	{
		/// <summary>
		/// Reads on to the "?&gt;" that ends the PHP block, since a '&gt;' inside the code ends the
		/// tag early. The block is one Empty tag with an empty span, so it makes no segment, stays in
		/// the codes for export and is left out of the preprocessed document.
		/// </summary>
		private void processPhp(StreamReader reader, StringBuilder sb)
		{
			while (!(sb.Length >= 4 && sb[sb.Length - 2] == '?' && sb[sb.Length - 1] == '>') && reader.Peek() >= 0)
			{
				sb.Append((char)reader.Read());
			}
			_currentTag.FullTag = sb.ToString();
			_currentTag.Type = Tag.Types.Empty;
			_currentTag.IsTranslateable = true;
			_currentTag.TranslateFrom = _currentTag.FullTag.Length;
			_currentTag.TranslateTo = _currentTag.FullTag.Length;
		}
	}
}
