/*
 * Lists public instance methods that could serve as callbacks. A method qualifies when its return
 * type and parameter types exactly match the requested ones and isDefaultMethod does not filter
 * its name. One overload returns target/name pairs for every MonoBehaviour on a GameObject. The
 * other returns the names for one object, with "None" first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System;

namespace simpleWWW
{
	public class MethodList
	{
		public const string UN_USE = "None";

		public class Method
		{
			private MonoBehaviour	_target;
			private string			_name;
			
			public MonoBehaviour target
			{ 
				get { return _target; }
				set { _target = value; }
			}
			
			public string name
			{
				get { return _name; }
				set { _name = value; }
			}			
		}
		
		public static List<Method> getMethodList(GameObject target, Type returnType, List<Type> parameters)
		{
			MonoBehaviour[] behaviours = target.GetComponents<MonoBehaviour>();
			
			List<Method> list = new List<Method>();
			for (int i = 0; i < behaviours.Length; i++) 
			{
				MonoBehaviour behaviour = behaviours[i];
				
				if (behaviour == null) 
				{ 
					continue; 
				}
				
				// GetMethods also returns public methods inherited from base classes, and
				// isDefaultMethod strips the inherited MonoBehaviour ones.
				MethodInfo[] infos = behaviour.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance);
				
				foreach (MethodInfo method in infos)
				{	
					if (method.ReturnType != returnType || isDefaultMethod(method.Name))
					{
						continue;
					}
					
					ParameterInfo[] paramInfos = method.GetParameters();
					if (!equalParameters(parameters, paramInfos)) continue;
					Method info = new Method();
					info.target =behaviour;
					info.name = method.Name;
					list.Add(info);
				}
			}
			return list;
		}
		
		public static string[] getMethodList(UnityEngine.Object target, Type returnType, List<Type> parameters)
		{
			if (target == null) 
			{
				return null;
			}
			// The names are built as comma-separated text and then split. For example, matches Foo
			// and Bar give "None,Foo,Bar,", which becomes ["None","Foo","Bar"] once the trailing
			// comma is cut.
			string list = UN_USE + ",";
			MethodInfo[] infos = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance);
			
			foreach (MethodInfo method in infos)
			{
				if (method.ReturnType != returnType || isDefaultMethod(method.Name))
				{
					continue;
				}
				
				ParameterInfo[] paramInfos = method.GetParameters();
				if (!equalParameters(parameters, paramInfos)) 
				{
					continue;
				}
				list = list + method.Name + ",";
			}
			if (string.IsNullOrEmpty(list)) 
			{
				return null;
			}
			list = list.Substring(0, list.Length - 1);
			return list.Split(',');
		}
		
		/// <summary>
		/// Null counts as an empty list on either side. Otherwise the types must match in order and
		/// exactly, so a derived or by-ref parameter type does not count as a match.
		/// </summary>
		private static bool equalParameters(List<Type> par1, ParameterInfo[] par2)
		{
			if (par1 == null && par2 == null) 
			{
				return true;
			}
			if (par1 == null) 
			{
				if (par2.Length == 0) 
				{
					return true;
				}
				return false;
			}
			if (par2 == null) 
			{
				if (par1.Count == 0) 
				{
					return true;
				}
				return false;
			}
			
			if (par1.Count == 0 && par2.Length == 0)
			{
				return true;
			}
			if (par1.Count != par2.Length)
			{
				return false;
			}
			for (int i = 0; i < par1.Count; i++) 
			{
				if (par1[i] != par2[i].ParameterType) 
				{
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Filters inherited MonoBehaviour messaging and coroutine methods, plus property setters.
		/// Property getters ("get_") are not filtered, so they can appear when the return type
		/// matches and the parameter list is empty.
		/// </summary>
		private static bool isDefaultMethod(string name)
		{
			if (name == "Invoke")
			{
				return true;
			}
			if (name == "InvokeRepeating")
			{
				return true;
			}
			if (name == "CancelInvoke")
			{
				return true;
			}
			if (name == "StopCoroutine")
			{
				return true;
			}
			if (name == "StopAllCoroutines")
			{
				return true;
			}
			if (name == "BroadcastMessage")
			{
				return true;
			}
			if (name.StartsWith("SendMessage"))
			{
				return true;
			}
			if (name.StartsWith("set_"))
			{
				return true;
			}
			return false;
		}
	}
}
