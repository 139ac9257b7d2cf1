/*
 * Represents a property whose value is an object with its own properties, expanded into three
 * keyed lists: translatable strings, simple values (binary ones included) and nested complex
 * properties. When built with a non-null object, ExpandComplexProperty enumerates the object's
 * sub-properties through an expander from DotNetHelper. It routes each one through
 * AddResourceProperty, which classifies it and may build a child WFComplexProperty, so a whole
 * object tree is expanded during construction. One recursion tracer is shared down that tree and
 * dropped once construction finishes. SetData fills an empty property once and expands it the same
 * way.
 */
using DotNetCoreSupport.Common;
using DnDotNet.ReflectionHelper;
using ReflectionHelper;
using System;

namespace DnDotNet.WFControlModel
{
    [Serializable]
    public class WFComplexProperty : WFSimpleProperty
    {
        /// <summary>
        /// Set only while a constructor runs and passed to every nested WFComplexProperty built
        /// during expansion; outside the constructors it is null.
        /// </summary>
        private IDotNetRecursionTracer RecursionTracer;
        public string Parent { get; set; }
        public string Text
        {
            get
            {
                // Reads the translatable entry with ID "Text" and returns null when there is none.
                if (TranslatableStrings == null)
                    return null;
                if (!TranslatableStrings.ContainsKey("Text"))
                    return null;
                return TranslatableStrings["Text"].GetText();
            }
        }
        public WFPropertyList SimpleProperties { get; private set; }
        public WFPropertyList TranslatableStrings { get; private set; }
        public WFPropertyList ComplexProperties { get; private set; }//complex properties (example: Location)

        #region Constructors
        /// <summary>
        /// Gives every list a fresh empty instance; the shallow copy constructor relies on this, so
        /// it copies Parent but none of the source's child property lists.
        /// </summary>
        private void ConstructorInit()
        {
            Parent = null;
            SimpleProperties = new WFPropertyList();
            TranslatableStrings = new WFPropertyList();
            ComplexProperties = new WFPropertyList();
        }

        public WFComplexProperty(string id, string type, object obj, bool addedbyaddrange = false)
            : base(id, type, obj, addedbyaddrange)
        {
            ConstructorInit();
            RecursionTracer = DotNetHelper.GetPropertyRecursionTracer();
            if (_Obj != null)
                ExpandComplexProperty();
            RecursionTracer = null;
        }

        //for recusion
        private WFComplexProperty(IDotNetRecursionTracer recursiontracer, 
            string id, string type, object obj, bool addedbyaddrange = false)
            : base(id, type, obj, addedbyaddrange)
        {            
            ConstructorInit();
            // A null tracer starts a new one, so the private constructor also works as the root of
            // an expansion.
            if (recursiontracer == null)
                RecursionTracer = DotNetHelper.GetPropertyRecursionTracer();
            else
                RecursionTracer = recursiontracer;
            if (_Obj != null)
                ExpandComplexProperty();
            RecursionTracer = null;
        }

        public WFComplexProperty(WFComplexProperty copy)
            : base(copy)
        {
            ConstructorInit();
            Parent = copy.Parent;
        }

        /// <summary>
        /// Builds the three lists from the source's lists instead of calling ConstructorInit,
        /// passing deepCopy through to WFPropertyList.
        /// </summary>
        public WFComplexProperty(WFComplexProperty copy, bool deepCopy) : base(copy,deepCopy)
        {
            Parent = copy.Parent;
            SimpleProperties = new WFPropertyList(copy.SimpleProperties, deepCopy);
            TranslatableStrings = new WFPropertyList(copy.TranslatableStrings, deepCopy);
            ComplexProperties = new WFPropertyList(copy.ComplexProperties, deepCopy);
        }
        #endregion // Constructors

        #region Methods ----- Complex property expandeing

        private void ExpandComplexProperty()
        {
            if (_Obj == null)
                return;
            IDotNetObjectComplexPropertyExpander complexProps = 
                DotNetHelper.GetObjectComplexPropertyExpander(RecursionTracer, _Obj);

            ParserPropertyList Pprops = GlobalParseData.Singleton().ParseProps;
            
            DotNetObjectComplexPropertyExpanderInfo info = default(DotNetObjectComplexPropertyExpanderInfo);

            // GetPropName reports through propCount how many values the property has. A value of
            // -1 means a single value, which is kept only when the parse configuration lists the
            // name for this type. Any other count adds elements 0 to count-1 individually, so a
            // count of 0 adds nothing. The same info is reused and overwritten by each GetProp
            // call.
            for (int index = 0; index < complexProps.GetCount(); index++)
            {
                int propCount = 0;
                string propertyName = complexProps.GetPropName(index, ref propCount);
                if (propCount == -1)
                {
                    if(Pprops.Contains(propertyName,_Type))
                        if (complexProps.GetProp(index, -1, ref info))
                            AddResourceProperty(info);
                }
                else
                {
                    for (int s=0;s<propCount; s++)
                    {
                        if (complexProps.GetProp(index, s, ref info))
                            AddResourceProperty(info);
                    }
                }
            }
        }

        private void AddResourceProperty(DotNetObjectComplexPropertyExpanderInfo info)
        {
            // Sub-properties found by expansion are never flagged as shared properties and carry
            // no real ID.
            AddResourceProperty(
                info.subId,//$this.Line3DConvertion
                info.assemblyQualifiedName, //string
                info.subObject, //object
                false,
                null);
        }

        #region Simple properties
        public void AddToSimpleProps(WFSimpleProperty property)
        {
            if (property == null)
                throw new ArgumentNullException("WFComplexProperty.AddToSimpleProps : Property is null");
            SimpleProperties.Add(property);
        }

        public WFSimpleProperty GetSimpleProperty(string id)
        {
            // Returns null both when the ID is absent and when the entry is not a
            // WFSimpleProperty.
            if (!SimpleProperties.ContainsKey(id))
                return null;
            return SimpleProperties[id] as WFSimpleProperty;
        }
        #endregion

        #region Translatable strings properties

        private void AddToStringProps(WFSimpleProperty property)
        {
            if (property == null)
                throw new ArgumentNullException("WFComplexProperty.AddToStringProps : Property is null");
            TranslatableStrings.Add(property);
        }

        public WFSimpleProperty GetStringProperty(string id)
        {
            if (!TranslatableStrings.ContainsKey(id))
                return null;
            return TranslatableStrings[id] as WFSimpleProperty;
        }
        #endregion

        #region Complex properties
        public void AddToComplexProps(WFComplexProperty property)
        {
            if (property == null)
                throw new ArgumentNullException("WFComplexProperty.AddToComplexProps : Property is null");
            ComplexProperties.Add(property);
        }
        #endregion
        #endregion // Methods ----- Complex property expandeing

        #region methods -- resource properties methods
        /// <summary>
        /// Forwards with addbyaddrange set to false; WFControl overrides this entry point.
        /// </summary>
        public virtual void AddResourceProperty(string id, string typeString, object property
            , bool isInfragisticsSharedProps = false, string realID = null)
        {
            AddResourceProperty(id, typeString, property, false, isInfragisticsSharedProps);
        }

        public void AddResourceProperty(string id, string typeString, object property, bool addbyaddrange
            , bool isInfragisticsSharedProps = false, string realID = null)
        {
            // Classification order matters: a runtime string goes to TranslatableStrings before
            // any other check, then complex or component objects, then the binary types by
            // declared type name, and everything else becomes a simple property. Only this string
            // branch records realID.
            if (DotNetHelper.GetObjectTypeFullName(property).Equals("System.String"))
            {
                WFSimpleProperty res = new WFSimpleProperty(id, typeString, property, addbyaddrange);
                res.IsInfragisticsSharedProps = isInfragisticsSharedProps; 
                res.RealId = realID;
                AddToStringProps(res);
                return;
            }

            bool complexProp;
            bool component;
            {
                string rv = DotNetHelper.GetObjectIsComplexProperty(property);
                // The helper returns two flag characters: the first marks a complex property, the
                // second a component; for example "01" is a component that is not complex, yet it
                // still becomes a nested WFComplexProperty below.
                complexProp = (rv[0] == '1') ? true : false;
                component = (rv[1] == '1') ? true : false;

                // check whether a property is complex or not
                if (complexProp && !GlobalParseData.Singleton().ParseProps.TreatAsComplexProperty(id, _Type))
                    complexProp = false;

                if (complexProp || component)
                {
                    // Uses the private constructor so the child expands with this object's
                    // recursion tracer.
                    AddToComplexProps(new WFComplexProperty(RecursionTracer, id, typeString, property, addbyaddrange));
                    return;
                }
            }

            //binary
            if (typeString.StartsWith("System.Windows.Forms.ImageListStreamer, ")
                || typeString.StartsWith("System.Drawing.Bitmap")
                || typeString.StartsWith("System.Drawing.Icon"))
            {
                // Reached when the declared type string names an image list stream, bitmap or
                // icon; this check uses the declared type, not the runtime object.
                AddToSimpleProps(new WFBinaryProperty(id, typeString, property, addbyaddrange));
                return;
            }
            
            WFSimpleProperty swfp = new WFSimpleProperty(id, typeString, property, addbyaddrange);
            swfp.IsInfragisticsSharedProps = isInfragisticsSharedProps;
            AddToSimpleProps(swfp);
        }

        public void AddWFProperty(WFSimpleProperty prop)
        {
            if (prop is WFComplexProperty)
            {
                AddToComplexProps(prop as WFComplexProperty);
                return;
            }

            // A null property is ignored.
            if (prop == null && !(prop is WFBinaryProperty))
                return;

            WFSimpleProperty srprop = prop;
            // Strings are recognised here by the declared type name prefix, not by the runtime
            // object as in AddResourceProperty; binary properties land in SimpleProperties.
            if (srprop.Type.StartsWith("System.String, "))
                AddToStringProps(srprop);
            else
                AddToSimpleProps(srprop);
        }

        public IWFProperty GetResourceProperty(string id)
        {
            // Searches simple, then translatable, then complex properties, so if an ID appears in
            // more than one list the first match wins.
            if (SimpleProperties.ContainsKey(id))
                return SimpleProperties[id];

            if (TranslatableStrings.ContainsKey(id))
                return TranslatableStrings[id];

            if (ComplexProperties.ContainsKey(id))
                return ComplexProperties[id];
            return null;
        }

        #endregion //properties -- resource properties

        public override void SetData(object obj)
        {
            // Data can be set only once; afterwards the object is expanded immediately, with no
            // recursion tracer since construction has ended.
            if (_Obj != null)
                throw new ArgumentException("Cannot overwrite data of ComplexProperty");
            _Obj = obj;
            ExpandComplexProperty();
        }

        #region IWFProperty Members

        public override void Accept(ICMVisitor visitor)
        {
            visitor.VisitWFComplexProperty(this);
        }
        public override void Reduce(ICMReduceVisitor visitor)
        {
            visitor.VisitWFComplexProperties(this);
        }

        #endregion
    } // class WFComplexProperty
}
