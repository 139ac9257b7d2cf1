/*
 * Converts Windows Forms property values to and from DotNetObjectValue records. It also supplies
 * the reflection helpers the support layer uses to find types, call methods and constructors, fill
 * arrays and copy complex properties. GetObjectValue picks an encoding first from the property id
 * and then from the runtime type, falling back to an invariant string or DotNetSerializer bytes.
 * GetValueObject reverses that by ObjType, and the GetChangedValue overloads decode a new value
 * and report whether it differs from the current one. LoadPresentationFrameworkAsm caches one
 * assembly in a static field that GetPresentationFrameworkType reads, so until it succeeds those
 * lookups return null.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DotNetCoreSupport.Common
{
    public class DotNetCoreFrameworkCommon
	{

		/// <summary>
		/// Holds one reference string, set through the constructor and changeable afterwards
		/// through the property.
		/// </summary>
		public class DotNetFormBinaryReference : IDotNetFormBinaryReference
		{
			public string Reference { get; set; }

			public DotNetFormBinaryReference(string reference)
			{
				Reference = reference;
			}
		}

		/// <summary>
		/// Encodes obj for storage under a property id. The ids Text, Size, ClientSize, Location,
		/// Font, .int and AutoScaleDimensions choose their own encoding, and every other id falls
		/// through to a choice by runtime type. For example, id "Size" with a Size(300, 200) stores
		/// X=300, Y=200 as EType.Size. localizable only matters on the fallback path, where it
		/// selects an invariant string instead of serialized bytes.
		/// </summary>
		public static DotNetObjectValue GetObjectValue(object obj, string id, bool localizable = false)
		{
			DotNetObjectValue val = new DotNetObjectValue();
			switch (id)
			{
				case "Text":
					// A Text value that is not a string throws InvalidCastException on this cast.
					val.Set((string)obj, DotNetObjectValue.EType.Text);
					break;
				case "Size":
				case "ClientSize":
					System.Drawing.Size size;
					// A value of another type goes through ConvertObject by way of invariant
					// strings; if the target converter returns null, the zero Size given as
					// template comes back.
					if (obj is System.Drawing.Size)
						size = (System.Drawing.Size)obj;
					else
						size = (System.Drawing.Size)ConvertObject(new System.Drawing.Size(0, 0), obj);
					val.Set(size.Width, size.Height, DotNetObjectValue.EType.Size);
					break;
				case "Location":
					System.Drawing.Point point;
					if (obj is System.Drawing.Point)
						point = (System.Drawing.Point)obj;
					else
						point = (System.Drawing.Point)ConvertObject(new System.Drawing.Point(0, 0), obj);
					val.Set(point.X, point.Y, DotNetObjectValue.EType.Location);
					break;
				case "Font":
					val.SetAsFont(obj);
					break;
				// Forces integer storage whatever the runtime type, so Convert.ToInt32 throws on
				// non-numeric text or a value outside the Int32 range.
				case ".int":
					val.X = System.Convert.ToInt32(obj);
					val.ObjType = DotNetObjectValue.EType.Int;
					break;
				case "AutoScaleDimensions":
					// Only a SizeF keeps its two floats; any other value is stored as type name
					// plus invariant string.
					if (obj is SizeF)
					{
						SizeF sizeF = (SizeF)obj;
						val.SetAsSizeF(sizeF.Width, sizeF.Height);
					}
					else
					{
						val = SetAsInvariant(obj, val);
					}
					break;
				default:
					// Null is recognized only for ids that have no dedicated case above.
					if (obj == null)
					{
						val.SetAsNull();
						break;
					}
					// Dispatches on the exact runtime type name, so types such as Int64 or Double
					// reach the default branch below.
					switch (obj.GetType().FullName ?? string.Empty)
					{
						case "System.Boolean":
							// Booleans are kept as 1 or 0 in X; GetValueObject turns only 1 back
							// into true.
							val.X = (((bool)obj != false) ? 1 : 0);
							val.ObjType = DotNetObjectValue.EType.Boolean;
							break;
						case "System.String":
							val.Set((string)obj, DotNetObjectValue.EType.String);
							break;
						case "System.Int32":
							val.SetAsInt(System.Convert.ToInt32(obj));
							break;
						case "System.SByte":
							val.SetAsSByte(System.Convert.ToSByte(obj));
							break;
						case "System.Single":
							val.SetAsFloat(System.Convert.ToSingle(obj));
							break;
						default:
							{
								Type type = obj.GetType();
								// Enum values keep their integer in X together with the
								// assembly-qualified type name, but GetValueObject hands back only
								// the integer.
								if (type != null && (type.BaseType == typeof(Enum) || type.BaseType == typeof(FlagsAttribute)))
								{
									val.X = System.Convert.ToInt32(obj);
									val.ObjType = DotNetObjectValue.EType.Enum;
									val.TypeName = obj.GetType().AssemblyQualifiedName;
									break;
								}
								// Any other type is stored either as type name plus invariant
								// string (localizable) or as bytes produced by DotNetSerializer.
								if (localizable)
									val = SetAsInvariant(obj, val);
								else
									val = DotNetSerializer.StoreObjectAsBytes(obj);
								break;
							}
					}
					break;
			}
			return val;
		}

		private static string GetAsInvariantString(object obj)
		{
			return TypeDescriptor.GetConverter(obj.GetType()).ConvertToInvariantString(obj);
		}

		/// <summary>
		/// Records the assembly-qualified type name next to the TypeDescriptor invariant string so
		/// the Invariant case of GetValueObject can find the same converter again. A null
		/// conversion result is stored as an empty string.
		/// </summary>
		private static DotNetObjectValue SetAsInvariant(object obj, DotNetObjectValue val)
		{
			string text = TypeDescriptor.GetConverter(obj.GetType()).ConvertToInvariantString(obj);
			val.SetAsInvariant(obj.GetType().AssemblyQualifiedName, text ?? string.Empty);
			return val;
		}

        /// <summary>
        /// Logs an exception caught in the named method.
        /// </summary>
        internal static void DumpExceptionMessage(string method, Exception ex)
        {
            DotNetLog.Fail(ex, method);
        }

        static Assembly PresentationFrameworkAssembly;
        /// <summary>
        /// Loads fullName into the shared static field unless the assembly already held has exactly
        /// that full name. If anything in the try fails, altFullName is loaded instead, and a
        /// failure there propagates to the caller.
        /// </summary>
        internal static void LoadPresentationFrameworkAsm(string fullName,string altFullName)
		{
			try
			{
				if (PresentationFrameworkAssembly == null || !PresentationFrameworkAssembly.FullName.Equals(fullName))
				{
					PresentationFrameworkAssembly = Assembly.Load(fullName);
				}
			}
			catch (Exception)
			{
				PresentationFrameworkAssembly = Assembly.Load(altFullName);
			}
		}

        /// <summary>
        /// Looks up the full type name only in the assembly cached by LoadPresentationFrameworkAsm.
        /// </summary>
        public static Type GetPresentationFrameworkType(string name)
		{
			if (PresentationFrameworkAssembly == null) {
				return null;
			}
			return PresentationFrameworkAssembly.GetType(name);
		}

		/// <summary>
		/// Rebuilds a runtime object from a stored value by its ObjType, the inverse of
		/// GetObjectValue. Boolean is true only when X equals 1, Enum returns the plain int rather
		/// than an enum value, and an unknown ObjType gives null.
		/// </summary>
		public static object GetValueObject(DotNetObjectValue value)
		{
			switch (value.ObjType)
			{
				case DotNetObjectValue.EType.Null:
					return null;
				case DotNetObjectValue.EType.Text:
					return value.Text;
				case DotNetObjectValue.EType.Size:
					return new System.Drawing.Size(value.X, value.Y);
				case DotNetObjectValue.EType.Location:
					return new System.Drawing.Point(value.X, value.Y);
				case DotNetObjectValue.EType.Boolean:
					return (value.X == 1);
				case DotNetObjectValue.EType.String:
					return value.Text;
				case DotNetObjectValue.EType.Int:
					return value.X;
				case DotNetObjectValue.EType.SByte:
					return System.Convert.ToSByte(value.X);
				case DotNetObjectValue.EType.Float:
					return value.Xf;
				case DotNetObjectValue.EType.Enum:
					return value.X;
				case DotNetObjectValue.EType.Font:
					{
						// Font data is a raw LOGFONT byte block; TypeName, when set, selects the
						// font type to return.
						LOGFONT l = new LOGFONT(value.Data);
						return l.GetFontData(value.TypeName);
					}
				case DotNetObjectValue.EType.Invariant:
					{
						// If the type name no longer resolves, the result is null. If the
						// converter rejects the text, the failure is logged with the type name and
						// the result is also null.
						Type type = Type.GetType(value.TypeName);
						object obj;
						if (type != null)
						{
							try
							{
								obj = TypeDescriptor.GetConverter(type).ConvertFromInvariantString(value.Text);
							}
							catch (Exception e)
							{
								DotNetLog.Fail(e, value.TypeName);
								return null;
							}
							return obj;
						}
						return null;
					}
				case DotNetObjectValue.EType.Binary:
					return DotNetSerializer.RestoreObjectFromBytes(value);
				default:
					return null;
			}
		}

		/// <summary>
		/// elementType must be a DotNetType; for any other implementation the as cast gives null
		/// and this call throws.
		/// </summary>
		internal static System.Array CreateArrayInstance(IDotNetType elementType, int size)
		{
			return System.Array.CreateInstance((elementType as DotNetType).GetTypeValue(), size);
		}

		/// <summary>
		/// Converts scontrol to the type of tcontrol: scontrol is written with its own converter as
		/// an invariant string, and that string is parsed with the target type's converter.
		/// tcontrol serves only as a type template and as the result when parsing returns null.
		/// Exceptions from either converter propagate.
		/// </summary>
		public static object ConvertObject(object tcontrol, object scontrol)
		{
			string value = TypeDescriptor.GetConverter(scontrol.GetType()).ConvertToInvariantString(scontrol);
			return TypeDescriptor.GetConverter(tcontrol.GetType()).ConvertFromInvariantString(value ?? "") ?? tcontrol;
		}

		/// <summary>
		/// Decodes newVal with GetValueObject and then applies the comparison below.
		/// </summary>
		internal static object GetChangedValue(object oldValue, DotNetObjectValue newVal, ref bool changed)
		{
			object newValue = GetValueObject(newVal);
			return GetChangedValue(oldValue, newValue, ref changed);
		}

		/// <summary>
		/// changed comes from Equals, so types that override it are compared by value, and oldValue
		/// is returned when nothing changed. Example: null old and null new give changed false and
		/// return null.
		/// </summary>
		private static object GetChangedValue(object oldValue, object newValue, ref bool changed)
		{
			if (oldValue == null)
			{
				changed = (newValue != null);
				return newValue;
			}
			changed = !oldValue.Equals(newValue);
			if (!changed)
			{
				return oldValue;
			}
			return newValue;
		}

		/// <summary>
		/// Unwraps a DotNetObject to compare its inner object. If newObjValue is not a
		/// DotNetObject, changed is left untouched and the boxed value false is returned.
		/// </summary>
		internal static object GetChangedValue(object oldValue, IDotNetObject newObjValue, ref bool changed)
		{
			DotNetObject obj = newObjValue as DotNetObject;
			if (obj != null)
			{
				object newValue = obj.GetObject();
				return GetChangedValue(oldValue, newValue, ref changed);
			}
			return false;
		}

		/// <summary>
		/// Maps the support layer's special-type enum to concrete types; members not listed give
		/// null.
		/// </summary>
		internal static Type GetSpecialType(DotNetCoreSupportSpecialType specialType)
		{
			switch (specialType)
			{
				case DotNetCoreSupportSpecialType.Panel:
					return typeof(System.Windows.Forms.Panel);
				case DotNetCoreSupportSpecialType.QUAROVIOPanel:
					return typeof(__QUAROVIOPanel);
				case DotNetCoreSupportSpecialType.Form:
					return typeof(Form);
				case DotNetCoreSupportSpecialType.RightToLeft:
					return typeof(RightToLeft);
				case DotNetCoreSupportSpecialType.TOOLSTRIP:
					return typeof(ToolStrip);
				case DotNetCoreSupportSpecialType.LABEL:
					return typeof(Label);
				case DotNetCoreSupportSpecialType.DBNull:
					return typeof(System.DBNull);
				case DotNetCoreSupportSpecialType.Button:
					return typeof(Button);
				default:
					return null;
			}
		}

		/// <summary>
		/// Returns a two-character flag string. The first character is "1" when some public
		/// instance property has a type implementing IList with exactly one member named Count. The
		/// second is "1" when a property named Text exists. Example: a type with a Text property
		/// and no such list property yields "01".
		/// </summary>
		public static string GetObjectIsComplexProperty(object obj)
		{
			Type type = obj.GetType();
			PropertyInfo[] properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public);
			bool flag = false;
			bool flag2 = false;
			for (int i = 0; i < properties.Length; i++)
			{
				PropertyInfo propertyInfo = properties[i];
				// GetInterface with the simple name IList matches the non-generic interface, and
				// GetMember returns every public member named Count, so an overloaded or hidden
				// Count makes the length differ from one.
				Type @interface = propertyInfo.PropertyType.GetInterface("IList");
				MemberInfo[] member = propertyInfo.PropertyType.GetMember("Count");
				if (@interface != null && member != null && member.Length == 1)
				{
					flag = true;
				}
				if (propertyInfo.Name.Equals("Text"))
				{
					flag2 = true;
				}
			}
			return (flag ? "1" : "0") + (flag2 ? "1" : "0");
		}

		/// <summary>
		/// True for Form, UserControl and any type derived from either.
		/// </summary>
		internal static bool GetFormIsAssignableFromObject(object obj)
		{
			Type type = obj.GetType();
			return typeof(Form).IsAssignableFrom(type) || typeof(UserControl).IsAssignableFrom(type);
		}
		/// <summary>
		/// Tries an exact public overload match on the parameter types first. Failing that, it
		/// looks up by name only, first among static members and then among instance and static
		/// ones, non-public included. These name-only lookups throw AmbiguousMatchException when
		/// several overloads share the name.
		/// </summary>
		internal static MethodInfo TypeGetMethodInfo(Type type, string methodName, Type[] parameters)
		{
			MethodInfo methodInfo = type.GetMethod(methodName, parameters);
			if (methodInfo == null)
			{
				methodInfo = type.GetMethod(methodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
				if (methodInfo == null)
				{
					methodInfo = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
				}
			}
			return methodInfo;
		}

		/// <summary>
		/// Invokes a method or, when none resolves, a constructor with the given parameter types,
		/// and wraps the result. A method call whose first argument is null is not made,
		/// TableLayoutPanel.set_GrowStyle is skipped, and exceptions from the call are swallowed,
		/// leaving the result empty. IsSetName marks a set_Name call on a target with one string
		/// argument.
		/// </summary>
		public static DotNetObjectCallResult TypeCallMethod(Type type, object target, string declaringType, string methodName, Type[] parameters, object[] args)
		{
			for (int i = 0; i < parameters.Length; i++)
			{
				if (parameters[i] == typeof(bool) && args[i] != null)
				{
					// Bool parameters arrive as numbers: 1 becomes true, while 0 or 2 become
					// false. Non-numeric text makes Convert.ToInt32 throw before any call is made.
					args[i] = (Convert.ToInt32(args[i]) == 1);
				}
			}
			MethodInfo methodInfo = TypeGetMethodInfo(type, methodName, parameters);
			ConstructorInfo constructorInfo = null;
			if (methodInfo == null)
			{
				// A constructor is matched only by exact parameter types.
				constructorInfo = type.GetConstructor(parameters);
			}
			if (methodInfo == null && constructorInfo == null)
			{
				throw new Exception("Could not resolve method to call" + declaringType + ", " + methodName);
			}
			object obj = null;
			bool isset = false;
			try
			{
				if (methodInfo != null)
				{
					if (methodName.Equals("set_Name") && target != null && args.Length == 1 && args[0] is string)
					{
						isset = true;
					}
					if (args.Length != 0 && args[0] == null)
					{
						obj = null;
					}
					else if (!SkipSetProperty(declaringType, methodName))
					{
						obj = methodInfo.Invoke(target, args);
					}
				}
				else
				{
					obj = constructorInfo.Invoke(args);
				}
			}
			catch (TargetInvocationException)
			{
			}
			catch (Exception)
			{
			}
			// SaveRet stays true for a non-void method even when its result is null.
			bool saveRet = (obj != null) || (methodInfo != null && !methodInfo.ReturnType.FullName.Equals("System.Void"));
			IDotNetBase dotNetBase = obj as IDotNetBase;
			// Plain results are wrapped in DotNetObject; results already implementing IDotNetBase
			// pass through unchanged.
			if (obj != null && dotNetBase == null)
			{
				dotNetBase = new DotNetObject(obj);
			}
			return new DotNetObjectCallResult
			{
				SaveRet = saveRet,
				IsSetName = isset,
				Result = DotNetCoreSupportResult.GetResult(dotNetBase)
			};
		}

		/// <summary>
		/// A load failure and a missing type both give null.
		/// </summary>
		internal static IDotNetType GetTypeFromAssembly(string assemblyFile, string typeFullName)
		{
			Type type;
			try
			{
				type = Assembly.LoadFrom(assemblyFile).GetType(typeFullName);
			}
			catch (Exception)
			{
				return null;
			}
			if (type != null)
			{
				return new DotNetType(type);
			}
			return null;
		}

		/// <summary>
		/// Only the exact combination TableLayoutPanel.set_GrowStyle is skipped.
		/// </summary>
		private static bool SkipSetProperty(string typefullname, string propname)
		{
			string text = typefullname + "." + propname;
			if (text.Equals("System.Windows.Forms.TableLayoutPanel.set_GrowStyle"))
			{
				return true;
			}
			return false;
		}

		internal static DotNetCoreSupportAssignableFromInfo TypeAssignableFromInfo(Type type)
		{
			// DataSet is tested before IComponent because DataSet also implements IComponent, so
			// this order decides the category.
			if (typeof(System.Data.DataSet).IsAssignableFrom(type))
			{
				return DotNetCoreSupportAssignableFromInfo.DataSet;
			}
			if (typeof(IComponent).IsAssignableFrom(type))
			{
				return DotNetCoreSupportAssignableFromInfo.IComponent;
			}
			return DotNetCoreSupportAssignableFromInfo.Other;
		}

		/// <summary>
		/// Stores the unwrapped value without conversion, so Array.SetValue throws on a type
		/// mismatch or an index outside the array.
		/// </summary>
		internal static void SetArrayValue(IDotNetObject arrayObj, IDotNetBase dotNetValue, int index)
		{
			System.Array array = (arrayObj as DotNetObject).GetObject() as System.Array;
			object @object = DotNetType.GetObject(dotNetValue);
			array.SetValue(@object, index);
		}

		/// <summary>
		/// Works like SetArrayValue but reports problems as a message and returns null on success.
		/// Multi-dimensional arrays are refused. A value whose type differs from the element type
		/// first goes through Convert.ChangeType, so an Int32 5 stored into a double[] becomes 5.0.
		/// Only InvalidCastException is turned into a message; other conversion errors propagate.
		/// </summary>
		internal static string SetArrayValueEx(IDotNetObject arrayObj, IDotNetBase dotNetValue, int index)
		{
			System.Array array = (arrayObj as DotNetObject).GetObject() as System.Array;
			object @object = DotNetType.GetObject(dotNetValue);
			if (array.Rank != 1)
			{
				return "Only one dimensional arrays can be processed ";
			}
			Type elementType = array.GetType().GetElementType();
			if (elementType != @object.GetType())
			{
				try
				{
					@object = System.Convert.ChangeType(@object, elementType);
				}
				catch (System.InvalidCastException ex)
				{
					return ex.Message;
				}
			}
			array.SetValue(@object, index);
			return null;
		}

        /// <summary>
        /// Unwraps a DotNetObject to its inner object; any other value, null included, is returned
        /// as it is.
        /// </summary>
        public static object GetInnerObject(object obj)
		{
			DotNetObject dotNetObject = obj as DotNetObject;
			if (dotNetObject != null)
			{
				return dotNetObject.GetObject();
			}
			return obj;
		}

		/// <summary>
		/// Fills the public writable properties of the object behind complexProperty with values
		/// from the visitor. A list-like property named Items with Count 3 is queried as Items,
		/// Items1 and Items2, and each accepted value is assigned to the whole property. Other
		/// properties are queried once by plain name. A false return from OnGetPropertyValue leaves
		/// the property unchanged.
		/// </summary>
		internal static void VisitWFComplexProperty(IDotNetFoldComplexPropertyVisitor visitor, IDotNetWFProperty complexProperty)
		{
			object obj = complexProperty.GetObject();
			obj = GetInnerObject(obj);
			Type type = obj.GetType();
			if (type == null)
			{
				return;
			}
			PropertyInfo[] properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public);
			for (int i = 0; i < properties.Length; i++)
			{
				PropertyInfo pi = properties[i];
				if (!pi.CanWrite)
				{
					continue;
				}
				Type @interface = pi.PropertyType.GetInterface("IList");
				MemberInfo[] array = pi.PropertyType.GetMember("Count");
				if (@interface != null && array != null && array.Length == 1)
				{
					try
					{
						object target = pi.GetValue(obj, null);
						// Count is read from the property's current value; a null list throws
						// here, and the catch below skips that property.
						int num = (int)pi.PropertyType.InvokeMember("Count", BindingFlags.GetProperty, null, target, null);
						for (int j = 0; j < num; j++)
						{
							string text = pi.Name;
							if (j > 0)
							{
								text += j;
							}
							object value = null;
							if (!visitor.OnGetPropertyValue(complexProperty, text, false, ref value))
							{
								continue;
							}
							value = GetInnerObject(value);
							pi.SetValue(obj, value, null);
						}
					}
					catch (Exception ex)
					{
						ex.ToString();
					}
					continue;
				}
				object value2 = null;
				if (visitor.OnGetPropertyValue(complexProperty, pi.Name, true, ref value2))
				{
					value2 = GetInnerObject(value2);
					pi.SetValue(obj, value2, null);
				}
			}
		}

		internal static byte[] SerializeImageListStreamer(object obj)
		{
			return DotNetSerializer.SerializeImageListStreamer(obj);
		}

		/// <summary>
		/// Creates the named type with its parameterless constructor and calls its public
		/// ConvertTo(object, Type) to turn data into a byte array. An unknown type name, a missing
		/// method or a result that is not byte[] gives null.
		/// </summary>
		internal static byte[] ConvertImageToBytes(object data, string typeString)
		{
			Type type = Type.GetType(typeString);
			if (type == null)
			{
				return null;
			}
			object obj = Activator.CreateInstance(type);
			if (obj == null)
			{
				return null;
			}
			Type[] types = new Type[2]
			{
				typeof(object),
				typeof(Type)
			};
			MethodInfo method = type.GetMethod("ConvertTo", types);
			if (method != null)
			{
				object[] parameters = new object[2]
				{
					data,
					typeof(byte[])
				};
				return method.Invoke(obj, parameters) as byte[];
			}
			return null;
		}

		internal static string GetImageBinaryType(object data)
		{
			// Reads RawFormat.Guid by reflection, so any object exposing those properties is
			// accepted. Its string form is compared with five fixed Guid values, each mapped to a
			// format name. Any missing step or any other Guid yields "Other".
			PropertyInfo property = data.GetType().GetProperty("RawFormat");
			if (property == null)
			{
				return "Other";
			}
			object value = property.GetValue(data, null);
			if (value == null)
			{
				return "Other";
			}
			PropertyInfo property2 = value.GetType().GetProperty("Guid");
			if (property2 == null)
			{
				return "Other";
			}
			object value2 = property2.GetValue(value, null);
			if (value2 == null)
			{
				return "Other";
			}
			string text = value2.ToString();
			if (text.Equals(new Guid(3110812843u, 1832, 4563, 157, 123, 0, 0, 248, 30, 243, 46).ToString()))
			{
				return "Bitmap";
			}
			if (text.Equals(new Guid(3110812848u, 1832, 4563, 157, 123, 0, 0, 248, 30, 243, 46).ToString()))
			{
				return "GIF";
			}
			if (text.Equals(new Guid(3110812846u, 1832, 4563, 157, 123, 0, 0, 248, 30, 243, 46).ToString()))
			{
				return "JPEG";
			}
			if (text.Equals(new Guid(3110812847u, 1832, 4563, 157, 123, 0, 0, 248, 30, 243, 46).ToString()))
			{
				return "PNG";
			}
			if (text.Equals(new Guid(3110812845u, 1832, 4563, 157, 123, 0, 0, 248, 30, 243, 46).ToString()))
			{
				return "WMF";
			}
			return "Other";
		}

		internal static bool ObjectTypeIs(object obj, string typeName)
		{
			// Walks the type and its base types comparing the simple Name, not the full name, so a
			// same-named type in another namespace also matches; interfaces are not checked.
			for (Type type = obj.GetType(); type != null; type = type.BaseType)
			{
				if (type.Name.Equals(typeName))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Wraps a raw Stream, or asks an IDotNetObject for its own stream; anything else, null
		/// included, gives null.
		/// </summary>
		public static IDotNetStream GetDotNetStream(object value)
		{
			Stream stream = value as Stream;
			if (stream != null)
			{
				return new DotNetStream(stream);
			}
			IDotNetObject dotNetObject = value as IDotNetObject;
			if (dotNetObject != null)
			{
				return dotNetObject.GetStream();
			}
			return null;
		}
	}
}
