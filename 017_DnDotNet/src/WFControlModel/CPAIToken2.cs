/*
 * Wraps a CPAIToken and converts between named .NET properties and the token's own slots. Size or
 * ClientSize, Location and Text go into fixed token properties, and bits in the token_dwFlags word
 * mark whether each is present. The font is kept as a byte array in token_abFont, and other names
 * are stored as custom properties keyed by the name string. Setters turn an incoming value into a
 * DotNetObjectValue and branch on its ObjType. GetPropertyValue reads back by property name and
 * checks the same flag bits, and GetPropertyNames rebuilds the name list from those bits plus the
 * custom property enumeration.
 */
using Pass.AddIn.Core;
using DotNetCoreSupport.Common;
using ExtensionMethods;
using System.Collections.Generic;

namespace DnDotNet.WFControlModel
{
	public class CPAIToken2
	{
		/// <summary>
		/// The wrapped token that every call forwards to; several getters return null when it is
		/// null, but the setters, Update and IsFontExists use it directly.
		/// </summary>
		private CPAIToken _Inner;

		public CPAIToken2(CPAIToken token)
		{
			this._Inner = token;
		}

		/// <summary>
		/// Ids below 32768 are cast unchanged, and larger ids are shifted down by 0x10000, so an
		/// enumerated id of 65541 maps to 5.
		/// </summary>
		private enmTokenProperties GetTokenProperty(int propid)
		{
			if (propid < 32768)
				return (enmTokenProperties)propid;
			return (enmTokenProperties)(propid - 0x10000);
		}
		/// <summary>
		/// Returns 0 without touching the token when id or obj is null. It also returns 0 after
		/// logging through DotNetLog.Fail when converting or storing throws; otherwise it returns
		/// whatever the DotNetObjectValue overload returns.
		/// </summary>
		public long SetProperty(string id, object obj, string typeString, bool localizable)
		{
			if (id == null || obj == null)
				return 0;
			try
			{
				DotNetObjectValue val = global::ReflectionHelper.DotNetHelper.GetObjectValue(obj, id, localizable);
				return SetProperty(id, val);
			}
			catch(System.Exception e)
			{
				DotNetLog.Fail(e, "SetProperty error");
				return 0;
			}
		}
		/// <summary>
		/// Branches on the value's ObjType. Size, Location and Text go into fixed token slots, and
		/// most other kinds are stored under the id string as custom properties. result is never
		/// reassigned, so this returns 0 in every case.
		/// </summary>
		public long SetProperty(string id, DotNetObjectValue value)
		{
			long result = 0;
			TokenFlags fl;
			switch (value.ObjType)
			{
				case DotNetObjectValue.EType.Size:
					_Inner.SetProperty(enmTokenProperties.token_dblWidth, value.X);
					_Inner.SetProperty(enmTokenProperties.token_dblHeight, value.Y);
					// The flags word is read, ORed and written back, so bits already set by other
					// properties stay set. ClientSize also sets IsWinForm, and GetPropertyNames
					// uses that bit to report the name as "ClientSize" instead of "Size".
					fl = (TokenFlags)_Inner.GetProperty(enmTokenProperties.token_dwFlags);
					fl |= TokenFlags.HasSize;
					if (id.Equals("ClientSize"))
						fl |= TokenFlags.IsWinForm;
					_Inner.SetProperty(enmTokenProperties.token_dwFlags, (int)fl);
					break;
				case DotNetObjectValue.EType.Location:
					_Inner.SetProperty(enmTokenProperties.token_dblLeft, value.X);
					_Inner.SetProperty(enmTokenProperties.token_dblTop, value.Y);
					fl = (TokenFlags)_Inner.GetProperty(enmTokenProperties.token_dwFlags);
					fl |= TokenFlags.HasPosition;
					_Inner.SetProperty(enmTokenProperties.token_dwFlags, (int)fl);
					break;
				case DotNetObjectValue.EType.Text:
					// Newlines are converted on the way in; GetPropertyValue reverses this with
					// NewlineEncodingPassoloToDotNet.
					_Inner.SetProperty(enmTokenProperties.token_chText, value.Text.NewlineEncodingDotNetToPassolo());
					fl = (TokenFlags)_Inner.GetProperty(enmTokenProperties.token_dwFlags);
					fl |= TokenFlags.HasText;
					_Inner.SetProperty(enmTokenProperties.token_dwFlags, (int)fl);
					break;
				case DotNetObjectValue.EType.FONT:
					// When the value carries no data, the stored font is left as it was.
					if (value.Data != null)
						_Inner.SetProperty(enmTokenProperties.token_abFont, value.Data);
					break;
				case DotNetObjectValue.EType.Bool:
					// Bool, Int32 and Byte all store value.X under the id string.
					_Inner.SetProperty(id, value.X);
					break;
				case DotNetObjectValue.EType.String:
					_Inner.SetProperty(id, value.Text);
					break;
				case DotNetObjectValue.EType.Int32:
					_Inner.SetProperty(id, value.X);
					break;
				case DotNetObjectValue.EType.Byte:
					_Inner.SetProperty(id, value.X);
					break;
				case DotNetObjectValue.EType.AsInt:
					// Enum only, may be int or string, depending on value of property
					object oval = _Inner.GetProperty(id);
					// The stored type is kept: if the existing value is missing or an int, X is
					// written as an int; if it is a string, X is written as its text, so X = 3
					// becomes "3".
					if (oval == null || oval.GetType() == typeof(int))
						_Inner.SetProperty(id, value.X);
					else
						_Inner.SetProperty(id, value.X.ToString());
					break;
				case DotNetObjectValue.EType.Full:
					// Full output
					SetPropertyInvariant(id, value);
					break;
				case DotNetObjectValue.EType.Binary:
					// Binary
					_Inner.SetProperty(id, value.Data);
					break;
				case DotNetObjectValue.EType.SizeF:
					// SizeF values are stored as the string returned by GetSizeFAsText.
					string sizeFText = value.GetSizeFAsText();
					_Inner.SetProperty(id, sizeFText);
					break;
			}
			return result;
		}
		private void SetPropertyInvariant(string id, DotNetObjectValue value)
		{
			string result = value.InvariantToText();
			_Inner.SetProperty(id, result);
		}
		/// <summary>
		/// Checks run in this order: a stored byte array becomes binary; an int with no type string
		/// stays an int; anything else is formatted with "{0}" and handed to InvariantFromText with
		/// typeString.
		/// </summary>
		private void GetPropertyInvariant(ref DotNetObjectValue res, string id, string typeString)
		{
			object result = _Inner.GetProperty(id);
			byte[] bytes = result as byte[];
			if (bytes != null)
			{
				res.SetAsBinary(bytes);
				return;
			}

		    string text;
			if (typeString == null && result is int)
			{
				int iValue = (int)result;
				res.SetAsInt(iValue);
				return;
			}
			else
				text = string.Format("{0}", result);
			res.InvariantFromText(text, typeString);
		}

		public object GetProperty(string id)
		{
			return _Inner.GetProperty(id);
		}
		public long SetProperty(string id, object obj, bool localizable)
		{
			// The type string is derived from the object's assembly qualified name, and a null obj
			// returns 0.
			return obj == null ? 0 : SetProperty(id, obj, obj.GetType().AssemblyQualifiedName, localizable);
		}
		public DotNetObjectValue? GetPropertyValue(string id)
		{
			return GetPropertyValue(id, null);
		}
		public object GetProperty(int id)
		{
			return _Inner.GetProperty(id);
		}
		public DotNetCoreSupport.Common.IDotNetObject GetPropertyObject(string id, string typeString, PropSelectionType seltype = PropSelectionType.PST_Default)
		{
			DotNetObjectValue? opt = GetPropertyValue(id, typeString, seltype);
			if (DotNetObjectValue.IsNull(opt))
				return null;
			return global::ReflectionHelper.DotNetHelper.CreateObjectFromValue(opt.Value);
		}

		/// <summary>
		/// Returns an empty nullable when _Inner is null or when the flag bit for Size, ClientSize,
		/// Location or Text is not set. If token_dwFlags cannot be read as an int, those names
		/// break out of the switch and the freshly constructed value is returned without being
		/// filled in.
		/// </summary>
		public DotNetObjectValue? GetPropertyValue(string id, string typeString, PropSelectionType seltype = PropSelectionType.PST_Default)
		{
			DotNetObjectValue val = new DotNetObjectValue();
			if (_Inner == null)
				return new DotNetObjectValue?();

			int? nFlags = _Inner.GetProperty(enmTokenProperties.token_dwFlags, seltype) as int?;
			// A missing flags word is treated as 0 so the bit tests below can run.
			TokenFlags f = (TokenFlags)(nFlags ?? 0);

			switch (id)
			{
				case "Size":
				case "ClientSize":
					if (nFlags == null)
						break;
					if ((f & TokenFlags.HasSize) != TokenFlags.HasSize)
						return new DotNetObjectValue?();
					// Width and height are unboxed as int, so the stored values must be boxed
					// ints.
					int dblWidth = (int)_Inner.GetProperty(enmTokenProperties.token_dblWidth, seltype);
					int dblHeight = (int)_Inner.GetProperty(enmTokenProperties.token_dblHeight, seltype);
					val.Set(dblWidth, dblHeight, DotNetObjectValue.EType.Size);
					break;
				case "Location":
					if (nFlags == null)
						break;
					if ((f & TokenFlags.HasPosition) != TokenFlags.HasPosition)
						return new DotNetObjectValue?();
					int dblLeft = (int)_Inner.GetProperty(enmTokenProperties.token_dblLeft, seltype);
					int dblTop = (int)_Inner.GetProperty(enmTokenProperties.token_dblTop, seltype);
					val.Set(dblLeft, dblTop, DotNetObjectValue.EType.Location);
					break;
				case "Text":
					if (nFlags == null)
						break;
					if ((f & TokenFlags.HasText) != TokenFlags.HasText)
						return new DotNetObjectValue?();
					string chText = _Inner.GetProperty(enmTokenProperties.token_chText, seltype) as string;
					chText = ExtensionMethods.MyExtensions.NewlineEncodingPassoloToDotNet(chText);
					val.Set(chText, DotNetObjectValue.EType.Text);
					break;
				case "Font":
					// A missing font byte array yields an empty nullable.
					val.Data = _Inner.GetProperty(enmTokenProperties.token_abFont, seltype) as byte[];
					if (val.Data == null)
						return new DotNetObjectValue?();
					val.TypeName = typeString;
					val.ObjType = DotNetObjectValue.EType.FONT;
					{
						// The stored bytes go through LOGFONT and CalcLogFont, so the returned
						// Data holds the recalculated font bytes, not the raw stored ones.
						LOGFONT temp = new LOGFONT(val.Data);
						temp = LOGFONT.CalcLogFont(temp);
						val.Data = temp.GetLogFontData();
					}
					break;
				case "AutoScaleDimensions":    // C1 SizeF property
					string sText = _Inner.GetProperty(id, seltype) as string;
					if (sText == null)
						return new DotNetObjectValue?();
					val.Set(sText, DotNetObjectValue.EType.Text);
					break;
				default:
					// Any other name is read as a custom property, decoded according to
					// typeString.
					GetProperty2(ref val, id, typeString, seltype);
					break;
			}
			return new DotNetObjectValue?(val);
		}
		private void GetProperty2(ref DotNetObjectValue res, string id, string typeString, PropSelectionType seltype)
		{
			// A missing property still produces a value, typed NULL, rather than an empty
			// nullable.
			object obj = _Inner.GetProperty(id, seltype);
			if (obj == null)
			{
				res.Set(DotNetObjectValue.EType.NULL);
				return;
			}
			if (typeString == null)
			{
				// With no type string, the stored value's own runtime type decides how it is
				// decoded, through GetPropertyInvariant.
				GetPropertyInvariant(ref res, id, null);
				return;
			}
			// Types are matched by the prefix of an assembly qualified name. For example,
			// "System.Int32, mscorlib, ..." takes the Int32 branch.
			if (typeString.StartsWith("System.Boolean, "))
			{
				// Booleans are read back by unboxing the stored int as X.
				res.Set((int)obj, 0, DotNetObjectValue.EType.Bool);
				return;
			}
			if (typeString.StartsWith("System.String, "))
			{
				res.Set((string)obj, DotNetObjectValue.EType.String);
				return;
			}
			if (typeString.StartsWith("System.Int32, ") || typeString.Equals("AsInt"))
			{
				// Convert.ToInt32 accepts a stored int or numeric text, so "12" yields 12. The
				// literal "AsInt" is decoded the same way.
				res.Set(System.Convert.ToInt32(obj), 0, DotNetObjectValue.EType.Int32);
				return;
			}
			if (typeString.StartsWith("System.SByte, "))
			{
				res.SetAsSByte((System.SByte)System.Convert.ToSByte(obj));
				return;
			}
			// Any type not matched above is decoded from text with its type string.
			GetPropertyInvariant(ref res, id, typeString);
		}

		/// <summary>
		/// Builds the array in two passes that must count the same entries. The first pass counts
		/// set flag bits, string names, and integer ids that map to token_abFont; the second fills
		/// the array in the same order. For example, flags HasSize|IsWinForm|HasText plus a custom
		/// "Name" give ["ClientSize", "Text", "Name"].
		/// </summary>
		public string[] GetPropertyNames()
		{
			if (_Inner == null)
				return null;

			CPAICustomProperties cp = _Inner.GetCustomProperties();
			if (cp == null)
				return null;

			int? nFlags = _Inner.GetProperty(enmTokenProperties.token_dwFlags) as int?;
			int count = 0;
			if (nFlags != null)
			{
				TokenFlags f = (TokenFlags)nFlags;
				if ((f & TokenFlags.HasSize) == TokenFlags.HasSize)
					++count;
				if ((f & TokenFlags.HasPosition) == TokenFlags.HasPosition)
					++count;
				if ((f & TokenFlags.HasText) == TokenFlags.HasText)
					++count;
			}

			object pName = null;
			object pValue = null;
			// Enumeration continues while EnumProperties returns 0 and stops at the first non-zero
			// result.
			for (int index = 0; 0 == cp.EnumProperties(index, ref pName, ref pValue); ++index)
			{
				System.Type t = pName.GetType();
				// Integer ids other than the font id are skipped, so they get no name.
				if (t == typeof(int) && GetTokenProperty((int)pName) == enmTokenProperties.token_abFont)
					++count;
				if (t == typeof(string))
					++count;
			}

			int nProps = 0;
			string[] res = new string[count];
			if (nFlags != null)
			{
				TokenFlags f = (TokenFlags)nFlags;
				if ((f & TokenFlags.HasSize) == TokenFlags.HasSize)
					res[nProps++] = (f & TokenFlags.IsWinForm) == TokenFlags.IsWinForm ? "ClientSize" : "Size";
				if ((f & TokenFlags.HasPosition) == TokenFlags.HasPosition)
					res[nProps++] = "Location";
				if ((f & TokenFlags.HasText) == TokenFlags.HasText)
					res[nProps++] = "Text";
			}
			for (int index = 0; 0 == cp.EnumProperties(index, ref pName, ref pValue); ++index)
			{
				string propName = pName as string;
				if (propName != null)
					res[nProps++] = propName;
				else if (pName.GetType() == typeof(int) && GetTokenProperty((int)pName) == enmTokenProperties.token_abFont)
					res[nProps++] = "Font";
			}
			return res;
		}
		/// <summary>
		/// Lists only the enumerated custom properties, in enumeration order; flag-based names such
		/// as Size, Location and Text are left out.
		/// </summary>
		public List<string> GetCustomPropertyNames()
		{
			if (_Inner == null)
				return null;

			CPAICustomProperties cp = _Inner.GetCustomProperties();
			if (cp == null)
				return null;

			List<string> res = new List<string>();

			object pName = null;
			object pValue = null;
			for (int index = 0; 0 == cp.EnumProperties(index, ref pName, ref pValue); ++index)
			{
				string propName = pName as string;
				if (propName != null)
					res.Add(propName);
				else if (pName.GetType() == typeof(int) && GetTokenProperty((int)pName) == enmTokenProperties.token_abFont)
					res.Add("Font");
			}
			return res;
		}
		public object GetCustomProperty(string propertyName)
		{
			if (_Inner == null)
				return null;

			CPAICustomProperties cp = _Inner.GetCustomProperties();
			if (cp == null)
				return null;

			// Looks the name up directly on the custom property set; null is returned when _Inner
			// or that set is missing.
			return cp.GetProperty(propertyName);
		}
		public bool GetControlIsFlipped()
		{
			bool retVal = false;
			// get control to reset flip if necessary
			object isFipped = this.GetProperty((int)enmTokenProperties.token_ipText);
			// Returns true only when the token_ipText slot holds exactly 1; a null or any other
			// value gives false.
			if (isFipped != null) { if ((int)isFipped == 1) { retVal = true; } }
			return retVal;
		}
		/// <summary>
		/// Only string and Int32 values are forwarded to the token; any other type leaves the token
		/// unchanged and returns 0.
		/// </summary>
		public int SetProperty(enmTokenProperties name, object value)
		{
			int retVal = 0;
			switch (value.GetType().FullName)
			{
				case "System.String":
					retVal = this._Inner.SetProperty(name, (string)value);
					break;
				case "System.Int32":
					retVal = this._Inner.SetProperty(name, (int)value);
					break;
			}
			return retVal;
		}
		public object GetProperty(enmTokenProperties prop)
		{
			return GetProperty(prop, PropSelectionType.PST_Default);
		}
		public object GetProperty(enmTokenProperties prop, PropSelectionType select)
		{
			if (this._Inner == null)
				return null;
			return _Inner.GetProperty(prop, select);
		}
		public int SetProperty(ReflectionHelper.enmDotNetTokenProperties name, string value)
		{
			// These overloads address the token by the integer value of an
			// enmDotNetTokenProperties member.
			return this._Inner.SetProperty((int)name, value);
		}
		public int DefineProperty(ReflectionHelper.enmDotNetTokenProperties name, string value, PropertyFlags flags)
		{
			return _Inner.DefineProperty((int)name, value, flags);
		}
		public int SetProperty(ReflectionHelper.enmDotNetTokenProperties name, bool value)
		{
			// A bool is stored as 1 or 0.
			return this._Inner.SetProperty((int)name, value ? 1 : 0);
		}
		public object GetProperty(ReflectionHelper.enmDotNetTokenProperties prop)
		{
			return GetProperty(prop, PropSelectionType.PST_Default);
		}
		public object GetProperty(ReflectionHelper.enmDotNetTokenProperties prop, PropSelectionType select)
		{
			if (this._Inner == null)
				return null;
			return _Inner.GetProperty((int)prop, select);
		}
		public void Update(uint flags)
		{
			_Inner.Update(flags);
		}
		public CPAIToken GetInner()
		{
			return _Inner;
		}
        public bool IsFontExists()
        {
            // True when the token_abFont slot is not null.
            return (this._Inner.GetProperty(enmTokenProperties.token_abFont) != null);
        }
	}
}
