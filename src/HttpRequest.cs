/*
 * Sends one HTTP request per GameObject. Callers fill in parameters, files, method and URL parts,
 * subscribe to eSuccess or eFail, then call request. GET or POST starts a WWW and the
 * WaitForRequest coroutine, which polls until the request is done, fails or times out and hands
 * the outcome to requestResult. requestResult raises the event and then destroys the GameObject,
 * except in the editor when auto-detach is off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace simpleWWW
{
	public class HttpRequest : MonoBehaviour
	{
		public delegate void onSuccess(object data);
		public delegate void onFail(HttpConstans.eHttpError error, string message);
		
		public event onSuccess eSuccess;
		public event onFail eFail;
		
		[SerializeField]
		List<HttpConstans.HttpParam>	_parameters					= new List<HttpConstans.HttpParam>();
		
		[SerializeField]
		List<HttpConstans.HttpParam>	_files						= new List<HttpConstans.HttpParam>();
		
		[SerializeField]
		HttpConstans.eMethod			_method;
		
		[SerializeField]
		string							_mainUrl;
		
		[SerializeField]
		string							_subUrl;
		
		[SerializeField]
		float							_timeOut					= 30f;
		
		public List<HttpConstans.HttpParam> parameters
		{ 
			get { return _parameters; }
		}
		public List<HttpConstans.HttpParam> files
		{ 
			get { return _files; }
		}		
		
		public float timeOut
		{ 
			get { return _timeOut; }
			set { _timeOut = value; }
		}
		
		public HttpConstans.eMethod method
		{
			get { return _method; }
			set { _method = value; }
		}

		public string mainUrl
		{
			get { return _mainUrl; }
			set { _mainUrl = value; }
		}		
		public string subUrl
		{
			get { return _subUrl; }
			set { _subUrl = value; }
		}
		
		[SerializeField]
		private bool					_useDebug					= true;
		
		/// <summary>
		/// Only read in the editor, and set through attachHttpObject.
		/// </summary>
		private bool					_autoDetach					= false;
		private float					_autoDetachTime				= 60f;
		
		//wait time
		public float					_waitTime					= 0;	
		/// <summary>
		/// requestResult writes these three only when _useDebug is true, so they keep the last
		/// outcome for inspection.
		/// </summary>
		public HttpConstans.eHttpError	_errorCode					= HttpConstans.eHttpError.NONE;		
		public string					_errorMsg					= null;		
		public string					_responseData				= null;		
		public bool useDebug
		{
			get { return _useDebug; }
			set { _useDebug = value; }
		}
		
		private void Update()
		{			
		}
		
		public string getRequestUrl()
		{
			if (string.IsNullOrEmpty(_subUrl)) 
			{
				return _mainUrl;
			}
			return _mainUrl + _subUrl;
		}
		
		public string getParamValue(string k)
		{
			if (string.IsNullOrEmpty(k)) 
			{
				return null;
			}
			foreach(HttpConstans.HttpParam p in _parameters)
			{
				if (k.Equals(p.key)) 
				{
					return p.data;
				}
			}
			return null;
		}		
		
		/// <summary>
		/// An existing key has its data replaced rather than getting a second entry. An empty key
		/// or value is rejected with false.
		/// </summary>
		public bool addParams(string k, string v)
		{
			if (string.IsNullOrEmpty(k) || string.IsNullOrEmpty(v)) 
			{
				return false;
			}
			foreach(HttpConstans.HttpParam p in _parameters)
			{
				if (k.Equals(p.key)) 
				{
					p.key = k;
					p.data = v;
					return true;
				}
			}
			HttpConstans.HttpParam param = new HttpConstans.HttpParam();
			param.key = k;
			param.data = v;
			_parameters.Add(param);
			return true;
		}
		
		public bool updateParameter(int index, string  k, string v)
		{
			if (string.IsNullOrEmpty(k) || string.IsNullOrEmpty(v)) 
			{
				return false;
			}
			if (index >= _parameters.Count) 
			{
				return false;
			}
			
			HttpConstans.HttpParam param = _parameters[index];
			param.key = k;
			param.data = v;
			return true;
		}

		public bool removeParameter(int index)
		{
			if (index >= _parameters.Count) 
			{
				return false;
			}
			_parameters.RemoveAt(index);
			return true;
		}		
		
		/// <summary>
		/// Same replace-or-add rule as addParams, but for the files list, which POST sends as
		/// binary fields.
		/// </summary>
		public bool addFileStream(string k, string v)
		{
			if (string.IsNullOrEmpty(k) || string.IsNullOrEmpty(v)) 
			{
				return false;
			}
			foreach(HttpConstans.HttpParam p in _files)
			{
				if (k.Equals(p.key)) 
				{
					p.key = k;
					p.data = v;
					return true;
				}
			}
			HttpConstans.HttpParam param = new HttpConstans.HttpParam();
			param.key = k;
			param.data = v;
			_files.Add(param);
			return true;
		}
		
		/// <summary>
		/// Returns false only for an empty URL, after reporting INVALID through requestResult.
		/// Otherwise it returns true as soon as the coroutine starts, before any response arrives.
		/// </summary>
		public bool request()
		{
			string URL = getRequestUrl();
			if (string.IsNullOrEmpty(URL)) 
			{
				requestResult(null, null, HttpConstans.eHttpError.INVALID, "Check url and parameters!");
				return false;
			}
			
			// This field is the timeout counter that WaitForRequest checks, so resetting it here
			// restarts the timeout for this object.
			_waitTime = 0;
			
			switch (_method) 
			{
			case HttpConstans.eMethod.GET:		GET(URL);		break;
			case HttpConstans.eMethod.POST:		POST(URL);		break;
			}
			return true;
		}
		
		private WWW GET(string url)
		{ 
			string requestURL = HttpConstans.makeUrl(url, _parameters);
			WWW www = new WWW(requestURL);
			StartCoroutine (WaitForRequest(www));
						
			return www;
		}
		
		public string getAppendKeyValue()
		{
			return HttpConstans.makeParams(_parameters);			
		}
		
		private WWW POST(string url)
		{
			// With nothing to send, no form is built, and WWW without a form issues a GET to the
			// URL.
			if (_parameters.Count > 0 || _files.Count > 0) 
			{
				WWWForm form = new WWWForm();
				if (_parameters.Count > 0) 
				{
					foreach (HttpConstans.HttpParam p in _parameters)
					{
						if (string.IsNullOrEmpty(p.key) || string.IsNullOrEmpty(p.data)) 
						{
							continue;
						}
						form.AddField(p.key, p.data);
					}
				}
				if (_files.Count > 0) 
				{
					foreach (HttpConstans.HttpParam p in _files)
					{
						if (string.IsNullOrEmpty(p.key) || string.IsNullOrEmpty(p.data)) 
						{
							continue;
						}
						// The data string itself is sent as UTF-8 bytes; it is not read as a file
						// path.
						byte[] bytes = System.Text.Encoding.UTF8.GetBytes(p.data);
						form.AddBinaryData(p.key, bytes);
					}
				}
				WWW www = new WWW(url, form);
				StartCoroutine (WaitForRequest(www));
				return www;
			}
			else
			{
				WWW www = new WWW(url);
				StartCoroutine (WaitForRequest(www));
				return www;
			}
		}
		
		private IEnumerator WaitForRequest(WWW www)
		{
			// Adds frame time on each frame. For example, at 60 fps a 30 second limit ends the
			// loop after about 1800 frames, unless the request finishes or reports an error first.
			while(!www.isDone && string.IsNullOrEmpty(www.error) && _waitTime < _timeOut)
			{
				_waitTime += Time.deltaTime;
				yield return 0;
			}
			// Timeout is tested first, so a request that completes on the same frame the limit is
			// reached is still reported as TIME_OUT.
			if (www.error == null && _waitTime >= _timeOut)
			{
				requestResult(null, null, HttpConstans.eHttpError.TIME_OUT, string.Format("[{0}sec]Response over time", _timeOut));
			}
			else if(www.error == null && www.isDone)
			{
				requestResult(www.text, www.texture, HttpConstans.eHttpError.SUCCESS, www.error);
			}
			else if (www.isDone)
			{
				// Both remaining branches report FAIL with the WWW error text, whether or not the
				// request finished.
				requestResult(null, null, HttpConstans.eHttpError.FAIL, www.error);
			}			
			else 
			{
				requestResult(null, null, HttpConstans.eHttpError.FAIL, www.error);
			}
			www.Dispose();
			
			yield return true;
		}
		
		/// <summary>
		/// The default returns the text and destroys the texture. An override that keeps the
		/// texture must not call this base version.
		/// </summary>
		virtual protected object processData(string data, Texture2D tex)
		{
			if (tex != null) { Destroy(tex); }
			return data;
		}
		
		public void requestResult(string data, Texture2D tex, HttpConstans.eHttpError error, string message)
		{			
			if (_useDebug) 
			{
				_errorCode = error;
				_errorMsg = message;
				if (!string.IsNullOrEmpty(data)) 
				{
					_responseData = data;
				}
				else
				{
					_responseData = "";
				}
			}
			
			// NONE raises nothing. SUCCESS goes to eSuccess, and FAIL, TIME_OUT and INVALID go to
			// eFail after a warning is logged.
			switch(error)
			{
			case HttpConstans.eHttpError.SUCCESS:
				if (eSuccess != null) 
				{
					eSuccess(processData(data, tex));
				}
				break;
				
			case HttpConstans.eHttpError.FAIL:
				Debug.LogWarning(string.Format("[{0}]Error: {1}", gameObject.name, message));
				if (eFail != null) 
				{
					eFail(error, message);
				}
				break;
				
			case HttpConstans.eHttpError.TIME_OUT:
				Debug.LogWarning(string.Format("[{0}]Time out.....", gameObject.name));
				if (eFail != null) 
				{
					eFail(error, message);
				}
				break;
			
			case HttpConstans.eHttpError.INVALID:
				Debug.LogWarning(string.Format("[{0}]Invalid url or parameter.....", gameObject.name));
				if (eFail != null) 
				{
					eFail(error, message);
				}
				break;
			}
			
			
			// In a player build the object is destroyed after every result. In the editor it is
			// destroyed only when attachHttpObject set autoDetach, so the debug fields stay
			// inspectable.
			if (Application.platform == RuntimePlatform.OSXEditor ||
			    Application.platform == RuntimePlatform.WindowsEditor) 
			{
				if (_autoDetach) 
				{
					detachHttpObject();
				}
			}
			else 
			{
				detachHttpObject();
			}
		}

		private void setAutoDetach(bool auto)
		{
			_autoDetach = auto;
		}
		
		/// <summary>
		/// Schedules onDetachTimer after _autoDetachTime seconds by naming it in the Timer's
		/// Delegate. A call made while a Timer already exists on the object does nothing.
		/// </summary>
		public void createTimer()
		{
			if (_autoDetachTime <= 0) 
			{
				return;
			}
			Timer timer = gameObject.GetComponent<Timer>();
			if (timer != null) 
			{
				return;
			}
			timer = gameObject.AddComponent<Timer>();
			timer.delegator.setDelegate(this, "onDetachTimer");
			timer.startTimer(_autoDetachTime);
		}
		
		public void onDetachTimer(Timer timer)
		{
			detachHttpObject();
		}
		
		/// <summary>
		/// Creates a new GameObject carrying the request component, parented under root when one is
		/// given. Passing autoDetach true makes editor runs destroy the object after the result as
		/// well.
		/// </summary>
		public static T attachHttpObject<T>(GameObject root, string name, bool autoDetach) where T : HttpRequest
		{
			GameObject newObject = new GameObject(name);			
			if (root != null) 
			{
				newObject.transform.parent = root.transform;
			}
			
			newObject.AddComponent<T>();
			T obj = newObject.GetComponent<T>();
			obj.setAutoDetach(autoDetach);

			return obj;
		}		
		
		protected void detachHttpObject()
		{
			if (gameObject == null) 
			{
				return;
			}
			DestroyImmediate(gameObject);
		}
	}
}
