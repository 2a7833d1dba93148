/*
 * Looks up a named HTTP object in the singleton and returns it as SimpleHttp, logging and
 * returning null if absent.
 */
using UnityEngine;
using simple;

namespace simpleWWW
{
	public class SimpleHttpApp : HttpAppSingleton<SimpleHttpApp>
	{
		public static SimpleHttp getHttp(string name)
		{
			HttpSvrBase http = instance.getInstance(name);
			if (http == null)
			{
				Debug.LogError("Not found http object. ("+name+")");
				return null;
			}
			return (SimpleHttp)http;
		}
	}
}
