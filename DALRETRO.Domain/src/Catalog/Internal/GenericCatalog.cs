/*
 * Exposes a Guid-keyed dictionary of entities through the standard IDictionary members and a few
 * lookup helpers, each of which forwards to the dictionary passed to the constructor. Because that
 * dictionary is stored by reference, the caller and the catalog see the same entries. Derived
 * catalogs build their searches and orderings on GetAll.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Models;

namespace DALRETRO.Domain.Catalog.Internal
{
    public class GenericCatalog<T> : IDictionary<Guid, T>, IGenericCatalog<T>
        where T : EntityBase
    {
        /// <summary>
        /// This is the caller's dictionary itself, not a copy, and every member reads and writes it
        /// directly.
        /// </summary>
        protected readonly Dictionary<Guid, T> Dict;
        private readonly bool isReadOnly;

        public GenericCatalog(Dictionary<Guid, T> dict)
        {
            Dict = dict;

            isReadOnly = true;
        }

        public IEnumerator<KeyValuePair<Guid, T>> GetEnumerator()
        {
            return Dict.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(KeyValuePair<Guid, T> item)
        {
            Dict.Add(item.Key, item.Value);
        }

        public void Clear()
        {
            Dict.Clear();
        }

        public bool Contains(KeyValuePair<Guid, T> item)
        {
            // Matches only when the key exists and its stored value equals item.Value.
            return Dict.Contains(item);
        }

        public void CopyTo(KeyValuePair<Guid, T>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<Guid, T>>)Dict).CopyTo(array, arrayIndex);
        }

        public bool Remove(KeyValuePair<Guid, T> item)
        {
            // Removes by key alone and does not compare the value carried in item.
            return Dict.Remove(item.Key);
        }

        public int Count => Dict.Count;

        public bool IsReadOnly => isReadOnly;

        public bool ContainsKey(Guid key)
        {
            return Dict.ContainsKey(key);
        }

        public void Add(Guid key, T value)
        {
            Dict.Add(key, value);
        }

        public bool Remove(Guid key)
        {
            return Dict.Remove(key);
        }

        public bool TryGetValue(Guid key, out T value)
        {
            return Dict.TryGetValue(key, out value);
        }

        public T this[Guid key]
        {
            get => Dict[key];
            set => Dict[key] = value;
        }

        public ICollection<Guid> Keys => Dict.Keys;

        public ICollection<T> Values => Dict.Values;

        /// <summary>
        /// A null or Guid.Empty id returns null. Any other id that is absent from the dictionary
        /// throws KeyNotFoundException, as the overload below does.
        /// </summary>
        public virtual T GetById(Guid? id)
        {
            return id != null && id != Guid.Empty ? Dict[(Guid)id] : null;
        }

        public virtual T GetById(Guid id)
        {
            return Dict[id];
        }

        /// <summary>
        /// Builds a fresh list on each call, so callers may sort or filter it without changing the
        /// catalog.
        /// </summary>
        public virtual List<T> GetAll()
        {
            return Dict.Values.ToList();
        }

        /// <summary>
        /// Applies no ordering. Derived catalogs hide this method with their own sorted versions.
        /// </summary>
        public virtual List<T> GetAllOrdered()
        {
            return GetAll();
        }
    }
}
