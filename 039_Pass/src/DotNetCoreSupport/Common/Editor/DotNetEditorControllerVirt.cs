#region Using directives


#endregion

namespace DotNetCoreSupport.Common.Editor
{
    /// <summary>
    /// General object not found in resource info.
    /// This object is added to the object store and carry a 
    /// STRING name and is stored as KEY-VALUE pair in the 
    /// DotNetResourceList internally called in the GetStore method.
    /// Whenever the object needs to be stored in the resource file
    /// the string is used instead. This is the magic to that saving a form
    /// with none existence resource entries will not produce broken code!
    /// </summary>
    class ObjectNotFoundInResources
    {
        /// <summary>
        /// The name written out in place of the object when it is saved to the resource file.
        /// </summary>
        string Name;

        /// <summary>
        /// Simply save the name in the class.
        /// </summary>
        public ObjectNotFoundInResources(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Return the stored name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// The StringObjectPair class is containing a simple KEY-VALUE pair which is stored
    /// in the list returned in GetProperties. The list is later checked for 
    /// localizable properties and a resource is then built based on info in pair.
    /// </summary>
    public class StringObjectPair
    {
        /// <summary>
        /// Key and value are fixed when the pair is constructed.
        /// </summary>
        public string Key { get; private set; }

        public IDotNetObject Value { get; private set; }

        public StringObjectPair(string key, IDotNetObject value)
        {
            Key = key;
            Value = value;
        }
    }


}
