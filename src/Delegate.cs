/*
 * Stores a target object and method name so a typed delegate can be rebuilt by reflection on
 * demand, plus an optional list of parameter types. Timer holds one and calls createDelegate when
 * it fires, and HttpRequest fills it with setDelegate.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace simpleWWW
{
	[System.Serializable]
	public class Delegate
	{
		[SerializeField]
		protected UnityEngine.Object 		_target						= null;
		[SerializeField]
		protected string			 		_method						= null;
		[SerializeField]
		private List<Type>					_parameters					= null;
		
		public UnityEngine.Object target
		{
			get { return _target; }
			set { _target = value; }
		}
		public string method
		{
			get { return _method; }
			set { _method = value; }
		}
		public List<Type> parameters
		{
			get { return _parameters; }
		}
		
		/// <summary>
		/// Binds the named instance method on _target as delegate type T. If no method on the
		/// target matches T's signature, System.Delegate.CreateDelegate throws instead of returning
		/// null.
		/// </summary>
		public T createDelegate<T>()
		{
			if (_target == null || string.IsNullOrEmpty(_method)) 
			{
				return default(T);
			}
			return (T)((object)System.Delegate.CreateDelegate(typeof(T), _target, _method));
		}
		
		public void setDelegate(UnityEngine.Object targetObject, string methodName)
		{
			_target = targetObject;
			_method = methodName;
		}
		
		/// <summary>
		/// Clears the recorded types first, then lets a subclass add them again through the virtual
		/// addMethodParamType hook.
		/// </summary>
		public void createMethodParamType()
		{
			clearMethodParamType();
			addMethodParamType();
		}
		
		virtual protected void addMethodParamType()
		{
			
		}
		
		public void clearMethodParamType()
		{
			if (_parameters == null) 
			{
				return;
			}
			_parameters.Clear();
		}
		
		public void addMethodParamType(System.Type type)
		{
			if (_parameters == null) 
			{
				_parameters = new List<Type>();
			}
			_parameters.Add(type);
		}
	}
}
