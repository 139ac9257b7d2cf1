/*
 * Compiles small dynamic methods, one per property, that call the property's getter and setter
 * directly; they are stored as delegates and invoked by Get and Set. The getter is always built,
 * but the setter only when a public set accessor exists. Each DynamicMethod is attached to the
 * property's declaring type, which gives the emitted code that type's access rights.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using System.Reflection.Emit;
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
    // provides a large speedboost in properties set/gets
    // since it creates dynamic methods
    // which directly call the getter/setter methods in assemblies
    // without resorting to PropertyInfo.GetValue/SetValue
    internal class DynamicPropertyAccessor : IDynamicPropertyAccessor
    {
        private GetHandler _get;
        private SetHandler _set;
        private delegate object GetHandler(object target);
        private delegate void SetHandler(object target, object value);
        public DynamicPropertyAccessor(Type targetType, string propertyName)
        {
            // GetProperty finds only public properties and returns null for an unknown name, and
            // Create then throws on the null info.
            PropertyInfo info = targetType.GetProperty(propertyName);
            Create(info);
        }

        public DynamicPropertyAccessor(PropertyInfo info)
        {
            Create(info);
        }

        private void Create(PropertyInfo info)
        {
            _get = CreateGetter(info);

            // With no public setter, _set stays null, so calling Set for such a property throws
            // NullReferenceException.
            if (info.GetSetMethod() != null) 
                _set = CreateSetter(info);
        }

        private GetHandler CreateGetter(PropertyInfo info)
        {
            DynamicMethod getter = new DynamicMethod("Get_" + info.Name, typeof(object), new Type[] { typeof(object) }, info.DeclaringType);

            MethodInfo getMethod = info.GetGetMethod();

            ILGenerator il = getter.GetILGenerator();
            il.DeclareLocal(info.DeclaringType);
            il.Emit(OpCodes.Ldarg_0);
            // The object argument is cast to the declaring type before the getter call; a target
            // of another type throws InvalidCastException.
            il.Emit(OpCodes.Castclass, info.DeclaringType);
            il.EmitCall(OpCodes.Callvirt, getMethod, null);

            // Non-class property types such as int are boxed so the result fits the object return
            // type.
            if (!info.PropertyType.IsClass)
                il.Emit(OpCodes.Box, info.PropertyType);

            il.Emit(OpCodes.Ret);

            return (GetHandler)getter.CreateDelegate(typeof(GetHandler));
        }

        private SetHandler CreateSetter(PropertyInfo propertyInfo)
        {
            if (!propertyInfo.CanWrite)
                throw new NotSupportedException("Property is read-only");

            DynamicMethod dynamicMethod = new DynamicMethod("Set", null,
                new Type[] { typeof(object), typeof(object) }, propertyInfo.DeclaringType);

            ILGenerator il = dynamicMethod.GetILGenerator();

            MethodInfo setMethod = propertyInfo.GetSetMethod();
            LocalBuilder lb = il.DeclareLocal(propertyInfo.DeclaringType);

            il.Emit(OpCodes.Ldarg_0);
            // A boxed struct target is unboxed into a copy in local 0, and the setter is called
            // through that copy's address, so the change lands on the copy and not on the caller's
            // boxed value.
            OpCode opCode = propertyInfo.DeclaringType.IsValueType ? OpCodes.Unbox_Any : OpCodes.Castclass;
            il.Emit(opCode, propertyInfo.DeclaringType);
            il.Emit(OpCodes.Stloc_0);

            if (propertyInfo.DeclaringType.IsValueType)
            {
                il.Emit(OpCodes.Ldloca, lb);
            }
            else
            {
                il.Emit(OpCodes.Ldloc_0);
            }

            il.Emit(OpCodes.Ldarg_1);
            // The value is unboxed for value-type properties and cast otherwise; a value of the
            // wrong type throws InvalidCastException, and null for a value-type property throws
            // NullReferenceException.
            opCode = propertyInfo.PropertyType.IsValueType ? OpCodes.Unbox_Any : OpCodes.Castclass;
            il.Emit(opCode, propertyInfo.PropertyType);

            il.EmitCall(OpCodes.Callvirt, setMethod, null);
            il.Emit(OpCodes.Ret);


           return (SetHandler)dynamicMethod.CreateDelegate(typeof(SetHandler));
        }


        #region IDynamicPropertyAccessor Members

        public object Get(object target)
        {
            return _get(target);
        }

        public void Set(object target, object value)
        {
                _set(target, value);
        }

        #endregion
    }
}
