using System;

namespace DrameLio.GSAPI.Entities
{
    /// <summary>
    /// Base for tracked entities. Setters raise the dirty flag, and only MarkAsClean lowers it.
    /// </summary>
    public abstract class Item
    {
        #region "Id"

        private ItemIdentity _id;
        public ItemIdentity Id
        {
            get => _id;
            set
            {
                // The first assignment from null never marks the item dirty. Later ones do when
                // the identity differs, including a change to null, and the flag then stays set.
                _isDirty = _isDirty || (_id != null && !_id.Equals(value));
                _id = value;
            }
        }
        #endregion

        #region "IsDirty"

        private bool _isDirty;
        public bool IsDirty => _isDirty;
        public void MarkAsDirty()
        {
            _isDirty = true;
        }
        public void MarkAsClean()
        {
            _isDirty = false;
        }

        #endregion
        public bool Equals(Item other)
        {
            if (other == null)
                return false;
            if (other == this)
                return true;
            // Items without an Id are equal only to themselves by reference.
            if ((Id == null) || (other.Id == null))
                return false;
            Type thisType = GetType();
            Type otherType = other.GetType();
            // The same id in two different subclasses is not equal.
            return (thisType == otherType && Id.Equals(other.Id));
        }

        public override bool Equals(object obj)
        {
            return (obj is Item other && Equals(other));
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
    /// <summary>
    /// Holds an int or a Guid. Other accepted input types are converted to one of these.
    /// </summary>
    public class ItemIdentity
    {
        private object _value;
        public object Value => _value;
        public int IntValue
        {
            // The getter throws InvalidCastException when the value is a Guid.
            get => (int)_value;
            set => _value = value;
        }

        public ItemIdentity(object value)
        {
            switch (value)
            {
                case int _:
                case Guid _:
                    _value = value;
                    break;
                case decimal _:
                    // Convert.ToInt32 throws OverflowException outside the int range and rounds
                    // decimals to even, so 2.5m becomes 2.
                    _value = Convert.ToInt32(value);
                    break;
                case long _:
                    _value = Convert.ToInt32(value);
                    break;
                case string valueString:
                    // Throws FormatException on a malformed string. The byte[] case needs exactly
                    // 16 bytes.
                    _value = new Guid(valueString);
                    break;
                case byte[] bytes:
                    _value = new Guid(bytes);
                    break;
                default:
                    throw new InvalidOperationException(string.Format("id type '{0}' not supported", value != null ? value.GetType().ToString() : "NULL"));
            }
        }

        public override string ToString()
        {
            if (Value != null)
            {
                if (Value is int)
                {
                    return Value.ToString();
                }
                else
                {
                    // Guids are quoted and ints are not: 5 gives 5, while a Guid gives its text in
                    // single quotes.
                    return "'" + Value.ToString() + "'";
                }
            }
            else
            {
                return null;
            }
        }
        public bool Equals(ItemIdentity other)
        {
            if (other == null)
            {
                return false;
            }
            else
            {
                if (other.Value == null && Value == null)
                {
                    return true;
                }
                if ((other.Value != null && Value == null) || (other.Value == null && Value != null))
                {
                    return false;
                }
                // Compares the boxed values, so an int and a Guid are never equal.
                return Value.Equals(other.Value);
            }
        }

    }

}
