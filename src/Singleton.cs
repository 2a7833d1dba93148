using System;

namespace simpleWWW
{
	/// <summary>
	/// Holds one T, created by Activator when Singleton&lt;T&gt; is first initialized.
	/// </summary>
	public class Singleton<T> where T : class, new()
	{
		public Singleton ()
		{
		}
		
		public static readonly T instance = System.Activator.CreateInstance<T>();
	}
}
