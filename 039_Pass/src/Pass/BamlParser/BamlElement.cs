using System;
using System.Collections;
using System.Collections.Generic;
using DotNetCoreSupport.Common;


namespace Pass.BamlParser
{
	public class BamlElement : IBamlElement
	{
		public BamlElement()
		{
			// Observation starts off and is turned on only once SetPropertyLocInfo caches a hint
			// for a property not yet added.
			this.properties.ItemAdded += new EventHandler<ItemAddedArgs<BamlProperty>>(OnPropertyAdded);
			this.properties.IsObservationEnabled = false;
		}

		public override String ToString()
		{
			// Throws when TypeDeclaration is null.
			return "<" + this.TypeDeclaration.Name + ">";
		}

		public TypeDeclaration TypeDeclaration { get; set; }


		public IList Arguments
		{
			get { return _parameters; }
		}

		private IList _parameters = new ArrayList();

		#region Properties
		public ObservableList<BamlProperty> Properties
		{
			get { return this.properties; }
		}

		private ObservableList<BamlProperty> properties = new ObservableList<BamlProperty>();

		private String _locComment;
		public String LocalizationComment
		{
			get { return _locComment; }
			internal set { _locComment = value; }
		}

		private String _locAttributes;
		public String LocalizationAttributes
		{
			get { return _locAttributes; }
			internal set { _locAttributes = value; }
		}

		// this dictionary is used for handling x:key elements.
		// because the x:keys are processed before the rest of 
		// the object is intialized, we have to cache them until
		// the object is finished, when they are added to the properties list
		private Dictionary<String, LocalizabilityInfo> _propertyLocInfoStore
			= new Dictionary<String, LocalizabilityInfo>();

		internal void SetPropertyLocInfo(String name, LocalizabilityInfo info)
		{
			// A hint for a property that already exists is applied directly; "$Content" matches
			// the content property, which has no declaration name.
			foreach (BamlProperty prop in properties)
			{
				if ((prop.PropertyDeclaration != null && prop.PropertyDeclaration.Name == name)
					|| (prop.PropertyType == PropertyType.Content && name == "$Content"))
				{
					prop.LocalizabilityInfo = info;
					return;
				}
			}

			// A later hint for the same name overwrites the cached one; it waits until
			// OnPropertyAdded sees a matching property.
			_propertyLocInfoStore[name] = info;
			this.properties.IsObservationEnabled = true;
		}

		private void OnPropertyAdded(object sender, ItemAddedArgs<BamlProperty> e)
		{
			// Each cached hint is used once and removed, so a second property with the same name
			// keeps a null LocalizabilityInfo.
			if (_propertyLocInfoStore.Count > 0)
			{
				String name = e.Item.PropertyDeclaration != null
					? e.Item.PropertyDeclaration.Name
					: null;

				// Content properties are keyed as "$Content" whatever their declaration says,
				// matching SetPropertyLocInfo.
				if (e.Item.PropertyType == PropertyType.Content)
					name = "$Content";

				if (name == null)
					return;

				if (_propertyLocInfoStore.ContainsKey(name))
				{
					e.Item.LocalizabilityInfo = _propertyLocInfoStore[name];
					_propertyLocInfoStore.Remove(name);
				}
			}
		}

		// IBamlElement.GetTypeDeclaration
		public ITypeDeclaration GetTypeDeclaration
		{
			get
			{
				return TypeDeclaration;
			}
		}

		public string ToXaml()
		{
			return ElementToXamlConverter.ElementToXaml(this);
		}

		#endregion

		public string CreateFullQualifiedName()
		{
			if (TypeDeclaration == null)
				return null;
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			// A null namespace leaves a leading dot, e.g. ".Button".
			builder.Append(TypeDeclaration.Namespace);
			builder.Append(".");
			builder.Append(TypeDeclaration.Name);
			return builder.ToString();
		}

		/// <summary>
		/// Shortcut to find the property which value should be used to calculate the hash value of this property
		/// For Setter objects, it is not the "Value" property but "Property"
		/// </summary>
		public IBamlProperty RedirectToDependendProperty(IBamlProperty iproperty)
		{
			BamlProperty property = iproperty as BamlProperty;

			// property.PropertyDeclaration is not null-checked here, so a Setter value without a
			// declaration throws.
			if (TypeDeclaration != null && TypeDeclaration.Name == "Setter" && property.PropertyDeclaration.Name == "Value")
			{
				foreach (BamlProperty sourceProperty in Properties)
				{
					if (sourceProperty.PropertyDeclaration != null && sourceProperty.PropertyDeclaration.Name == "Property")
					{
						// Returns a new property that joins the Setter's target property with the
						// Value's converter and value; the element's own list is left unchanged.
						// With no "Property" sibling, the original property comes back.
						return new BamlProperty(PropertyType.Value)
						{
							PropertyDeclaration = sourceProperty.Value as PropertyDeclaration,
							ConverterType = property.ConverterType,
							Value = property.Value
						};
					}
				}
			}
			return property;
		}

	}
}
