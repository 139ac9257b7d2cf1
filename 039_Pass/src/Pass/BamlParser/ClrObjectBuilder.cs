/*
 * Turns one parsed BAML element into a live CLR object and repeats this for its children, with
 * subclasses overriding single steps. BuildObject runs InternalBuildObject, which resolves the
 * type, creates the instance, attaches it to the parent as the BuildingContext says, applies each
 * property by kind, reports the uid and then calls BuildFinished. Child builders come from
 * ObjectBuilderFactory with this builder as ParentBuilder, and they receive its endpoint, location
 * and resource name when an endpoint is set, so visual scopes and uid reports from the whole tree
 * reach one IBuilderEndPoint. Exceptions during a build are logged, and the possibly partial
 * instance is still returned.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Collections;
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
	class ClrObjectBuilder
	{
		protected BamlElement Element;
		protected object Parent;

		/// <summary>
		/// Object under construction. It is null until CreateInstance succeeds, and the base
		/// CreateInstance sets it back to null on failure.
		/// </summary>
		internal object Instance;
		/// <summary>
		/// Receives visual scopes and uid reports. When it is null, neither happens.
		/// </summary>
		protected IBuilderEndPoint Endpoint;
		/// <summary>
		/// Builder of the enclosing element. FindParent walks this chain upward.
		/// </summary>
		internal ClrObjectBuilder ParentBuilder;
		Uri _location;
		string _resourceName;
		private ResourceDictionaryBuilder _resources;
		BuildingContext _context;
		/// <summary>
		/// The x:Uid value, read only from the element's first property by GetUidFromElement.
		/// </summary>
		string _uid;
		System.Type  _elementType;
		bool _isVisual;
		protected Exception _lastException;
		
		public ResourceDictionaryBuilder Resources
		{
			get { return _resources; }
			set { _resources = value; }
		}

		protected BuildingContext Context
		{
			get{ return _context;}
		}
		protected System.Type ElementType
		{
			get{ return _elementType;}
		}

  	public ClrObjectBuilder(BamlElement element, object parent, ClrObjectBuilder parentBuilder)
		{
			Parent = parent;
			Element = element;
			ParentBuilder = parentBuilder;
		}

		public ClrObjectBuilder(BamlElement element)
			: this(element, null, null)
		{
		}

		public ClrObjectBuilder(BamlElement element, ClrObjectBuilder parentBuilder)
		{
			Parent = null;
			Element = element;
			ParentBuilder = parentBuilder;
		}

		public void DefineEndpoint(IBuilderEndPoint endpoint)
		{
			Endpoint = endpoint;
		}

		protected virtual void InternalBuildObject(BuildingContext context)
		{
			_context = context;
			
			GetElementType();
			// When creation fails nothing else runs: no visual scope is opened and no property is
			// applied.
			bool fCreated = CreateInstance();
			if (!fCreated)
				return;
			
			_isVisual = Instance is Visual;

			_uid = GetUidFromElement(Element);

			// The scope opens before the instance is attached and its properties are built, so
			// visuals made by nested builders are reported after this one. The finally block
			// closes the scope even when a property throws.
			if (Endpoint!=null && _isVisual)
			{
				
				Visual visualInstance = Instance as Visual;
				// Without a uid, the label is the type name in brackets, for example "[Button]".
				string text =  _uid!=null? _uid: MakeTextFromVisual(visualInstance);
				Endpoint.OpenVisualScope(text, visualInstance);
			}
			try
			{
			
			// The instance is attached before its properties are set. ControlTemplateBuilder moves
			// this step to BuildFinished.
			if (this.Parent != null)
			{
				AddToParent(context);
			}
			

			BamlProperty uidProperty  = null;

			foreach (BamlProperty property in Element.Properties)
			{
				if (DisregardProperty(property))
					continue;

				switch (property.PropertyType)
				{
					// Declaration properties are only remembered here. If one was seen, uid
					// reporting happens after all other properties are applied.
					case PropertyType.Declaration:
						uidProperty = property;
						break;
					case PropertyType.Value:
						SetValueProperty(property);
						break;
					case PropertyType.List:
						SetListProperty(property);
						break;
					case PropertyType.Content:
						SetContentProperty(property);
						break;
					case PropertyType.Complex:
						SetComplexProperty(property);
						break;
					case PropertyType.Dictionary:
						SetDictionaryProperty(property);
						break;
				}
			}
				
			if (uidProperty!=null)
				SetUidMapping(uidProperty);

			BuildFinished(context);
			
			}
			finally
			{
				if (Endpoint!=null && _isVisual)
				{
					Endpoint.CloseVisualScope();
				}
			}

		}

		private string MakeTextFromVisual(Visual visual)
		{
			return "[" + visual.GetType().Name + "]";
		}

		protected virtual void GetElementType()
		{
 			// Names starting with "x:" are not resolved and leave the type null, so CreateInstance
 			// has to rely on KnownElement or fail.
 			if (!Element.TypeDeclaration.Name.StartsWith("x:"))
			{
				_elementType = RuntimeHelper.GetTypeFromTypeDeclaration(Element.TypeDeclaration);

			}
		}

		public Uri Location
		{
			get { return _location; }
			set { _location = value;}
		}

		public string ResourceName
		{
			get { return _resourceName; }
			set { _resourceName = value;}
		}
		
		public object BuildObject()
		{
			// Builds in Child context, so a set Parent receives the instance through IList.Add or
			// through its content.
			BuildingContext context = new BuildingContext(BuildingContextType.Child);
			return BuildObject(context);
		}
		
		public object BuildObject(BuildingContext context)
		{
			try
			{
				InternalBuildObject(context);
			} 
			catch (Exception ex)
			{
				// Any exception is logged and swallowed. The caller gets whatever Instance holds,
				// which may be null or partly built.
				DotNetLog.Fail(ex, "");
			}
		  return Instance;
		}

		protected ClrObjectBuilder RequestObjectBuilder(BamlElement element,  object parent, bool defineEndPoint)
		{
			// The factory receives this builder as the parent builder. Endpoint, location and
			// resource name are copied only when this builder has an endpoint.
			ClrObjectBuilder builder = ObjectBuilderFactory.RequestBuilder(element, parent, this);
			if (Endpoint!=null && builder!=null)
			{
				builder.DefineEndpoint(this.Endpoint);
				builder.Location = this.Location;
				builder.ResourceName= this.ResourceName;

			}
			return builder;
		}

		protected ClrObjectBuilder RequestObjectBuilder(BamlElement element,  object parent, bool definieEndPoint, bool useRootBuilder)
		{
			if (!useRootBuilder)
			{
				return RequestObjectBuilder(element, parent, true);
			}
			else
			{
				// With useRootBuilder set, the builder is chosen by RootContainerFactory from the
				// element tree, and no parent object is given.
				ClrObjectBuilder builder = RootContainerFactory.CreateByTree(element);
				if (Endpoint!=null && builder!=null)
				{
					builder.DefineEndpoint(this.Endpoint);
					builder.Location = this.Location;
					builder.ResourceName= this.ResourceName;

				}
				return builder;
			}
		}
		

		protected virtual bool CreateInstance()
		{
			try
			{
				// Known elements are created by WpfElements. A failure there is caught below like
				// any other.
				if (Element.TypeDeclaration != null && Element.TypeDeclaration.KnownElement != KnownElements.Unknown)
				{
						Instance = WpfElements.CreateKnownElement(Element.TypeDeclaration.KnownElement);
					return true;
				}
				else if (typeof(string).IsAssignableFrom(_elementType))
				{
					Instance = string.Empty;
				}
				else 
				{
					// The true argument lets Activator use non-public parameterless constructors.
					// A null type throws and ends up in the catch.
					Instance = Activator.CreateInstance(_elementType, true);
				}
				
			}
			catch (Exception ex)
			{
				// An error message is recorded only when the type was resolved. In every case the
				// method returns false with a null Instance.
				if(_elementType != null)
				{
					string s1 = "Could not create instance of type: " + _elementType.ToString() + " ";
					App.BamlHelper.GetDotNetMessages().AddError(s1 + DotNetLog.GetExceptionMessage(ex));
				}
				Instance = null;
				_lastException = ex;
				return false;
			}
			return true;
		}

		protected virtual void AddToParent(BuildingContext context)
		{
			if (Parent == null)
				return;

			// Child context adds the instance to an IList parent or to the parent's content.
			// ComplexProperty context assigns it to ParentProperty on the parent. List context
			// attaches nothing here, because SetListProperty adds the result itself.
			if (context.Type == BuildingContextType.Child)
			{
				if (this.Parent is IList)
				{
					(this.Parent as IList).Add(this.Instance);
				}
				else
				{
					RuntimeHelper.AddToParentContent(this.Parent, this.Instance);
				}
			}
			else if (context.Type == BuildingContextType.ComplexProperty)
			{
				RuntimeProperty pi = new RuntimeProperty(context.ParentProperty, Parent);
				pi.SetValue(Instance, -1);
			}
		}

		protected virtual void BuildChild(BamlElement element)
		{
			// Passing Instance as the parent makes the child attach itself in Child context
			// through AddToParent.
			ClrObjectBuilder builder = RequestObjectBuilder(element, Instance, true); 
			if (builder == null)
				return;

			builder.Endpoint = this.Endpoint;
			builder.Location = this.Location;
			builder.BuildObject();
		}

		protected virtual void BuildChild(BamlElement element, BamlProperty complexProperty)
		{
			ClrObjectBuilder builder = RequestObjectBuilder(element, Instance, true); 
			if (builder == null)
				return;
			
			builder.Endpoint = this.Endpoint;
			RuntimeProperty pi = new RuntimeProperty(complexProperty, Instance);

			// ComplexProperty context makes the child assign itself to complexProperty on this
			// instance instead of joining its content.
			BuildingContext context = new BuildingContext(BuildingContextType.ComplexProperty, complexProperty);
			builder.BuildObject(context);

		}

		protected virtual void BuildFinished(BuildingContext context)
		{
		}

		protected virtual void SetValueProperty(BamlProperty property)
		{
			// x:Key values are skipped, and the comparison ignores case.
			if (property.PropertyDeclaration.Name.ToString().ToLower() == "x:key")
				return;

			object value = property.Value;
			// A property reference, such as a Setter's Property, is turned into its dependency
			// property before it is assigned.
			if (value is PropertyDeclaration)
			{
				value = RuntimeHelper.GetDp(value as PropertyDeclaration);
			}
			RuntimeProperty rp = new RuntimeProperty(property, Instance);
			rp.SetValue(value, -1);
		}
		

		protected virtual void SetListProperty(BamlProperty property)
		{
			PropertyInfo pi = RuntimeHelper.GetPropertyByDeclaration(property.PropertyDeclaration);
			if (pi == null)
				return;
			
			IList content = property.Value as IList;
			IDynamicPropertyAccessor propertyAccessor = DynamicPropertyAccessorContainer.RequestAccessor(pi);
			// The collection is read from the current property value. If the property returns
			// null, nothing is added.
			IList listEntry = (IList)propertyAccessor.Get(Instance);
			if (listEntry == null)
				return;
			try
			{
				foreach (BamlElement element in content)
				{
					ClrObjectBuilder builder = RequestObjectBuilder(element, null, true);
					if (builder != null)
					{
						object obj = builder.BuildObject(new BuildingContext(BuildingContextType.List, property));
						if (obj == null)
							continue;
						// A built object of exactly the collection's type replaces the property
						// value, while any other object is added to the existing collection.
						if (obj.GetType().Equals(listEntry.GetType()))
						{
							propertyAccessor.Set(Instance, obj);
						}
						else
						{
							listEntry.Add(obj);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// The first failure logs an error and skips the remaining entries.
				App.BamlHelper.GetDotNetMessages().AddError ("ClrObjectBuilder.SetListProperty " + DotNetLog.GetExceptionMessage(ex));
			}
		}

		protected virtual void SetContentProperty(BamlProperty property)
		{
			object value = property.Value;
			IList values = null;
			// A single non-list value is assigned directly. In a list, elements are built as
			// children that attach themselves, strings are assigned to the property with each
			// replacing the previous one, and other items are ignored.
			if (value is IList)
			{
				values = property.Value as IList;
			}
			else
			{
				RuntimeProperty pi = new RuntimeProperty(property, Instance);
				pi.SetValue(value, -1);
			}

			if (values != null)
			{
				foreach (object item in values)
				{
					if (item is BamlElement)
					{
						BuildChild(item as BamlElement);
					}
					else if (item is string)
					{
						RuntimeProperty pi = new RuntimeProperty(property, Instance);
						pi.SetValue(item as string, -1);
					}
				}
			}
		}


		protected virtual void SetUidMapping(BamlProperty property)
		{
			// The property argument only triggers the call, and the uid comes from _uid. Value
			// types are not reported, and DependencyObjects and other objects go to different
			// endpoint methods.
			if (Endpoint == null || Instance is ValueType)
				return;

			if (_uid !=null)
			{
				if (Instance is System.Windows.DependencyObject)
				{
					Endpoint.DependencyObjectCreated(_uid, Instance as System.Windows.DependencyObject);
				}
				else
				{
					Endpoint.ObjectWithUidCreated(_uid, Instance);
				}
			}
		}

		protected virtual void SetComplexProperty(BamlProperty property)
		{
			if (property.PropertyDeclaration.Name.ToLower().StartsWith("x:"))
				return;

			BamlElement element = property.Value as BamlElement;
			// x:Type markup is not built as an object. If its first argument is a TypeDeclaration,
			// that type is resolved and the Type is assigned directly.
			if (element.TypeDeclaration.Name.ToLower() == "x:type")
			{
				TypeDeclaration td = element.Arguments[0] as TypeDeclaration;
				if (td == null)
					return;
				Type type = RuntimeHelper.GetTypeFromTypeDeclaration(td);
				RuntimeProperty rp = new RuntimeProperty(property, Instance);
				rp.SetValue(type, -1);
			}
			else
			{
				BuildChild(element, property);
			}
		}
		#region New part
		protected virtual void SetDictionaryProperty(BamlProperty property)
		{
			IList listEntry = property.Value as IList;

			if (listEntry == null)
				return;
			
			foreach (object value in listEntry)
			{
				// Each entry is built by a ResourceDictionaryBuilder that gets this instance as
				// its parent. The first entry that yields no such builder ends the loop, so later
				// entries are not built.
				ResourceDictionaryBuilder builder = 
					ObjectBuilderFactory.RequestBuilder((BamlElement)value, Instance, this) as ResourceDictionaryBuilder;
				if (builder == null)
					return;
				builder.BuildObject();
			}
		}
		#endregion // New part

		private string GetUidFromElement(BamlElement element)
		{
			// Only the first property is checked. It must be a Declaration named x:Uid, compared
			// ignoring case, otherwise the element has no uid.
			if (element.Properties.Count == 0)
				return null;
			BamlProperty prop = element.Properties[0];
			if (prop.PropertyType != PropertyType.Declaration)
				return null;
			if (prop.PropertyDeclaration == null)
				return null;
			if (prop.PropertyDeclaration.Name.Equals("x:uid", StringComparison.CurrentCultureIgnoreCase))
			{
				return prop.Value.ToString();
			}
			return null;
		}

		protected bool DisregardProperty(BamlProperty property)
		{
			// Properties without a declaration are kept. RoutedEvent properties and properties
			// declared on ICommand are skipped.
			if (property.PropertyDeclaration == null)
				return false;
			if (property.PropertyDeclaration.Name == "RoutedEvent")
				return true;
      if (property.PropertyDeclaration != null && 
            property.PropertyDeclaration.DeclaringType != null && 
            (property.PropertyDeclaration.DeclaringType.Namespace + "." + property.PropertyDeclaration.DeclaringType.Name).Equals("System.Windows.Input.ICommand"))
			  return true;
			return false;
		}

		internal object FindParent(Type type)
		{
			// The search starts at the parent builder rather than this one, returns the nearest
			// ancestor instance assignable to type, and returns null if none matches.
			ClrObjectBuilder builder = this;

			while (builder.ParentBuilder != null)
			{
				builder  = builder.ParentBuilder;
				if (builder.Instance != null && type.IsAssignableFrom(builder.Instance.GetType()))
				{
					return builder.Instance;
				}
			}
			return null;
		}

		#region BuildingContext class
		internal enum BuildingContextType
		{
			Child,
			ComplexProperty,
			List
		}

		/// <summary>
		/// Tells a child builder how to attach itself: Type selects the branch in AddToParent, and
		/// ParentProperty names the target property for ComplexProperty and List builds.
		/// </summary>
		internal class BuildingContext
		{
			public BuildingContextType Type;
			public BamlProperty ParentProperty;
			
			public BuildingContext(BuildingContextType type)
			{
				Type = type;
			}

			public BuildingContext (BuildingContextType type, BamlProperty parentProperty)
			{
				Type = type;
				ParentProperty = parentProperty;
			}
		}
		#endregion

	}
}
