/*
 * Decodes a request's text result as JSON, discarding any received texture; empty text yields
 * null.
 */
using UnityEngine;
using simple;

namespace simpleWWW
{
    public class HttpJson : HttpRequest
	{
		protected override object processData(string data, Texture2D tex)
        {
            if (tex != null) { Destroy(tex); }

            if (string.IsNullOrEmpty(data)) { return null; }

            return JSON.JsonDecode(data);
		}

	}
}
