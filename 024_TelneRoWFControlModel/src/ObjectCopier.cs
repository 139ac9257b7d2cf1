/*
 * Makes a deep copy of an object, either through its own IDotNetObject serialization or, for types
 * marked serializable, through DotNetSerializer.CopyObject; anything else throws
 * ArgumentException.
 */
using DotNetCoreSupport.Common;
using System;

namespace DnDotNet.WFControlModel
{
    public static class ObjectCopier
    {
        public static T DeepCopy<T>(T obj)
        {
            if (object.Equals(obj, default(T)))
                return default(T);

            IDotNetObject dotnetObj = obj as IDotNetObject;
            if (dotnetObj != null)
            {
                bool rcbool = true;
                IDotNetObject copyObj = dotnetObj.SerializeObject(ref rcbool);
                // If SerializeObject reports failure, the serializable path is not tried and the
                // call throws.
                if (rcbool)
                    return (T)copyObj;
            }
            else if (obj.GetType().IsSerializable)
            {
                return (T)DotNetSerializer.CopyObject(obj);
            }

            throw new ArgumentException("The type must be serialized for Deep copy.");
        }
    }
}
