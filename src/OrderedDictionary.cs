/*
 * Dictionary that keeps its entries in insertion order. It stores the pairs in a KeyedCollection,
 * which gives both keyed lookup and positional order, and most members run under one lock object.
 * Storing a new value for an existing key, or adding that key again, removes the old pair and
 * appends the new one, so the key moves to the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace WelbeBex.Xplat
{
public class OrderedDictionary<TKey, TValue> : IDictionary<TKey, TValue>
	where TValue : class
{
	public OrderedDictionary()
	{
	}

	public OrderedDictionary(IDictionary<TKey, TValue> dictionary)
	{
		foreach (var kv in dictionary)
			this[kv.Key] = kv.Value;
	}

	public TValue this[TKey key]
	{
		get
		{
			lock (locker) {
				// Throws KeyNotFoundException from the KeyedCollection when the key is absent;
				// TryGetValue does not throw in that case.
				return dictionary[key].Value;
			}
		}
		set
		{
			lock (locker) {
				// The lock is re-entrant, so TryGetValue can take it again here. The == check
				// compares references because TValue is only known to be a class, so storing the
				// same object leaves its position unchanged. For example, set a, then b, then a
				// new object for a, and the order becomes b, a.
				if (TryGetValue(key, out var oldValue)) {
					if (value == oldValue)
						return;
					dictionary.Remove(key);
				}
				dictionary.Add(new KeyValuePair<TKey, TValue>(key, value));
			}
		}
	}

	public int Count {
		get { lock (locker) return dictionary.Count; }
	}

	public bool IsReadOnly {
		get { return false; }
	}

	public ICollection<TKey> Keys {
		get {
			lock (locker) {
				// The list is built under the lock, so the caller gets an ordered copy that later
				// changes don't affect.
				List<TKey> keys = new List<TKey>();
				foreach (var item in dictionary)
					keys.Add(item.Key);
				return keys;
			}
		}
	}

	public ICollection<TValue> Values {
		get {
			lock (locker) {
				List<TValue> values = new List<TValue>();
				foreach (var item in dictionary)
					values.Add(item.Value);
				return values;
			}
		}
	}

	public void Add(TKey key, TValue value)
	{
		Add(new KeyValuePair<TKey, TValue>(key, value));
	}

	public void Add(KeyValuePair<TKey, TValue> item)
	{
		lock (locker) {
			// Removing first means a repeated key replaces the old pair and moves to the end,
			// instead of KeyedCollection.Add throwing on a duplicate key.
			dictionary.Remove(item.Key);
			dictionary.Add(item);
		}
	}

	public bool Remove(TKey key)
	{
		lock (locker) {
			return dictionary.Remove(key);
		}
	}

	public void Clear()
	{
		lock (locker) {
			dictionary.Clear();
		}
	}

	public bool Contains(KeyValuePair<TKey, TValue> item)
	{
		return ContainsKey(item.Key);
	}

	public bool ContainsKey(TKey key)
	{
		lock (locker) {
			return dictionary.Contains(key);
		}
	}

	public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
	{
		lock (locker) {
			dictionary.CopyTo(array, arrayIndex);
		}
	}

	public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
	{
		return dictionary.GetEnumerator();
	}

	public bool Remove(KeyValuePair<TKey, TValue> item)
	{
		return Remove(item.Key);
	}

	public bool TryGetValue(TKey key, out TValue value)
	{
		lock (locker) {
			if (dictionary.Contains(key)) {
				value = dictionary[key].Value;
				return true;
			}
			value = default;
			return false;
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return dictionary.GetEnumerator();
	}

	private class BackingDictionary<TKey2, TValue2> : KeyedCollection<TKey2, KeyValuePair<TKey2, TValue2>>
		where TValue2 : class
	{
		protected override TKey2 GetKeyForItem(KeyValuePair<TKey2, TValue2> item)
		{
			return item.Key;
		}
	}

	private readonly BackingDictionary<TKey, TValue> dictionary
		= new BackingDictionary<TKey, TValue>();
	private readonly object locker = new object();
}
}
