/*
 * A component that sends a request through the HttpRequest on the same GameObject and delivers the
 * result in the form set by _retType: a string, a decoded JSON object, or a Texture2D. Each result
 * goes to a delegate built by the base class and, for non-null data, to the matching public event.
 * The parameter types registered in createSuccessMethodParamters and createFailMethodParameters
 * must match the onStringHttp, onJsonHttp, onTextureHttp and onFailSimpleHttp signatures. Failures
 * are reported with uniqueName and a message from HttpConstans.makeErrorMessage.
 */
using UnityEngine;
using simple;

namespace simpleWWW
{
	[RequireComponent(typeof(HttpRequest))]
	public class SimpleHttp : HttpSvrBase
	{
		public delegate void onStringHttp(string data);
		public delegate void onJsonHttp(object data);
		public delegate void onTextureHttp(Texture2D tex);
		public delegate void onFailSimpleHttp(string uniqueName,string data);
		
		//반환 형태..
		[SerializeField]
		private HttpConstans.eHttpReturnType _retType;
		
		//---------------------------------------------
		//반환형에 따라 앱레벨의 이벤트가 4개 발생됨.
		//---------------------------------------------
		//텍스트형일때  
		public event onStringHttp eStringHttp;		
		//JSON형일대.
		public event onJsonHttp eJsonHttp;
		//Texture2D형일때.(byte형일경우는 Texture2D형으로 리턴됨)
		public event onTextureHttp eTextureHttp;
		
		//실패했을대 이벤트..
		public event onFailSimpleHttp eFailSimpleHttp;
		//---------------------------------------------
		
		//반환형..
		public HttpConstans.eHttpReturnType retType
		{
			get {
				return _retType;
			}
			set {
				_retType = value;
			}
		}
		
		void Start ()
		{
		}
		
		public override bool request ()
		{
			HttpRequest httpReq = gameObject.GetComponent<HttpRequest>();
			if (httpReq == null)
			{
				return false;
			}
			
			//HttpRequest로부터 온 이벤트 처리..
			httpReq.eSuccess -= new HttpRequest.onSuccess(successHttp);
			httpReq.eFail -= new HttpRequest.onFail(failHttp);
			httpReq.eSuccess += new HttpRequest.onSuccess(successHttp);
			httpReq.eFail += new HttpRequest.onFail(failHttp);
			
			//요청..
			return httpReq.request ();
		}
		
		//성공반환 delegate 파라메터 생성..
		protected override void createSuccessMethodParamters ()
		{
			base.createSuccessMethodParamters();

			// The type added must match the delegate used in onSuccessHttp; for example, JSON adds
			// object to fit onJsonHttp(object).
			switch (_retType)
			{
			case HttpConstans.eHttpReturnType.STRING: 
					addSuccessMethodParameters(typeof(string));
					break;
			case HttpConstans.eHttpReturnType.JSON: 
					addSuccessMethodParameters(typeof(object));
					break;
			case HttpConstans.eHttpReturnType.TEXTURE: 
					addSuccessMethodParameters(typeof(Texture2D));
					break;
			}
		}
		
		//실패반환 delegate 파라메터 생성..
		protected override void createFailMethodParameters()
		{
			// Two strings, matching onFailSimpleHttp(uniqueName, data).
			addFailMethodParamters(typeof(string));
			addFailMethodParamters(typeof(string));
		}
		
		//통신성공시.
		//HttpInterface를 상속받아 해당 오브젝트별로 실행시킬 메소드..
		public override void onSuccessHttp (object data)
		{
			bool isSuccess = false;
			// A _retType with no case here leaves isSuccess false, so the data is dropped and only
			// the log below is written.
			switch (_retType)
			{
			case HttpConstans.eHttpReturnType.STRING :
					isSuccess = returnString(data);
					break;
			case HttpConstans.eHttpReturnType.JSON :
					isSuccess = returnJson(data);
					break;
			case HttpConstans.eHttpReturnType.TEXTURE :
					isSuccess = returnTexture(data);
					break;
			}
			
			if (isSuccess == false)
			{
				Debug.Log("Not found response function!");
			}
		}
		
		private bool returnString(object data)
		{
			onStringHttp fn = createSuccessDelegate<onStringHttp>();
			if (fn == null)
			{
				return false;
			}
			
			//nil일 경우 데이터가 없을 경우..
			if (data == null)
			{
				// Null data reaches only the delegate; eStringHttp is not raised for it.
				fn(null);
			}
			else
			{
				fn((string)data);
				if (eStringHttp != null)
				{
					eStringHttp((string)data);
				}
			}
			
			return true;
		}
		
		private bool returnJson(object data)
		{
			onJsonHttp fn = createSuccessDelegate<onJsonHttp>();
			if (fn == null)
			{
				return false;
			}
			
			//nil일 경우 데이터가 없을 경우..
			if (data == null)
			{
				fn(null);
			}
			else
			{
				// Raw JSON data must arrive as a string and is decoded once, so the delegate and
				// the event receive the same object.
				object json = JSON.JsonDecode((string)data);
				fn(json);
				if (eJsonHttp != null)
				{
					eJsonHttp(json);
				}
			}
			return true;
		}
		
		private bool returnTexture(object data)
		{
			onTextureHttp fn = createSuccessDelegate<onTextureHttp>();
			if (fn == null)
			{
				return false;
			}
			
			//nil일 경우 데이터가 없을 경우..
			if (data == null)
			{
				fn(null);
			}
			else
			{
				// The cast throws InvalidCastException if the data is not a Texture2D.
				fn((Texture2D)data);
				if (eTextureHttp != null)
				{
					eTextureHttp((Texture2D)data);
				}
			}
			return true;
		}
		
		//통신실패시.
		//HttpInterface를 상속받아 해당 오브젝트별로 실행시킬 메소드..
		protected override void onFailHttp (HttpConstans.eHttpError error, string message)
		{
			// Unlike success, the fail event is raised even when no delegate is built.
			onFailSimpleHttp fn = createFailDelegate<onFailSimpleHttp>();
			if (fn != null)
			{
				fn(uniqueName,HttpConstans.makeErrorMessage(error,message));
			}
			
			//이벤트 리스너에 처리..
			if (eFailSimpleHttp != null)
			{
				eFailSimpleHttp(uniqueName,HttpConstans.makeErrorMessage(error,message));
			}
		}
	}
}
