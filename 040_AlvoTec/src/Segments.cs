using System;
using System.Collections.Generic;

namespace AlvoTec
{
	/// <summary>
	/// StrOfs and StrLen locate the attribute value inside the tag content between TAG_BEGIN and
	/// TAG_END, where ReTag splices Text back.
	/// </summary>
	internal class TagAttribute
	{
		public int TagNo;
		public int StrOfs;
		public int StrLen;
		public string Name;
		public string Text;
		public string Id;

		public TagAttribute(int tag_no, string name, string text, int str_ofs, int str_len)
		{
			TagNo = tag_no;
			StrOfs = str_ofs;
			StrLen = str_len;
			Name = name;
			Text = text;
		}
	}

	internal class TagData
	{
		public int TagNo;
		public string Text;
		public string TextTooltip;
		public string TextDisplay;
		public string OrigContent;

		public TagData(int tag_no)
		{
			TagNo = tag_no;
		}
	}

	public enum TagType
	{
		TagTopList = 0,
		TagList = 1,
		Text = 2,
		Start = 3,
		End = 4,
		Placeholder = 5
	}

	/// <summary>
	/// Only list types get a Tags list, so Add on any other type throws.
	/// </summary>
	internal class Tag
	{
		public TagType Type;
		public TagData Data;
		public List<Tag> Tags;

		public Tag(TagType type)
		{
			Type = type;
			if (type == TagType.TagList || type == TagType.TagTopList)
			{
				Tags = new List<Tag>();
			}
		}

		public Tag(string text)
		{
			Type = TagType.Text;
			Data = new TagData(0);
			Data.Text = text;
		}

		public Tag(TagType type, int tag_no, string cont, string display,
			string tooltip)
		{
			Type = type;
			Data = new TagData(tag_no);
			Data.TextDisplay = display;
			Data.OrigContent = cont;
			Data.TextTooltip = tooltip;
		}

		public void Add(Tag tag)
		{
			Tags.Add(tag);
		}
	}


	internal class Tagging
	{
		private List<TagAttribute> Attr; // list of extracted tag attributes
		/// <summary>
		/// Static, so numbers stay unique across all Tagging instances; 0 means a tag has no
		/// recorded attributes.
		/// </summary>
		private static int TagNo;        // the current unique tag number
		private Tag root = new Tag(TagType.TagTopList);

		private const char TAG_BEGIN = '\x2';
		private const char TAG_END = '\x3';
		private const char TAG_DELIM = '\x4';

		public Tagging(List<TagAttribute> attr)
		{
			Attr = attr;
		}

		private string dump(string str)
		{
			string s = "";
			for (int i = 0; i < str.Length; ++i)
			{
				if (str[i] == TAG_BEGIN) s += " { ";
				else if (str[i] == TAG_END) s += " } ";
				else if (str[i] == TAG_DELIM) s += " | ";
				else s += str[i];
			}
			return s;
		}

		/// <summary>
		/// Each start tag opens a TagList holding the start tag, the enclosed items and the end
		/// tag. Results accumulate in the same root on every call.
		/// </summary>
		public Tag ParseTags(string str)
		{
			int pos = 0;
			Stack<Tag> list_stack = new Stack<Tag>();
			Tag tlist = root;

			while (pos < str.Length)
			{
				int beg = str.IndexOf(TAG_BEGIN, pos);
				if (beg == -1)
				{
					// text only, no tags
					tlist.Add(new Tag(str.Substring(pos)));
					break;
				}

				if (beg != pos)
				{
					// text
					tlist.Add(new Tag(str.Substring(pos, beg - pos)));
				}
				++beg;

				int tag_end = str.IndexOf(TAG_END, beg);
				int delim = str.IndexOf(TAG_DELIM, beg);
				if (tag_end == -1)
				{
					// no tag closing char, assume the rest is text
					tlist.Add(new Tag(str.Substring(pos)));
					break;
				}

				int end = tag_end;
				if (delim != -1 && delim < tag_end)
				{
					// the tag contents are before the first delimiter
					end = delim;
				}
				string tag = str.Substring(beg, end - beg);
				// The whole text between the markers, attributes included; the offsets in
				// TagAttribute are relative to it.
				string tag_content = str.Substring(beg, tag_end - beg);
				char type = tag[0];
				end++;

				string tag_display = tag.Substring(6).TrimStart('<');
				tag_display = tag_display.TrimEnd('>');

				string[] attr = end <= tag_end ? str.Substring(end, tag_end - end).Split(TAG_DELIM) : new string[0];
				// The first attribute starts after the tag and its delimiter, so a 9-character tag
				// puts it at offset 10.
				int ofs = tag.Length + 1;
				string tooltip = "";
				int tag_no = extract_attributes(attr, ofs, ref tooltip);
				Tag t;

				if (type == 's')
				{
					// opening tag, create a new list and add the opening tag to it
					Tag tl = new Tag(TagType.TagList);
					tlist.Add(tl);
					t = new Tag(TagType.Start, tag_no, tag_content, tag_display, tooltip);
					tlist = tl;
					tlist.Add(t);
					list_stack.Push(tlist);
				}
				else if (type == 'e')
				{
					// closing tag, create a closing tag and add it to the list.
					t = new Tag(TagType.End, tag_no, tag_content, tag_display, tooltip);
					tlist.Add(t);

					// A stray end tag at the top level must not pop an empty stack; parsing falls
					// back to root.
					if (list_stack.Count > 0)
						list_stack.Pop();

					if (list_stack.Count == 0)
						tlist = root; // we are at the top list, all done
					else
						tlist = list_stack.Peek(); // return to the previous level
				}
				else
				{
					// either a predefined or unpaired tag
					if (tooltip.Length == 0)
						tooltip = tag_display; // no description, use the name
					t = new Tag(TagType.Placeholder, tag_no, tag_content, tag_display, tooltip);
					tlist.Add(t);
				}

				pos = tag_end + 1;
			}

			// An unclosed start leaves its list as the last root item. Its items are moved into
			// root with Start and End turned into placeholders, and unclosed nested lists are
			// flattened the same way.
			if (list_stack.Count > 0)
			{
				// there are errors in the tag structure (probably from the user's editing
				// in xliff). Remove all unmatched sublists and convert all tags to placeholders.
				Tag last = root.Tags[root.Tags.Count - 1];
				root.Tags.RemoveAt(root.Tags.Count - 1);

				for (Tag tlist2 = last; tlist2 != null; )
				{
					int num_tags = tlist2.Tags.Count;

					for (int i = 0; i < num_tags; ++i)
					{
						Tag t = tlist2.Tags[i];

						if (i == num_tags - 1)
						{
							// the previous list wasn't closed, so there may be nested lists there
							if (t.Type == TagType.TagList && t.Tags[t.Tags.Count - 1].Type != TagType.End)
							{
								tlist2 = t;
								break; // continue in the outer loop
							}
							else
							{
								tlist2 = null;
							}
						}

						if (t.Type == TagType.Start || t.Type == TagType.End)
							t.Type = TagType.Placeholder;

						root.Add(t);
					}
				}
			}
			return root;
		}

		/// <summary>
		/// Example: entry e: href="x" at offset 10 skips "e:", a space, "href=" and the quote, so
		/// StrOfs is 19 and StrLen is 1.
		/// </summary>
		private int extract_attributes(string[] arr, int ofs, ref string tooltip)
		{
			int tag_no = 0;

			for (int i = 0; i < arr.Length; ++i)
			{
				string s = arr[i];

				// Entries of two characters or fewer are skipped.
				if (s.Length > 2)
				{
					if (s.Substring(0, 2).Equals("e:") || s.Substring(0, 2).Equals("d:"))
					{
						s = s.Substring(2);
						int dofs = 2;
						tooltip += s;

						if (Attr != null)
						{
							int n = s.Length;
							s = s.TrimStart();
							dofs += n - s.Length;
							s = s.TrimEnd();

							int eq = s.IndexOf('=');
							if (eq != -1)
							{
								string name = s.Substring(0, eq);
								string val = s.Substring(eq + 1);
								string tval = val.TrimStart(' ', '\t', '\r', '\n');
								dofs += eq + 1 + (val.Length - tval.Length);
								tval.TrimEnd(' ', '\t', '\r', '\n');

								if (tval.Length > 0 && (tval[0] == '\"' || tval[0] == '\''))
								{
									// remove the quotes
									if (tval.Length >= 2)
									{
										++dofs;
										tval = tval.Substring(1, tval.Length - 2);
									}
								}

								// All attributes of one tag share a number, allocated with its
								// first recorded attribute.
								if (tag_no == 0)
									tag_no = ++TagNo;
								Attr.Add(new TagAttribute(tag_no, name, tval, ofs + dofs, tval.Length));
							}
						}
					}
					else if (s.Substring(0, 3).Equals("x:="))
					{
						// x-html (defined in XLIFF standard)
						tooltip += s.Substring(3);
					}
				}
				// Advances by the untrimmed entry plus its delimiter to keep offsets aligned with
				// the tag content.
				ofs += arr[i].Length + 1;
			}

			return tag_no;
		}

		public string ReTag(string tag_content)
		{
			if (Attr != null)
			{
				// Walks backwards so length changes do not shift offsets still to be applied; Attr
				// must hold this content's attributes in increasing offset order.
				for (int i = Attr.Count - 1; i >= 0; --i)
				{
					TagAttribute ta = Attr[i];
					tag_content = tag_content.Remove(ta.StrOfs, ta.StrLen);
					tag_content = tag_content.Insert(ta.StrOfs, ta.Text);
				}
			}
			return "" + TAG_BEGIN + tag_content + TAG_END;
		}
	}
}
