using System;
using System.Collections.Generic;

namespace Pass.BamlParser
{
	/// <summary>
	/// Represents a type in the Styles collection which is under TagKeyElement, Key or Type
	/// </summary>
	class BamlKey
    {
		private List<Object> _staticResources;
		private String _name;

		public BamlKey()
        {
			_staticResources = new List<object>();
        }
		/// <summary>
		/// The parameterless form leaves Name null, so ToString falls back to the type name.
		/// </summary>
		public BamlKey(String name)
		{
			_name = name;
			_staticResources = new List<object>();
		}

		public List<Object> StaticResources
        {
			get { return _staticResources; }
		}

		public String Name
        {
			get { return _name; }
        }

		public override String ToString()
        {
			if (_name != null)
				return _name;
			return base.ToString();
		}
	}
}
