/*
 * Wraps an ObservableCollection so that each member runs under one reader-writer lock: reads share
 * the read lock and changes take the write lock. Change notifications come straight from the inner
 * collection, so handlers run synchronously on the changing thread while the write lock is held,
 * and other threads wait until they return. Enumeration works on a copy taken under the read lock.
 * Each member locks separately, so a caller's Contains followed by Add is not one atomic step.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System;
using System.Collections;

namespace Evvivio.Common;

public sealed class ThreadSafeObservableCollection<T> : IList<T>, IReadOnlyList<T>, IList, INotifyCollectionChanged, INotifyPropertyChanged
{
    private readonly ObservableCollection<T> _items;
    /// <summary>
    /// Recursion is required because members call each other while holding the lock, as IList.Add
    /// calls Add and Count under the write lock, and because handlers may read the collection
    /// during a change.
    /// </summary>
    private readonly ReaderWriterLockSlim _rwLock = new(LockRecursionPolicy.SupportsRecursion);

    #region Interface Methods

    public ThreadSafeObservableCollection()
    {
        _items = new();
    }

    public ThreadSafeObservableCollection(IEnumerable<T> collection)
    {
        // The inner collection copies the items, so later changes to the source do not show here.
        _items = new(collection ?? throw new ArgumentNullException(nameof(collection)));
    }

    #region IList

    int IList.Add(object value)
    {
        // The write lock spans the add and the count, so no other writer moves the item between them.
        _rwLock.EnterWriteLock();
        try
        {
            // The cast throws InvalidCastException for a value of another type.
            Add((T)value);
            return Count - 1;
        }
        finally
        {
            _rwLock.ExitWriteLock();
        }
    }

    void IList.Remove(object value) => Remove((T)value);

    void IList.Insert(int index, object value) => Insert(index, (T)value);

    int IList.IndexOf(object value) => IndexOf((T)value);

    bool IList.Contains(object value) => Contains((T)value);

    #endregion

    #region ICollection

    void ICollection.CopyTo(Array array, int index)
    {
        // Typed arrays go through the list's own CopyTo; any other array must be object[], or the
        // cast throws InvalidCastException.
        if (array is T[] typedArray)
            CopyTo(typedArray, index);
        else
        {
            _rwLock.EnterReadLock();
            try
            {
                var actualArray = (object[])array;
                foreach (var item in _items)
                    actualArray[index++] = item;
            }
            finally
            {
                _rwLock.ExitReadLock();
            }
        }
    }

    #endregion

    #region Custom Interface Declarations

    public event NotifyCollectionChangedEventHandler CollectionChanged
    {
        // Handlers attach to the inner collection, so the sender they receive is that collection,
        // not this wrapper.
        add => _items.CollectionChanged += value;
        remove => _items.CollectionChanged -= value;
    }

    public event PropertyChangedEventHandler PropertyChanged
    {
        add => ((INotifyPropertyChanged)_items).PropertyChanged += value;
        remove => ((INotifyPropertyChanged)_items).PropertyChanged -= value;
    }

    #endregion

    #region Custom Methods

    public void Add(T item)
    {
        _rwLock.EnterWriteLock();
        try
        {
            _items.Add(item);
        }
        finally
        {
            _rwLock.ExitWriteLock();
        }
    }

    public bool Remove(T item)
    {
        _rwLock.EnterWriteLock();
        try
        {
            return _items.Remove(item);
        }
        finally
        {
            _rwLock.ExitWriteLock();
        }
    }

    public void Insert(int index, T item)
    {
        _rwLock.EnterWriteLock();
        try
        {
            _items.Insert(index, item);
        }
        finally
        {
            _rwLock.ExitWriteLock();
        }
    }

    public void RemoveAt(int index)
    {
        _rwLock.EnterWriteLock();
        try
        {
            _items.RemoveAt(index);
        }
        finally
        {
            _rwLock.ExitWriteLock();
        }
    }

    public void Clear()
    {
        _rwLock.EnterWriteLock();
        try
        {
            _items.Clear();
        }
        finally
        {
            _rwLock.ExitWriteLock();
        }
    }

    public int IndexOf(T item)
    {
        _rwLock.EnterReadLock();
        try
        {
            return _items.IndexOf(item);
        }
        finally
        {
            _rwLock.ExitReadLock();
        }
    }

    public bool Contains(T item)
    {
        _rwLock.EnterReadLock();
        try
        {
            return _items.Contains(item);
        }
        finally
        {
            _rwLock.ExitReadLock();
        }
    }

    public T this[int index]
    {
        get
        {
            _rwLock.EnterReadLock();
            try
            {
                return _items[index];
            }
            finally
            {
                _rwLock.ExitReadLock();
            }
        }
        set
        {
            _rwLock.EnterWriteLock();
            try
            {
                // Replacing an item raises a Replace notification while the write lock is still
                // held.
                _items[index] = value;
            }
            finally
            {
                _rwLock.ExitWriteLock();
            }
        }
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
        _rwLock.EnterReadLock();
        try
        {
            _items.CopyTo(array, arrayIndex);
        }
        finally
        {
            _rwLock.ExitReadLock();
        }
    }

    /// <summary>
    /// The value can be stale once returned, because the lock is released on return; an index of
    /// Count - 1 may no longer exist when it is used.
    /// </summary>
    public int Count
    {
        get
        {
            _rwLock.EnterReadLock();
            try
            {
                return _items.Count;
            }
            finally
            {
                _rwLock.ExitReadLock();
            }
        }
    }

    public IEnumerator<T> GetEnumerator()
    {
        _rwLock.EnterReadLock();
        try
        {
            // The copy lets callers enumerate without holding the lock and keeps the enumerator
            // valid while the collection changes; changes made after this call do not appear.
            return new List<T>(_items).GetEnumerator();
        }
        finally
        {
            _rwLock.ExitReadLock();
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    #endregion

    #endregion

    #region Explicit List Members

    bool ICollection<T>.IsReadOnly => ((ICollection<T>)_items).IsReadOnly;

    bool ICollection.IsSynchronized => ((ICollection)_items).IsSynchronized;

    /// <summary>
    /// This SyncRoot belongs to the inner collection and is unrelated to the reader-writer lock, so
    /// locking it does not block this class's members.
    /// </summary>
    object ICollection.SyncRoot => ((ICollection)_items).SyncRoot;

    bool IList.IsFixedSize => ((IList)_items).IsFixedSize;

    bool IList.IsReadOnly => ((IList)_items).IsReadOnly;

    object IList.this[int index]
    {
        get { return this[index]; }
        set { this[index] = (T)value; }
    }

    #endregion
}
