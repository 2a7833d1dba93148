/*
 * Returns the downloaded texture as the request's result, or null when none arrived; text is
 * ignored.
 */
using UnityEngine;

namespace simpleWWW 
{
	public class HttpTexture : HttpRequest
	{
		/// <summary>
        /// HTTP通信で取得した結果を加工
        /// </summary>
        protected override object processData(string data, Texture2D tex)
		{
            if (tex == null) { return null; }

            return tex;
        }
	}
}
