// Stand-in for Unity's engine, not the engine: components, coroutines and the frame that drives them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Object
	{
		internal static readonly List<KeyValuePair<MonoBehaviour, IEnumerator>> coroutines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();

		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		internal override bool alive
		{
			get { return base.alive && gameObject.alive; }
		}

		public void StartCoroutine(IEnumerator routine)
		{
			if (routine.MoveNext())
			{
				coroutines.Add(new KeyValuePair<MonoBehaviour, IEnumerator>(this, routine));
			}
		}

		// Calls the engine message (Awake, Update) that the component's own class declares, private or not.
		internal void send(string message)
		{
			for (Type type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
			{
				MethodInfo method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (method != null)
				{
					method.Invoke(this, null);
					return;
				}
			}
		}

		internal override void destroy()
		{
			base.destroy();
			gameObject.components.Remove(this);
		}
	}

	public static class Engine
	{
		private static readonly Stopwatch	_clock			= Stopwatch.StartNew();
		private static double				_lastFrame		= 0;

		// Runs one frame: each live component's Update, then one step of each coroutine.
		public static void runFrame()
		{
			double now = _clock.Elapsed.TotalSeconds;
			Time.deltaTime = (float)(now - _lastFrame);
			_lastFrame = now;

			foreach (GameObject obj in GameObject.live.ToArray())
			{
				foreach (MonoBehaviour component in obj.components.ToArray())
				{
					if (component.alive)
					{
						component.send("Update");
					}
				}
			}
			foreach (KeyValuePair<MonoBehaviour, IEnumerator> routine in MonoBehaviour.coroutines.ToArray())
			{
				if (!routine.Key.alive || !routine.Value.MoveNext())
				{
					MonoBehaviour.coroutines.Remove(routine);
				}
			}
		}
	}
}
