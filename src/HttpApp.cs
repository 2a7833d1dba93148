/*
 * Finds request components by name. getInstance searches the given GameObject and its children for
 * components of type T and returns the first whose uniqueName equals the name. It returns null
 * when nothing matches or the inputs are empty.
 */
using UnityEngine;

namespace simpleWWW
{
	public class HttpApp : MonoBehaviour
	{
		public float timeOut
		{
			get { return _timeOut; }
			set { _timeOut = value; }
		}		
		
		public HttpSvrBase getInstance(string name)
		{
			return getInstance<HttpSvrBase>(name);
		}
		
		public T getInstance<T>(string name) where T : HttpSvrBase
		{
			return getInstance<T>(gameObject, name);
		}

		public  T getInstance<T>(GameObject obj, string name) where T : HttpSvrBase
		{
			if (obj == null || string.IsNullOrEmpty(name)) 
			{
				return default(T);
			}
			
			// GetComponentsInChildren includes obj itself, and when two components share a name
			// the earlier one wins.
			T[] list = obj.GetComponentsInChildren<T>();
			if (list == null || list.Length <= 0) 
			{
				return default(T);
			}
			
			if (string.IsNullOrEmpty(name)) 
			{
				return default(T);
			}
			for (int i = 0; i < list.Length; i++) 
			{
				if (name.Equals(list[i].uniqueName)) 
				{
					return list[i];
				}
			}
			return default(T);
		}
		
		protected float			_timeOut		= 30;
	}
}
