/*
 * Performs a blocking HTTP GET or POST with System.Net's HttpWebRequest and returns the response
 * body as text. Parameters are either collected with addParams and encoded by
 * HttpConstans.makeParams, or passed in already encoded. GET appends them to the URL, and POST
 * sends them as a form body. Failures return null, with details put in errMsg when the server or
 * the exception supplies them.
 */
using System;
using System.Net;
using System.Text;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace simpleWWW
{
    public class WebHttpRequest
    {
        private HttpConstans.eMethod _method;
        private string _requestUrl;
        private float _timeOut = 30;
        private List<HttpConstans.HttpParam> _parameters = new List<HttpConstans.HttpParam>();

        public WebHttpRequest(string url, HttpConstans.eMethod method, float timeOut)
        {
            // An empty URL leaves every field at its default, so request later logs a warning and
            // returns null.
            if (string.IsNullOrEmpty(url)) { return; }
            _requestUrl = url;
            _method = method;
            _timeOut = timeOut;
        }

        public bool addParams(string k, string v)
        {
            // Empty keys or values are refused with false. A matching key, compared
            // case-sensitively, has its value replaced in place; otherwise the pair is appended,
            // which keeps insertion order.
            if (string.IsNullOrEmpty(k) || string.IsNullOrEmpty(v)) { return false; }

            foreach (HttpConstans.HttpParam param in _parameters)
            {
                if (k.Equals(param.key))
                {
                    param.key = k;
                    param.data = v;
                    return true;
                }
            }

            HttpConstans.HttpParam newParam = new HttpConstans.HttpParam();
            newParam.key = k;
            newParam.data = v;
            _parameters.Add(newParam);

            return true;
        }
        //------------------------------------------------------------------------------------------
        public string request(string parameters, ref string errMsg)
        {
            if (string.IsNullOrEmpty(_requestUrl))
            {
                Debug.LogWarning("You must setting request url.");
                return null;
            }

            try
            {
                HttpWebRequest req = null;

                switch (_method)
                {
                    case HttpConstans.eMethod.GET:
                        {
                            // For GET, HttpConstans.makeUrl attaches the encoded string to the
                            // URL, and no body is written.
                            string url = HttpConstans.makeUrl(_requestUrl, parameters);
                            req = (HttpWebRequest)WebRequest.Create(url);
                            req.Method = HttpConstans.methodString(_method);
                        }
                        break;
                    case HttpConstans.eMethod.POST:
                        {
                            req = (HttpWebRequest)WebRequest.Create(_requestUrl);
                            req.ContentType = "application/x-www-form-urlencoded";
                            req.Method = HttpConstans.methodString(_method);
                            // The body is the UTF-8 bytes of the encoded string, and ContentLength
                            // has to be set before the request stream is opened.
                            Byte[] sendbytes = Encoding.UTF8.GetBytes(parameters);
                            req.ContentLength = sendbytes.Length;

                            Stream st = req.GetRequestStream();

                            st.Write(sendbytes, 0, sendbytes.Length);
                            st.Close();
                        }
                        break;
                }

                // A method other than GET or POST leaves req null; null is returned and errMsg is
                // left untouched.
                if (req == null)
                {
                    return null;
                }

                // Seconds become milliseconds: the default 30 gives 30000.
                req.Timeout = (int)(_timeOut * 1000);

                // Error statuses make GetResponse throw WebException, handled below; other
                // exception types propagate to the caller.
                return getResponseData((HttpWebResponse)req.GetResponse());

            }
            catch (WebException ex)
            {
                // errMsg gets the body of the server's error reply, or the exception text without one.
                string res = getResponseData((HttpWebResponse)ex.Response);

                if(string.IsNullOrEmpty(res))
                {
                    errMsg = ex.Message;
                }
                else
                {
                    errMsg = res;
                }

                return null;
            }

        }
        //------------------------------------------------------------------------------------------
        public string request(ref string errMsg)
        {
            // Encodes the pairs collected by addParams, then follows the same path as the string
            // overload.
            string parameters = HttpConstans.makeParams(_parameters);
            return request(parameters, ref errMsg);
        }

        //------------------------------------------------------------------------------------------
        private string getResponseData(HttpWebResponse response)
        {
            // A WebException without a response, such as a timeout, passes null here and yields
            // null.
            if (response == null) { return null; }

            Stream stream = response.GetResponseStream();
            // The body is read as UTF-8 whatever charset the server declares; the reader and the
            // response are closed before returning.
            StreamReader reader = new StreamReader(stream, Encoding.UTF8);

            string data = reader.ReadToEnd();
            reader.Close();
            response.Close();
            return data;
        }

    }
}
