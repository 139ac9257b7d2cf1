/*
 * Represents one form control as a complex property that carries child controls, a resource name
 * that can be overridden, a control type, and ordering and issue data. Controls are created
 * without an object, so nothing is expanded. Properties arrive through AddResourceProperty, where
 * a string Name is captured as the name override instead of being stored. ApplyResourceData pushes
 * the collected property objects onto a component. AddDefaultValues reads the control's type and
 * its base types from their assemblies with Mono.Cecil and adds default values for localizable
 * properties not yet present.
 */
using DotNetCoreSupport.Common;
using DnDotNet.ReflectionHelper;
using Mono.Cecil;
using ReflectionHelper;
using ReflectionHelper.Assembly;
using System;
using System.Collections.Generic;


namespace DnDotNet.WFControlModel
{
    [Serializable]
    public class WFControl : WFComplexProperty
    {
        private string _name; // -- OverwriteName
        private string _applyResourceName; // -- OverwriteApplyResourceName

        public List<WFControl> Children;

        public ModifiableFlags ModifiableFlags { get; set; }

        public ControlType ControlType { get; private set; }//added: EventHandling

        public int Order { get; set; }//should display controls with order = 0 first

        public string Issue { get; set; }

        /// <summary>
        /// This is for internal issue management. 
        /// The purpose is unification for possibly long textes like issues
        /// </summary>
        public string Comment { get; set; } 

        /// <summary>
        /// Returns false when there was nothing to clear, true when at least one override was
        /// removed.
        /// </summary>
        public bool ResetResName()
        {
            if (_name == null && _applyResourceName == null)
                return false;
            _name = null;
            _applyResourceName = null;
            return true;
        }


        public override string ResName
        {
            get
            {
                // Example: ID "button1" with _name "okButton" and no apply-resource name gives
                // "okButton"; after ResetResName it gives "button1" again.
                if (!string.IsNullOrEmpty(_applyResourceName))
                    return _applyResourceName;
                if (!string.IsNullOrEmpty(_name))
                    return _name;
                return _ID;
            }
        }
        #region Constructors
        public WFControl(string id, string typeString)
            : base(id, typeString, null, false)
        {
            Init();
        }

        public WFControl(string id, string typestring, bool checkformenuresource
            , ModifiableFlags? flags = null) 
            : base(id, typestring, null, false)
        {
            Init();

            // Without flags, ModifiableFlags keeps its type's default value.
            if (flags != null)
            {
                ModifiableFlags = (ModifiableFlags)flags;
            }

            //maintenance - those controls are single - they are not in the form/  
            //NOTE #important The controls are not from particular type, or it is very general 
            if (checkformenuresource)
            {
                // The control type is only resolved when the caller asks for it; otherwise it
                // stays Normal.
                IDotNetType type = DotNetHelper.GetDotNetTypeFullyQualified(typestring);
                ControlType = DotNetHelper.InheritedFrom(type);
            }
        }

        private void Init()
        {
            ControlType = ControlType.Normal;
            Children = new List<WFControl>();
            Order = 0;
            Issue = null;
        }

        /// <summary>
        /// The copy constructors do not call Init; CopyControl sets every field Init would, taking
        /// the values from the source.
        /// </summary>
        public WFControl(WFControl copy, bool deepCopy)
            : base(copy,deepCopy)
        {
            CopyControl(copy);
            // ConvertAll recurses through this constructor, so the whole child tree is copied.
            if (deepCopy)
                Children = copy.Children.ConvertAll(child => new WFControl(child, true));
        }

        public WFControl(WFControl copy)
            : base(copy)
        {
            CopyControl(copy);
        }

        private void CopyControl(WFControl copy)
        {
            _name = copy._name;
            _applyResourceName = copy._applyResourceName;
            ModifiableFlags = copy.ModifiableFlags;
            ControlType = copy.ControlType;
            Order = copy.Order;
            Issue = copy.Issue;
            RealId = copy.RealId;
            // A new list is made, but the child controls in it are the same instances as in the
            // source; the deep copy constructor replaces them with copies.
            Children = new System.Collections.Generic.List<WFControl>();
            foreach (WFControl child in copy.Children)
            {
                Children.Add(child);
            }
            
        }

        #endregion Constructors

        public void OverwriteName(string newname)
        {
            // The form root "$this" keeps its ID as resource name; overrides through these methods
            // are ignored for it.
            if(!_ID.Equals("$this"))
                _name = newname;
        }

        public void OverwriteApplyResourceName(string newname)
        {
            if (!_ID.Equals("$this"))
                _applyResourceName = newname;
        }

        public override void AddResourceProperty(string id, string typeString, object property
            , bool isInfragisticsSharedProps = false, string realID = null)
        {
            // Only a Name whose runtime value is a string is captured; any other Name value is
            // stored like a normal property.
            if (id.Equals("Name") && DotNetHelper.GetObjectTypeFullName(property).Equals("System.String"))
            {
                OverwriteName(DotNetHelper.GetObjectToString(property));
                return;
            }

            // Passes realID on to the non-virtual overload with addbyaddrange set to false.
            AddResourceProperty(id, typeString, property, false, isInfragisticsSharedProps,realID);
        }

        #region IWFProperty Members

        public override void Accept(ICMVisitor visitor)
        {
            visitor.VisitWFControl(this);
        }
        
        public override void Reduce(ICMReduceVisitor visitor)
        {
            visitor.VisitWFControl(this);
        }

        #endregion
        
        #region Method ----- WFControl Methods
        /// <summary>
        /// Stores nothing; GetResourceInitData always returns null.
        /// </summary>
        public void AddResourceInitData(string id, string data)
        {
        }

        public string GetResourceInitData(string id)
        {
            return null;
        }

        private void SetObjectProperty(IDotNetComponent target,string propName, object data)
        {
            // A null target is ignored, and only IDotNetObject values are applied; anything else
            // is logged through DotNetLog.Check and skipped.
            if (target == null)
                return;
            IDotNetObject dotnetobj=data as IDotNetObject;
            if (dotnetobj != null)
            {
                target.SetPropertyValue(propName, dotnetobj);
            }
            else
            {
                DotNetLog.Check("TODO# expect IDotNetObject " + (data!=null ? data.ToString() : null));
            }
        }

        public void ApplyResourceData(IDotNetComponent control)
        {
            // Applies translatable strings first, then simple and finally complex properties, each
            // by its property ID, so an ID present in a later list is set last.
            foreach (WFSimpleProperty res in TranslatableStrings) //cannot be null
            {
                SetObjectProperty(control, res.ID, res.Obj);
            }
            foreach (WFSimpleProperty res in SimpleProperties) //cannont be null
            {
                SetObjectProperty(control, res.ID, res.Obj);
            }
            foreach (WFComplexProperty p in ComplexProperties)
            {
                SetObjectProperty(control, p.ID, p.Obj);
            } 
        }
        #endregion // Method ----- WFControl Methods


        #region default values
        private void CreateAndAddPropertyValue(
            PropertyDefinition pd,
            string initdata,
            string name,
            WFPropertyList values)
        {
            try
            {
                // Uses the getter's return type, so a property without a getter fails here and,
                // like any other error or a null created object, adds nothing.
                string propQualifiedName = ResNameMapper.TypeReferenceToFullQualfiedAssemblyName(pd.GetMethod.ReturnType);

                IDotNetObject no = DotNetHelper.CreateObjectInvariant(propQualifiedName, initdata);
                if (no == null)
                    return;
                values.Add(new WFSimpleProperty(name, propQualifiedName, no, false));
            }
            catch
            {

            }
        }
        
        private void AddDefaultValues(string typename,
            WFPropertyList values,
            bool isformcontrol,
            bool addFont,
            bool isinheritedfromform)
        {
            // Recursion ends at System.Object, at a type whose assembly or definition cannot be
            // loaded, or at a type with no base type.
            if (typename.StartsWith("System.Object, "))
                return;
            // Once the walk reaches Form, the flag stays true for all further base types, enabling
            // the Font default there.
            if (typename.StartsWith("System.Windows.Forms.Form, "))
                isinheritedfromform = true;
            string asmName = ResNameMapper.FullQualifiedAssemblyNameToQualifiedAssemblyName(typename);
            string realTypename = ResNameMapper.FullQualifiedAssmblyNameToFullName(typename);

            AssemblyDefinition asm = DotNetAssemblyManager.Definitions.FindAndLoadAssemblyDefinition(asmName);

            if (asm == null)
                return;

            // Cecil names nested types with '/', while the qualified name uses '+', so
            // "Outer+Inner" is looked up as "Outer/Inner".
            TypeDefinition type = asm.MainModule.GetType(
                realTypename.Replace("+", "/"));

            if (type == null)
                return;

            foreach (
                PropertyDefinition pd in type.Properties)
            {
                // Properties the control already has, or that a more derived type already
                // supplied, are skipped, so the most derived default wins.
                if (GetResourceProperty(pd.Name) != null)
                    continue;

                if (values.Lookup(pd.Name) != null)
                    continue;

                if (string.IsNullOrEmpty(pd.Name))
                    throw new ArgumentNullException("Empty/Null property name");

                // Only a result of 1 marks a localizable property to process; -1 also records the
                // declaring type as a missing, unresolved reference, and any other value just
                // skips.
                int rc = DotNetHelper.IsLocalizableProperty(pd.DeclaringType, pd.Name);
                if (rc != 1)
                {
                    if (rc == -1)
                    {
                        string tf = ResNameMapper.SafeTypeReferenceToFullQualfiedAssemblyName(pd.DeclaringType);
                        
                        DnDotNet.ReflectionHelper.GlobalParseData.Singleton().ParseInfos.AddMissingReference(tf, ResolvingFlags.UnresovledDependecy);
                    }
                    continue;
                }

                DotNetPropertyValue dpv = DotNetHelper.GetDefaultPropertyValue(typename,
                    pd);

                if (dpv.Object != null)
                {
                    values.Add(new WFSimpleProperty(
                        pd.Name, dpv.PropertyQualifiedName, dpv.Object, false));
                }
                else
                {
                    // Without a declared default, only the root "$this" control gets fallbacks:
                    // Font for form types when addFont is set, and RightToLeft set to "No".
                    if (isformcontrol)
                    {
                        if (pd.Name.Equals("Font") & isinheritedfromform)
                        {
                            if (addFont)
                                CreateAndAddPropertyValue(
                                    pd, "Microsoft Sans Serif; 8.25pt",
                                    pd.Name,
                                    values);
                        }
                        else if (pd.Name.Equals("RightToLeft"))
                        {
                            CreateAndAddPropertyValue(
                                pd, "No",
                                pd.Name,
                                values);
                        }
                    }
                }
            }

            if (type.BaseType == null)
                return;
            string baseTypeName = ResNameMapper.TypeReferenceToFullQualfiedAssemblyName(type.BaseType);
            AddDefaultValues(baseTypeName, values, isformcontrol, addFont, isinheritedfromform);
        }

        //import of DefaultValues on the property types. Example 'Font'
        public void AddDefaultValues(bool isAutoScaleModeEqualsFontFound)
        {
            // Unresolved controls, or those with unresolved dependencies, get no defaults.
            if(this.ResolveState == ResolvingFlags.UnresovledDependecy 
                || this.ResolveState == ResolvingFlags.Unresolved)
                return;

            bool typeEqualsThis = ID.Equals("$this");
            bool addFont = false;
            // addFont is true when Font is absent and either AutoScaleMode Font was not found,
            // AutoScaleDimensions is missing, or its text value passes IsAutoScaleMagicDimension.
            // Example: no Font and isAutoScaleModeEqualsFontFound false gives addFont true without
            // looking at AutoScaleDimensions.
            if(!SimpleProperties.ContainsKey("Font"))
            {
                if(!isAutoScaleModeEqualsFontFound)
                    addFont = true;
                else if (!SimpleProperties.ContainsKey("AutoScaleDimensions"))
                    addFont = true;
                else if (DotNetHelper.IsAutoScaleMagicDimension(
                    DotNetHelper.GetObjectValue(
                    SimpleProperties["AutoScaleDimensions"].Obj,
                    "",true).Text))
                    addFont = true;
            }
            WFPropertyList values = new WFPropertyList();
            AddDefaultValues(Type, values, typeEqualsThis, addFont, false);
            if (values.Count == 0)
                return;

            foreach (WFSimpleProperty prop in values)
            {
                // Each collected value gets the DefaultValue flag added to its resolve state
                // before joining SimpleProperties.
                prop.ResolveState |=  ResolvingFlags.DefaultValue;

                AddToSimpleProps(prop);
            }
        }
        #endregion // default values

        #region method ----- clear

        /// <summary>
        /// Method Clear is used for removing ALL properties from a WFControl - simple, complex and translatable ones
        /// </summary>
        public void Clear()
        {
            // Name overrides, ControlType, Order and flags are left unchanged.
            SimpleProperties.Clear();
            TranslatableStrings.Clear();
            ComplexProperties.Clear();
            Children.Clear();
        }

        #endregion

        public void ChangeControlType(ControlType ct)
        {
            // ControlType has a private setter, so this is the only way to change it from outside
            // the class.
            ControlType = ct;
        }
    }//class control
}//namespace
