/*
 * Gives an HttpApp subclass one static instance, and whichever runs first, Awake or the instance
 * getter, stores it and calls Init. The getter only looks for an existing object in the scene. If
 * there is none, it logs an error and returns null. Only an object found this way is marked
 * DontDestroyOnLoad.
 */
using UnityEngine;

namespace simpleWWW 
{
	public abstract class HttpAppSingleton<T> : HttpApp where T : HttpAppSingleton<T>  
    {  
		private static T _instance = null;  

		public static T instance  
		{  
			get  
			{  
				if (_instance == null)  
				{  
					_instance = FindObjectOfType(typeof(T)) as T;  
					
					if (_instance == null)  
					{  
						Debug.LogError("Problem during the creation of " + typeof(T).ToString());

						return null;  
					}  
					DontDestroyOnLoad (_instance);
					_instance.Init();  
				}  
				return _instance;  
			}  
		}  

		private void Awake()  
		{  
			if (_instance == null)  
			{  
				_instance = this as T;  
				_instance.Init();  
			}  
		}  

		/// Make sure the instance isn't referenced anymore when the user quit, just in case.  
		private void OnApplicationQuit()  
		{  
			_instance = null; 
		}  

		public virtual void Init() {}  
	}  
}
