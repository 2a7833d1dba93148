// Stand-in for Unity's engine, not the engine: the objects of one shared scene, with only what src/ calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		private bool			_destroyed				= false;

		internal virtual bool alive
		{
			get { return !_destroyed; }
		}

		/// <summary>
		/// Returns the first match in creation order, inactive or not; Unity finds only active
		/// objects and promises no order.
		/// </summary>
		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject obj in GameObject.live)
			{
				foreach (MonoBehaviour component in obj.components)
				{
					if (type.IsInstanceOfType(component))
					{
						return component;
					}
				}
			}
			return null;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			// Nothing to do: the stand-in has no scenes to load.
		}

		/// <summary>
		/// Destroys at once in this stub, unlike Unity, whose Destroy waits until the end of the
		/// current frame.
		/// </summary>
		public static void Destroy(Object obj)
		{
			DestroyImmediate(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj != null)
			{
				obj.destroy();
			}
		}

		internal virtual void destroy()
		{
			_destroyed = true;
		}

		// As in the engine, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || !a.alive;
			bool bNull = (object)b == null || !b.alive;
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return base.Equals(other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	public class GameObject : Object
	{
		internal static readonly List<GameObject> live = new List<GameObject>();

		internal readonly List<MonoBehaviour> components = new List<MonoBehaviour>();
		private readonly Transform	_transform;

		public string name { get; set; }

		public Transform transform
		{
			get { return _transform; }
		}

		public GameObject(string name)
		{
			this.name = name;
			_transform = new Transform(this);
			live.Add(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type type in components)
			{
				addComponent(type);
			}
		}

		public T AddComponent<T>() where T : MonoBehaviour
		{
			return (T)addComponent(typeof(T));
		}

		private MonoBehaviour addComponent(Type type)
		{
			MonoBehaviour component = (MonoBehaviour)Activator.CreateInstance(type);
			component.gameObject = this;
			components.Add(component);
			component.send("Awake");
			return component;
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public T[] GetComponents<T>()
		{
			return components.OfType<T>().ToArray();
		}

		public T[] GetComponentsInChildren<T>()
		{
			List<T> list = new List<T>(GetComponents<T>());
			foreach (Transform child in _transform.children)
			{
				list.AddRange(child.gameObject.GetComponentsInChildren<T>());
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentsInChildren<T>().FirstOrDefault();
		}

		internal override void destroy()
		{
			base.destroy();
			live.Remove(this);
			_transform.parent = null;
			foreach (Transform child in _transform.children.ToArray())
			{
				child.gameObject.destroy();
			}
		}
	}

	public class Transform
	{
		internal readonly List<Transform> children = new List<Transform>();
		private readonly GameObject	_gameObject;
		private Transform		_parent					= null;

		internal Transform(GameObject gameObject)
		{
			_gameObject = gameObject;
		}

		public GameObject gameObject
		{
			get { return _gameObject; }
		}

		public Transform parent
		{
			get { return _parent; }
			set
			{
				if (_parent != null)
				{
					_parent.children.Remove(this);
				}
				_parent = value;
				if (value != null)
				{
					value.children.Add(this);
				}
			}
		}

		public Transform root
		{
			get { return _parent == null ? this : _parent.root; }
		}
	}
}
