using System;

namespace DrameLio.GSAPI.Entities
{
    public class PicklistItemEntity : Item
    {
        #region UniqueId
        private Guid? _uniqueId;
        public Guid? UniqueId
        {
            get
            {
                return _uniqueId;
            }
            set
            {
                // Assigning the current value leaves the dirty flag as it was.
                if (this._uniqueId == value)
                {
                    return;
                }
                this._uniqueId = value;
                MarkAsDirty();
            }
        }
        #endregion

        #region Name
        private string _name;
        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                if (this._name == value)
                {
                    return;
                }
                this._name = value;
                MarkAsDirty();
            }
        }
        #endregion

        /// <summary>
        /// Shallow copy that shares the Id instance and copies the dirty flag. The other fields are
        /// values or strings, so edits to the copy do not reach the original.
        /// </summary>
        public PicklistItemEntity Clone() => this.MemberwiseClone() as PicklistItemEntity;
    }
}
