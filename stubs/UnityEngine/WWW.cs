// Stand-in for Unity's engine, not the engine: WWW sends a real HTTP request through System.Net.Http.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		private static readonly HttpClient	_client		= new HttpClient();
		private static readonly byte[]		_png		= { 137, 80, 78, 71, 13, 10, 26, 10 };

		private readonly CancellationTokenSource	_cancel	= new CancellationTokenSource();
		private readonly Task		_task;
		private byte[]				_bytes				= null;
		private string				_error				= null;

		public WWW(string url) : this(url, null)
		{
		}

		// GET without a form, POST with one; the request starts at once.
		public WWW(string url, WWWForm form)
		{
			_task = send(url, form);
		}

		private async Task send(string url, WWWForm form)
		{
			try
			{
				HttpResponseMessage response = form == null
					? await _client.GetAsync(url, _cancel.Token).ConfigureAwait(false)
					: await _client.PostAsync(url, form.content(), _cancel.Token).ConfigureAwait(false);
				_bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				if (!response.IsSuccessStatusCode)
				{
					_error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				_error = e.Message;
			}
		}

		// Stops a transfer that is still running.
		public void Dispose()
		{
			_cancel.Cancel();
		}

		public bool isDone
		{
			get { return _task.IsCompleted; }
		}

		public string error
		{
			get { return isDone ? _error : null; }
		}

		public string text
		{
			get { return _bytes == null ? "" : Encoding.UTF8.GetString(_bytes); }
		}

		// The size comes from the PNG header; a body that is not a PNG gives null.
		public Texture2D texture
		{
			get
			{
				// Unity gives a small question-mark texture for data that is not an image and also
				// decodes JPG; this stub only reads the size from a PNG.
				if (_bytes == null || _bytes.Length < 24 || !_bytes.Take(8).SequenceEqual(_png))
				{
					return null;
				}
				return new Texture2D(readInt(16), readInt(20));
			}
		}

		private int readInt(int offset)
		{
			return (_bytes[offset] << 24) | (_bytes[offset + 1] << 16) | (_bytes[offset + 2] << 8) | _bytes[offset + 3];
		}
	}

	public class WWWForm
	{
		private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
		private readonly List<KeyValuePair<string, byte[]>> _files = new List<KeyValuePair<string, byte[]>>();

		public void AddField(string fieldName, string value)
		{
			_fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		public void AddBinaryData(string fieldName, byte[] contents)
		{
			_files.Add(new KeyValuePair<string, byte[]>(fieldName, contents));
		}

		// Fields alone go form-url-encoded; with binary data, multipart/form-data.
		internal HttpContent content()
		{
			if (_files.Count == 0)
			{
				return new FormUrlEncodedContent(_fields);
			}
			MultipartFormDataContent multipart = new MultipartFormDataContent();
			foreach (KeyValuePair<string, string> field in _fields)
			{
				multipart.Add(new StringContent(field.Value), field.Key);
			}
			foreach (KeyValuePair<string, byte[]> file in _files)
			{
				multipart.Add(new ByteArrayContent(file.Value), file.Key, file.Key);
			}
			return multipart;
		}
	}

	public class Texture2D : Object
	{
		private readonly int		_width;
		private readonly int		_height;

		public Texture2D(int width, int height)
		{
			_width = width;
			_height = height;
		}

		public int width
		{
			get { return _width; }
		}

		public int height
		{
			get { return _height; }
		}
	}
}
