/*
 * Fetches one texture by GET from textureUrl and reports it, tagged with the caller's userId and
 * that URL, through a configurable Delegate and through events. Set userId and textureUrl before
 * calling request(), which creates an HttpTexture with autoDetach true and sends it with no sub
 * URL. Both values are passed back in every callback.
 */
using System;
using UnityEngine;

namespace simpleWWW
{
    public class HttpSvrTexture : HttpSvrBase
    {
        public delegate void onTextureSuccess(string userId, string url, Texture2D tex);
        public delegate void onTextureFail(string userId, string url, HttpConstans.eHttpError error, string message);

        private string _userId;
        private string _textureUrl;

        public string userId { set { _userId = value; } }
        public string textureUrl { set { _textureUrl = value; } }

        public event onTextureSuccess eTextureSuccess;
        public event onTextureFail eTextureFail;

        //------------------------------------------------------------------------------------------
        protected override string getMainUrl() { return _textureUrl; }

        //------------------------------------------------------------------------------------------
        public override void initialize()
        {
            base.initialize();

            _enableUniqueName = false;
        }

        //------------------------------------------------------------------------------------------
        protected override void createSuccessMethodParamters()
        {
            base.createSuccessMethodParamters();

            //userId
            addSuccessMethodParameters(typeof(string));

            //textureUrl
            addSuccessMethodParameters(typeof(string));

            //tex
            addSuccessMethodParameters(typeof(Texture2D));
        }

        //------------------------------------------------------------------------------------------
        public override void onSuccessHttp(System.Object data)
        {
            base.onSuccessHttp(data);

            // 通常の Delegate 呼び
            onTextureSuccess fn = createSuccessDelegate<onTextureSuccess>();
            // data is the value HttpTexture.processData produced, a Texture2D or null, so the cast
            // also passes a missing texture on as null.
            if (fn != null) { fn(_userId, _textureUrl, (Texture2D)data); }

            // イベント呼び
            if (eTextureSuccess != null) { eTextureSuccess(_userId, _textureUrl, (Texture2D)data); }
        }
        /// <summary>
        /// The base version is not called, so eHttpFail never fires for this class; event listeners
        /// use eTextureFail, which gets the raw error and message instead of the combined text.
        /// </summary>
        protected override void onFailHttp(HttpConstans.eHttpError error, string message)
        {
            // 通常の Delegate 呼び

            onHttpFail fn = createFailDelegate<onHttpFail>();
            if (fn != null) { fn(HttpConstans.makeErrorMessage(error, message)); }

            // イベント呼び
            if (eTextureFail != null) { eTextureFail(_userId, _textureUrl, error, message); }
        }

        //------------------------------------------------------------------------------------------
        public override bool request()
        {
            return base.request<HttpTexture>(true);
        }
        public override bool request(HttpRequest obj)
        {
            // Texture downloads always use GET, and no sub URL is passed, so only getMainUrl's
            // textureUrl addresses the request.
            obj.method = HttpConstans.eMethod.GET;

            return execute(obj, null);
        }
    }

}
