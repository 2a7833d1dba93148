/*
 * Hashtable with typed reads, writes that ignore nulls, a recursive copy and a log dump.
 */
using UnityEngine;
using System;
using System.Collections;

namespace simpleWWW
{
	public class sHashtable : Hashtable
	{
		public T get<T>(string key)
		{
			T retValue = default(T);
			if (key == null || !this.ContainsKey(key)) 
			{
				return retValue;
			}
			
			// Chooses by the stored value's type code. Plain objects are cast directly, null and
			// DBNull give default(T), and primitives and strings go through Convert.ChangeType.
			// For example, a stored int 5 read as float gives 5f, while "abc" read as int throws.
			TypeCode keyTypeCode = Convert.GetTypeCode(this[key]);
			switch (keyTypeCode) 
			{
			case TypeCode.Object:
				retValue = (T)this[key];
				break;
			case TypeCode.Empty:
				break;
			case TypeCode.DBNull:
				break;
			default:
				retValue = (T)Convert.ChangeType(this[key], Type.GetTypeCode(typeof(T)));
				break;
			}
			return retValue;
		}
		
		/// <summary>
		/// add and set behave the same way: a null key or value is ignored and an existing key is
		/// overwritten.
		/// </summary>
		public void add(object k, object v)
		{
			if (k == null || v == null) 
			{
				return;
			}
			if (this.ContainsKey(k)) 
			{
				this[k] = v;
				return;
			}
			this.Add(k, v);
		}
		
		public void set(object k, object v)
		{
			if (k == null || v == null) 
			{
				return;
			}
			if (!this.ContainsKey(k)) 
			{
				this.Add(k, v);
				return;
			}
			this[k] = v;
		}
		
		public void deepCopy(out sHashtable dst)
		{
			dst = new sHashtable();
			foreach (DictionaryEntry kv in this)
			{
				dst[kv.Key] = copyValue(kv.Value);
			}
		}
		
		/// <summary>
		/// Nested sHashtables are copied recursively. Other ICloneable values are cloned, and the
		/// elements of writable lists and dictionaries are then copied the same way. Values that
		/// are not cloneable are shared.
		/// </summary>
		private static object copyValue(object value)
		{
			sHashtable table = value as sHashtable;
			if (table != null) 
			{
				sHashtable copy;
				table.deepCopy(out copy);
				return copy;
			}
			ICloneable cloneable = value as ICloneable;
			if (cloneable != null) 
			{
				object copy = cloneable.Clone();
				IList list = copy as IList;
				if (list != null && !list.IsReadOnly)
				{
					for (int i = 0; i < list.Count; i++)
					{
						list[i] = copyValue(list[i]);
					}
				}
				IDictionary dictionary = copy as IDictionary;
				if (dictionary != null && !dictionary.IsReadOnly)
				{
					// The keys are copied into a snapshot first, because assigning through the
					// dictionary while enumerating its Keys would invalidate the enumerator.
					foreach (object key in new ArrayList(dictionary.Keys))
					{
						dictionary[key] = copyValue(dictionary[key]);
					}
				}
				return copy;
			}
			return value;
		}
		
		public void printTable(string message)
		{
			string value = "";
			if (!string.IsNullOrEmpty(message)) 
			{
				value = value + string.Format("[{0}]", message);
			}
			// The output looks like "[msg]a=1,b=2," in the table's enumeration order.
			foreach (DictionaryEntry kv in this)
			{
				value = value + string.Format("{0}={1},", kv.Key, kv.Value);
			}
			Debug.Log(value);
		}
	}
}
