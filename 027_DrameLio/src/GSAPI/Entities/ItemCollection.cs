using System.Collections;
using System.Collections.Generic;

namespace DrameLio.GSAPI.Entities
{
    /// <summary>The entities of one relationship of an entity; IsLoaded tells whether the server sent them.</summary>
    public class ItemCollection<T> : IItemCollection, IEnumerable<T> where T : Item
    {
        private readonly List<T> _Items = new List<T>();

        public List<ItemIdentity> RemovedEntities { get; set; } = new List<ItemIdentity>();
        public bool IsLoaded { get; set; }
        public int Count => _Items.Count;
        public T this[int index] => _Items[index];

        public void Add(T entity)
        {
            _Items.Add(entity);
        }

        public void AddEntity(Item entity)
        {
            Add((T)entity);
        }

        /// <summary>Removes the entity here and remembers its id as removed.</summary>
        public void RemoveLocal(Item entity)
        {
            if (_Items.Remove((T)entity) && entity.Id != null)
                RemovedEntities.Add(entity.Id);
        }

        public IEnumerator<T> GetEnumerator() => _Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _Items.GetEnumerator();
    }
}
