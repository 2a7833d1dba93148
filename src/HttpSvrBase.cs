/*
 * Base component for one kind of server call. It builds an HttpRequest component on its own
 * GameObject, sends it, and routes the outcome to overridable hooks, to inspector-set Delegate
 * objects and to events. request<T> gets the request from createHttpObject, which applies the
 * HttpApp timeout found under the scene root and wires the request's eSuccess and eFail to
 * successHttp and failHttp. It then hands the request to the virtual request(HttpRequest), which
 * subclasses override to call execute. createMethodParameters records, in order, the parameter
 * types of the callbacks the Delegate objects are later turned into.
 */
using System;
using UnityEngine;

namespace simpleWWW
{
    public class HttpSvrBase : MonoBehaviour
    {

        /// <summary>
        /// Signature of the fail callback and of eHttpFail: one combined error text built by
        /// HttpConstans.makeErrorMessage.
        /// </summary>
        public delegate void onHttpFail(string message);

        [SerializeField]
        protected string _uniqueName;
        /// <summary>
        /// True by default; HttpSvrTexture switches it off in initialize.
        /// </summary>
        protected bool _enableUniqueName = true;

        // 自動で生成されるコールバック変数
        [SerializeField]
        protected Delegate _successDelegate = new Delegate();
        [SerializeField]
        protected Delegate _failDelegate = new Delegate();

        public string uniqueName
        {
            get { return _uniqueName; }
            set { _uniqueName = value; }
        }
        public bool enableUniqueName { get { return _enableUniqueName; } }

        public Delegate successDelegate { get { return _successDelegate; } }
        public Delegate failDelegate { get { return _failDelegate; } }

        /// <summary>
        /// HTTP通信に失敗した場合に発生するイベント
        /// </summary>
        public event onHttpFail eHttpFail;

        /// <summary>
        /// 初期化処理 このメソッドを継承したらこのメソッドに初期化処理を記述すること。
        /// </summary>
        public virtual void initialize()
        {
        }

        //------------------------------------------------------------------------------------------
        //                                          HTTP Request
        //------------------------------------------------------------------------------------------
        protected T createHttpObject<T>(string name, bool autoDetach)
            where T : HttpRequest
        {
            // Searches for an HttpApp under this object's scene root; with none found, the 30
            // second default below stays in effect.
            HttpApp httpApp = this.getHttpApp<HttpApp>();
            float timeOut = 30;
            if (httpApp != null) { timeOut = httpApp.timeOut; }

            T httpReq = HttpRequest.attachHttpObject<T>(this.gameObject, name, autoDetach);
            // A null here is passed on, and request<T> then reports false without sending.
            if (httpReq == null)
            {
                return null;
            }

            // The HttpApp value, or else 30, is applied only when it is at least 1; an HttpApp
            // timeOut of 0.5 leaves httpReq.timeOut unassigned.
            if (timeOut >= 1) { httpReq.timeOut = timeOut; }
            // Every request built here reports back to this component's successHttp and failHttp.
            httpReq.eSuccess += successHttp;
            httpReq.eFail += failHttp;

            return httpReq;
        }

        //------------------------------------------------------------------------------------------
        /// <summary>
        /// HTTP通信を行う
        /// </summary>
        /// <param name="obj">HttpRequestオブジェクト</param>
        /// <param name="subUrl">サブURL</param>
        protected virtual bool execute(HttpRequest obj, string subUrl)
        {
            if (obj == null) { return false; }
            // The main URL comes from the virtual getMainUrl, which returns null in this class, so
            // subclasses supply it; obj.request()'s result is returned unchanged.
            obj.mainUrl = getMainUrl();
            obj.subUrl = subUrl;
            return obj.request();
        }
        //------------------------------------------------------------------------------------------
        protected T getHttpApp<T>() where T : HttpApp
        {
            GameObject root = transform.root.gameObject;
            if (root == null) 
            {
                Debug.LogWarning("Not found root game object.(" + gameObject.name + ")");
                return null;
            }

            // Searches the root and its descendants and returns the first match; inactive objects
            // are skipped by default.
            T httpApp = root.GetComponentInChildren<T>();
            if (httpApp == null) {
                return null;
            }
            return httpApp;
        }

        //------------------------------------------------------------------------------------------
        //                                   Http コールバック
        //------------------------------------------------------------------------------------------
        public void successHttp(System.Object data) 
        {
            // Attached to each request's eSuccess; it only forwards to the overridable
            // onSuccessHttp.
            onSuccessHttp(data); 
        }
        /// <summary>
        /// データ取得に成功した場合に呼ばれるメソッド
        /// </summary>
        /// <param name="data">HTTP通信適用後のデータ</param>
        public virtual void onSuccessHttp(System.Object data)
        {
        }
        //------------------------------------------------------------------------------------------
        /// <summary>
        /// データ取得に失敗した場合に呼ばれるメソッド
        /// </summary>
        /// <param name="error">HTTPエラー内容</param>
        /// <param name="message">HTTPエラーメッセージ</param>
        public void failHttp(HttpConstans.eHttpError error, string message) 
        {
            // Attached to each request's eFail; it forwards to onFailHttp, which subclasses may
            // replace entirely.
            onFailHttp(error, message); 
        }
        protected virtual void onFailHttp(HttpConstans.eHttpError error, string message)
        {
            // 通常の Delegate 呼び
            onHttpFail fn = createFailDelegate<onHttpFail>();
            // The delegate fires before the event, and each gets its own makeErrorMessage call
            // with the same error and message.
            if (fn != null) { fn(HttpConstans.makeErrorMessage(error, message)); }

            // イベント呼び
            if (eHttpFail != null) { eHttpFail(HttpConstans.makeErrorMessage(error, message)); }
        }

        //------------------------------------------------------------------------------------------
        //                                   Http コールバック Delegate作成
        //------------------------------------------------------------------------------------------
        public void createMethodParameters()
        {
            // Null Delegate fields are skipped; the hooks below then append parameter types in the
            // order the callback receives them.
            if (_successDelegate != null) { _successDelegate.createMethodParamType(); }
            if (_failDelegate != null) { _failDelegate.createMethodParamType(); }

            //サブクラスで継承して使うために↓のメソッドに分けておく。
            createSuccessMethodParamters();
            createFailMethodParameters();
        }
        protected virtual void createSuccessMethodParamters()
        {

        }
        protected virtual void createFailMethodParameters()
        {
            // This single string matches onHttpFail's message parameter, which is the type
            // createFailDelegate is asked for.
            addFailMethodParamters(typeof(string));// message
        }
        protected void addSuccessMethodParameters(Type type)
        {
            if (_successDelegate != null) { _successDelegate.addMethodParamType(type); }
        }
        protected void addFailMethodParamters(Type type)
        {
            if (_failDelegate != null) { _failDelegate.addMethodParamType(type); }
        }

        //------------------------------------------------------------------------------------------
        protected T createSuccessDelegate<T>()
        {
            // T must be the delegate type whose parameters were declared through
            // createMethodParameters; callers treat a null result as no callback being set.
            return _successDelegate.createDelegate<T>();
            
        }
        protected T createFailDelegate<T>()
        {
            return _failDelegate.createDelegate<T>();
        }

        public bool request<T>(bool autoDetach) where T : HttpRequest
        {
            //httpRequestクラスを継承したクラスを作成
            T http = createHttpObject<T>(getHttpObjectName(), autoDetach);
            if (http == null) { return false; }

            //エディタ上で実行している場合のみデバッグを有効にする
            if (Application.platform == RuntimePlatform.WindowsEditor ||
                    Application.platform == RuntimePlatform.OSXEditor)
            {
                http.useDebug = true;
            }
            else
            {
                http.useDebug = false;
            }

            //リクエストを実行
            return request(http);
        }

        //------------------------------------------------------------------------------------------
        public virtual bool request()
        {
            // By default an HttpJson request is created with autoDetach false.
            return request<HttpJson>(false);
        }
        public virtual bool request(HttpRequest obj)
        {
            // Returns false without sending; subclasses override this to configure obj and pass it
            // to execute, as HttpSvrTexture does.
            return false;
        }
        //------------------------------------------------------------------------------------------
        protected virtual string getHttpObjectName()
        {
            // An unset or empty uniqueName passes "none" to attachHttpObject as the name.
            if (string.IsNullOrEmpty(_uniqueName)) { return "none"; }
            return _uniqueName;
        }

        //------------------------------------------------------------------------------------------
        protected virtual string getMainUrl() { return null; }

        //------------------------------------------------------------------------------------------
        public void setSuccessDelegate(UnityEngine.Object target, string method)
        {
            // Records the target and method name only; the callable is built later by
            // createSuccessDelegate.
            _successDelegate.target = target;
            _successDelegate.method = method;
        }
        //------------------------------------------------------------------------------------------
        public void setFailDelegate(UnityEngine.Object target, string method)
        {
            _failDelegate.target = target;
            _failDelegate.method = method;
        }
    }

}
