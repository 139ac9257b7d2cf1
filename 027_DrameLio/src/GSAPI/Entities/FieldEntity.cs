using System;

using Garletor.LanguagePlatform.TranslationMemory;

namespace DrameLio.GSAPI.Entities
{
    /// <summary>
    /// Represents a field
    /// </summary>
    public class FieldEntity : Item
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
                // Assigning the current value leaves the dirty flag as it was. Only a real change
                // marks the field dirty.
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
                // String == compares text by value, so reassigning equal text does not mark the
                // field dirty.
                if (this._name == value)
                {
                    return;
                }
                this._name = value;
                MarkAsDirty();
            }
        }
        #endregion

        #region ValueType
        private FieldValueType? _valueType;
        public FieldValueType? ValueType
        {
            get { return this._valueType; }
            set
            {
                if (this._valueType == value)
                {
                    return;
                }
                this._valueType = value;
                MarkAsDirty();
            }
        }
        #endregion

        #region PickListItems
        /// <summary>
        /// Replacing or editing this collection does not mark the field dirty.
        /// </summary>
        public ItemCollection<PicklistItemEntity> PickListItems { get; set; } = new ItemCollection<PicklistItemEntity>();
        #endregion
        /// <summary>
        /// The copy shares Id and scalar values and copies the dirty flag. It gets its own pick
        /// list of cloned items, so item edits on the copy do not reach the original.
        /// </summary>
        public FieldEntity Clone()
        {
            var copy = this.MemberwiseClone() as FieldEntity;
            copy.PickListItems = new ItemCollection<PicklistItemEntity>();
            foreach (var item in this.PickListItems)
            {
                copy.PickListItems.Add(item.Clone());
            }
            return copy;
        }
    }
}
