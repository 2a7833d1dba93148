/*
 * Shared enums and helpers for building requests. makeParams turns key/data pairs into an escaped
 * query string, and makeUrl appends that string after "?". makeErrorMessage and methodString turn
 * enum values into text. HttpRequest uses these to build GET URLs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

namespace simpleWWW
{
	public class HttpConstans
	{
		public enum eMethod
		{
			GET							= 0,
			POST						= 1,
		}

		public enum eHttpReturnType
		{
			STRING						= 0,
			JSON						= 1,
			TEXTURE						= 2,
		}
		
		public enum eHttpError
		{
			NONE						= 0,
			SUCCESS						= 1,
			FAIL						= 2,
			TIME_OUT					= 3,
			INVALID						= 4,
		}
		
		public const string					KEY_ERROR_MSG				= "msg";
		
		[System.Serializable]
		public class HttpParam
		{
			[SerializeField]
			private string				_key						= null;
			[SerializeField]
			private string				_data						= null;
			
			public string key
			{
				get { return _key; }
				set { _key = value; }
			}
			
			public string data
			{
				get { return _data; }
				set { _data = value; }
			}			
		}
		
		/// <summary>
		/// Puts the bracketed error name in front of the message, so FAIL with "timeout" gives
		/// "[FAIL]timeout". A value outside the enum leaves only the message.
		/// </summary>
		public static string makeErrorMessage(eHttpError error, string message)
		{
			string err = "";
			switch(error)
			{
			case eHttpError.NONE						:	err = "[NONE]";		break;
			case eHttpError.SUCCESS						:	err = "[SUCCESS]";	break;
			case eHttpError.FAIL						:	err = "[FAIL]";		break;
			case eHttpError.TIME_OUT					:	err = "[TIME_OUT]";	break;
			case eHttpError.INVALID						:	err = "[INVALID]";	break;
			}
			return err + message;
		}
		
		public static string makeParams(List<HttpParam> parameters)
		{
			if (parameters == null || parameters.Count <= 0) 
			{
				return "";
			}
			StringBuilder builder = new StringBuilder();			
			foreach (HttpParam p in parameters)
			{
				// Pairs with an empty key or empty data are dropped, so a non-empty list can still
				// produce "".
				if (string.IsNullOrEmpty(p.key) || string.IsNullOrEmpty(p.data)) 
				{
					continue;
				}
				
				// The "&" separator goes only between kept pairs. For example, {a:"x
				// y"},{b:""},{c:"1"} gives "a=x%20y&c=1", because EscapeDataString encodes the
				// space.
				if (builder.Length > 0) 
				{
					builder.Append("&");
				}
				builder.Append(System.Uri.EscapeDataString(p.key));
				builder.Append("=");
				builder.Append(System.Uri.EscapeDataString(p.data));
			}
			return builder.ToString();			
		}
		
		public static string makeUrl(string url, List<HttpParam> parameters)
		{
			string param = makeParams(parameters);
			// With no usable pairs the URL comes back unchanged, with no trailing "?".
			if (string.IsNullOrEmpty(param)) 
			{
				return url;
			}
			return string.Format("{0}?{1}", url, param);
		}
		
		public static string makeUrl(string url, string parameters)
		{
			if (string.IsNullOrEmpty(parameters)) 
			{
				return url;
			}
			return string.Format("{0}?{1}", url, parameters);
		}	
		
		public static string methodString(eMethod method)
		{
			if (method == eMethod.POST) 
			{
				return "POST";
			}
			return "GET";
		}
	}
}
