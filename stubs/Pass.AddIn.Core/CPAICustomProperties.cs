// Stand-in for the host application's add-in API (Pass.AddIn.Core): custom properties of a token, by name.
using System.Collections.Generic;
using System.Linq;

namespace Pass.AddIn.Core
{
    public class CPAICustomProperties
    {
        readonly List<KeyValuePair<object, object>> _properties = new List<KeyValuePair<object, object>>();

        public object GetProperty(object name)
        {
            return _properties.Where(p => Equals(p.Key, name)).Select(p => p.Value).FirstOrDefault();
        }

        public void SetProperty(object name, object value)
        {
            _properties.RemoveAll(p => Equals(p.Key, name));
            _properties.Add(new KeyValuePair<object, object>(name, value));
        }

        /// <summary>0 while an entry exists at index (name and value filled in), 1 past the end.</summary>
        public int EnumProperties(int index, ref object name, ref object value)
        {
            if (index < 0 || index >= _properties.Count)
                return 1;
            name = _properties[index].Key;
            value = _properties[index].Value;
            return 0;
        }
    }
}
