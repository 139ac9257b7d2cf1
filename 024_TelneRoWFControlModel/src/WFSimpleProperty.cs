using DnDotNet.ReflectionHelper;
using DotNetCoreSupport.Common;
using ReflectionHelper;
using System;

namespace DnDotNet.WFControlModel
{
    /// <summary>
    /// property with simple value
    /// </summary>
    [Serializable]
    public class WFSimpleProperty : IWFProperty
    {
        protected string _ID;
        protected string _Type;
        protected object _Obj;

        public virtual string ResName
        {
            get
            {
                return _ID;
            }
        }

        public IWFProperty Base { get; set; }

        public ResolvingFlags ResolveState { get; set; }

        public bool changedFlag { get; set; }

        /// <summary>
        /// Copied as-is by both copy constructors.
        /// </summary>
        public bool IsInfragisticsSharedProps { get; set; }

        public string RealId { get; set; }

        #region Constructors
        /// <summary>
        /// WFSimpleProperty constructor.
        /// </summary>
        /// <param name="id">property id</param>
        /// <param name="type">property type</param>
        /// <param name="obj">property value</param>
        /// <param name="addedByAddRange"></param>
        public WFSimpleProperty(string id, string type, object obj, bool addedByAddRange = false)
        {
            this._ID = id;
            this._Type = type;
            this._Obj = obj;
            this.Base = null;
            this.ResolveState = ResolvingFlags.Resolved;
            // NotWanted is OR-ed onto Resolved, so a property added through AddRange carries both
            // flags.
            if (addedByAddRange) this.ResolveState |= ResolvingFlags.AddedByAddRage;
            changedFlag = false;
            IsInfragisticsSharedProps = false;
        }
        /// <summary>
        /// WFSimpleProperty constructor.
        /// </summary>
        /// <param name="id">property id</param>
        /// <param name="type">property type</param>
        /// <param name="obj">new instance of DotNet object generated</param>
        /// <param name="addedByAddRange"></param>
        public WFSimpleProperty(string id, string type, IDotNetObject obj, bool addedByAddRange = false)
        {
            this._ID = id;
            this._Type = type;
            this._Obj = obj;
            this.Base = null;
            this.ResolveState = ResolvingFlags.Resolved;
            if (addedByAddRange) this.ResolveState |= ResolvingFlags.AddedByAddRage;
            changedFlag = false;
            IsInfragisticsSharedProps = false;
        }
        /// <summary>
        /// WFSimpleProperty constructor.
        /// </summary>
        /// <param name="copy">WFSimpleProperty to initialize with</param>
        public WFSimpleProperty(WFSimpleProperty copy)
        {
            this._ID = copy.ID;
            this._Type = copy.Type;
            // This constructor shares the value object with the copy; use the deepCopy overload
            // for an independent value.
            this._Obj = copy.Obj;
            this.Base = copy.Base;
            this.ResolveState = copy.ResolveState;
            this.changedFlag = copy.changedFlag;
            this.IsInfragisticsSharedProps = copy.IsInfragisticsSharedProps;
            this.RealId = copy.RealId;
        }
        /// <summary>
        /// WFSimpleProperty constructor.
        /// </summary>
        /// <param name="copy">WFSimpleProperty to initialize with</param>
        /// <param name="deepCopy">Should a deep copy be made</param>
        public WFSimpleProperty(WFSimpleProperty copy, bool deepCopy)
        {
            this._ID = copy.ID;
            this._Type = copy.Type;
            // RealId is copied before the branch, so it is kept whatever deepCopy is.
            this.RealId = copy.RealId;
            if (deepCopy)
            {
                if (copy.Obj != null)
                {
                    try
                    {
                        // If the value cannot be deep-copied, the original reference is kept
                        // instead, so a "deep" copy can still share its value.
                        this._Obj = ObjectCopier.DeepCopy<object>(copy.Obj);
                    }
                    catch (Exception)
                    {
                        this._Obj = copy.Obj;
                    }
                }
                // Base is always shared, even when deepCopy is true.
                this.Base = copy.Base;
            }
            else
            {
                this._Obj = copy.Obj;
                this.Base = copy.Base;
            }
            this.ResolveState = copy.ResolveState;
            this.changedFlag = copy.changedFlag;
            this.IsInfragisticsSharedProps = copy.IsInfragisticsSharedProps;
        }
        #endregion //Constructors
        /// <summary>
        /// Rewrite property type if ID is "$this".
        /// </summary>
        /// <param name="newtype">New type name.</param>
        public void OverwriteType(string newtype)
        {
            // Ordinal, case-sensitive comparison; only the form's own "$this" entry has its type
            // rewritten.
            if (_ID.Equals("$this"))
            {
                _Type = newtype;
            }
        }
        #region Properties
        /// <summary>
        /// Gets property id
        /// </summary>
        public string ID
        {
            get
            {
                return _ID;
            }
        }
        /// <summary>
        /// Gets property type
        /// </summary>
        public string Type
        {
            get
            {
                return _Type;
            }
        }
        /// <summary>
        /// Gets property value
        /// </summary>
        public object Obj
        {
            get
            {
                return _Obj;
            }
        }
        #endregion //Properties
        /// <summary>
        /// Sets data 
        /// </summary>
        /// <param name="obj">data</param>
        public virtual void SetData(object obj)
        {
            bool changed = false;
            // DotNetHelper decides whether the value changed; changedFlag is overwritten each
            // call, not accumulated.
            _Obj = DotNetHelper.SetObjectData(_Obj, obj, ref changed);
            changedFlag = changed;
        }
        /// <summary>
        /// This method implements visitor pattern, accepts a ICMVisitor to 
        /// accept visits
        /// </summary>
        /// <param name="visitor">visitor object</param>
        public virtual void Accept(ICMVisitor visitor)
        {
            // Subclasses override this to call their own visitor method.
            visitor.VisitWFSimpleProperty(this);
        }
        /// <summary>
        /// This method implements ICMReduceVisitor visitor pattern, 
        /// accepts a ICMReduceVisitor to accept visits
        /// </summary>
        /// <param name="visitor">visitor object</param>
        public virtual void Reduce(ICMReduceVisitor visitor)
        {
        }
        /// <summary>
        /// Return value of Text property 
        /// </summary>
        /// <returns>the text value of the element</returns>
        public string GetText()
        {
            return DotNetHelper.GetObjectValue(_Obj, "Text", false).Text;
        }
		/// <summary>
		/// Returns object of expected type
		/// should be used internally only
		/// as it exposes datamodel internals
		/// </summary>
		/// <returns>the value of the element</returns>
		public object GetObject()
		{
			return _Obj;
		}
	}
}
