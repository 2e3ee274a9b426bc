/*
 * Stores HTTP headers as one string value per name in a dictionary that ignores case, so
 * "content-type" and "Content-Type" are the same entry. The public indexer and Put overwrite,
 * while the explicit IDictionary Add methods throw on a name already present. The public getter
 * returns null for a missing name, whereas the explicit IDictionary indexer throws
 * KeyNotFoundException. Null values are rejected only through the public indexer and Put.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace WelbeBex.Xplat.HTTP
{
	public class HTTPHeaderCollection : IDictionary<string, string>
	{
		private Dictionary<string, string> map = new Dictionary<string, string> (StringComparer.OrdinalIgnoreCase);

		public int Count => map.Count;
		public ICollection<string> Names => map.Keys;
		public ICollection<string> Values => map.Values;
		public bool IsEmpty => map.Count == 0;
		
		public string this[string name] {
			get {
				// A missing name leaves retval null, which is what the getter returns.
				string retval = null;
				map.TryGetValue (name, out retval);
				return retval;
			}
			set {
				if (value == null) throw new ArgumentNullException ("value");
				map [name] = value;
			}
		}
		public void Put (string name, string value)
		{
			this [name] = value;
		}
		public void Remove (string name)
		{
			map.Remove (name);
		}
		public void Clear ()
		{
			map.Clear ();
		}
		public bool Contains (string name)
		{
			return map.ContainsKey (name);
		}

		ICollection<string> IDictionary<string, string>.Keys => map.Keys;

		string IDictionary<string, string>.this [string key] { get => map [key]; set => map [key] = value; }
		int ICollection<KeyValuePair<string, string>>.Count => map.Count;
		bool ICollection<KeyValuePair<string, string>>.IsReadOnly => false;

		bool IDictionary<string, string>.ContainsKey (string key)
		{
			return map.ContainsKey (key);
		}

		void ICollection<KeyValuePair<string, string>>.Add (KeyValuePair<string, string> item)
		{
			map.Add (item.Key, item.Value);
		}

		void IDictionary<string, string>.Add (string key, string value)
		{
			map.Add (key, value);
		}

		void ICollection<KeyValuePair<string, string>>.Clear ()
		{
			map.Clear ();
		}

		/// <summary>
		/// The name is matched ignoring case, but the value must be equal as well.
		/// </summary>
		bool ICollection<KeyValuePair<string, string>>.Contains (KeyValuePair<string, string> item)
		{
			return map.Contains (item);
		}

		void ICollection<KeyValuePair<string, string>>.CopyTo (KeyValuePair<string, string> [] array, int arrayIndex)
		{
			((ICollection<KeyValuePair<string, string>>) map).CopyTo (array, arrayIndex);
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return ((IEnumerable) map).GetEnumerator ();
		}

		IEnumerator<KeyValuePair<string, string>> IEnumerable<KeyValuePair<string, string>>.GetEnumerator ()
		{
			return map.GetEnumerator ();
		}

		/// <summary>
		/// Removes by name alone, even when the stored value differs from item.Value.
		/// </summary>
		bool ICollection<KeyValuePair<string, string>>.Remove (KeyValuePair<string, string> item)
		{
			return map.Remove (item.Key);
		}

		bool IDictionary<string, string>.Remove (string key)
		{
			return map.Remove (key);
		}

		bool IDictionary<string, string>.TryGetValue (string key, out string value)
		{
			return map.TryGetValue (key, out value);
		}
	}
}
