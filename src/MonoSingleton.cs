/*
 * Lazily provides one instance of T per type. The getter either uses an existing scene object,
 * calling Init on it, or creates a new GameObject carrying T. Adding T that way triggers Awake,
 * which stores the instance and calls Init before the getter assigns it, so the getter skips Init
 * on that path.
 */
using UnityEngine;

namespace simpleWWW 
{
	public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>  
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
						Debug.Log("No instance of " + typeof(T).ToString() + ", a temporary one is created.");  
						
						_instance = new GameObject("[Singleton]" + typeof(T).ToString(), typeof(T)).GetComponent<T>();  
						DontDestroyOnLoad (_instance);
						
						if (_instance == null)  
						{   
							Debug.LogError("Problem during the creation of " + typeof(T).ToString());
						}  
					}  
					else
					{
						_instance.Init();  
					}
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
