/*
 * Imitates a Unity scene for tests and adds a local HTTP server. A test class derives from Scene
 * and builds objects with root, child, receiver and simpleHttp. It then drives frames with
 * runUntil until a Receiver records a callback, and xUnit's Dispose destroys the roots afterwards.
 * TestServer answers each request on background tasks with an action such as echo or reply.
 * Parallel test runs are turned off because the SimpleHttpApp lookup and Application.platform are
 * static and seen by every test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using simpleWWW;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	// Does what a scene would: holds the test's objects, runs frames, and clears them after the test.
	public abstract class Scene : IDisposable
	{
		/// <summary>
		/// Only top-level objects are tracked; children made by child are destroyed along with
		/// their parent in Dispose.
		/// </summary>
		private readonly List<GameObject> _roots = new List<GameObject>();
		/// <summary>
		/// Made by the first simpleHttp call and then reused, so every SimpleHttp in one scene sits
		/// under the same SimpleHttpApp.
		/// </summary>
		private GameObject _app = null;

		protected GameObject root(string name, params Type[] components)
		{
			GameObject obj = new GameObject(name, components);
			_roots.Add(obj);
			return obj;
		}

		protected static GameObject child(GameObject parent, string name)
		{
			GameObject obj = new GameObject(name);
			obj.transform.parent = parent.transform;
			return obj;
		}

		protected Receiver receiver()
		{
			return root("receiver", typeof(Receiver)).GetComponent<Receiver>();
		}

		// A SimpleHttp and its request component under a SimpleHttpApp, found by name as a caller would.
		protected SimpleHttp simpleHttp<T>(string url, HttpConstans.eHttpReturnType retType, Receiver target, string success) where T : HttpRequest
		{
			if (_app == null)
			{
				_app = root("SimpleHttpApp", typeof(SimpleHttpApp));
			}
			GameObject obj = child(_app, "http");
			obj.AddComponent<T>().mainUrl = url;
			obj.AddComponent<SimpleHttp>().retType = retType;
			// Every call gives the uniqueName "http", so a second call in one scene adds another
			// object under that same name.
			obj.GetComponent<SimpleHttp>().uniqueName = "http";
			SimpleHttp http = SimpleHttpApp.getHttp("http");
			http.setSuccessDelegate(target, success);
			// Failures always go to the target's onFail, which stores the unique name and message
			// and sets called.
			http.setFailDelegate(target, "onFail");
			return http;
		}

		protected static void runUntil(Func<bool> done, double seconds = 5)
		{
			Stopwatch clock = Stopwatch.StartNew();
			// done is checked before each frame, so no frame runs if it already holds; on timeout
			// the loop just returns, so callers must assert the outcome themselves.
			while (!done() && clock.Elapsed.TotalSeconds < seconds)
			{
				Engine.runFrame();
				// The pause lets server tasks and network threads make progress between frames.
				Thread.Sleep(5);
			}
		}

		public void Dispose()
		{
			foreach (GameObject obj in _roots)
			{
				UnityEngine.Object.DestroyImmediate(obj);
			}
			// Resets this static value after each test, because tests may change it.
			Application.platform = RuntimePlatform.LinuxPlayer;
		}
	}

	public class Receiver : MonoBehaviour
	{
		public bool called = false;
		public object result = null;
		public string failName = null;
		public string failMessage = null;

		public void onString(string data) { result = data; called = true; }
		public void onJson(object data) { result = data; called = true; }
		public void onTexture(Texture2D tex) { result = tex; called = true; }
		public void onFail(string uniqueName, string message) { failName = uniqueName; failMessage = message; called = true; }
		public void onHttpFail(string message) { failMessage = message; called = true; }
		public void onTextureSuccess(string userId, string url, Texture2D tex) { result = userId + " " + url + " " + tex.width; called = true; }
		public void onTimer(simpleWWW.Timer timer) { called = true; }
		public int count(string data) { return 0; }
		public void SendMessageUpwards(string message) { }
		public string name { set { } }
	}

	// An HTTP server on 127.0.0.1 at a free port that answers each request with the given action.
	public sealed class TestServer : IDisposable
	{
		private readonly HttpListener _listener = new HttpListener();
		public readonly string url;

		public TestServer(Action<HttpListenerContext> answer)
		{
			// Binding port 0 makes the OS pick a free port; the probe is stopped so HttpListener
			// can take that port.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			_listener.Prefixes.Add(url);
			_listener.Start();
			Task.Run(() =>
			{
				try
				{
					while (true)
					{
						HttpListenerContext context = _listener.GetContext();
						// Each request is answered on its own task, so a handler that never
						// replies does not hold up later requests.
						Task.Run(() => answer(context));
					}
				}
				catch (Exception)
				{
					// The listener was closed.
				}
			});
		}

		// The method, path and query, then the body as it came.
		public static void echo(HttpListenerContext context)
		{
			string body = new StreamReader(context.Request.InputStream).ReadToEnd();
			reply(context, 200, context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + "\n" + body);
		}

		// The header of a PNG, which is all that a texture's size is read from.
		public static byte[] png(int width, int height)
		{
			// Width and height each fill a single byte, so only 0 to 255 come through; 300 would
			// be written as 44.
			return new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, (byte)width, 0, 0, 0, (byte)height };
		}

		public static void reply(HttpListenerContext context, int status, string body)
		{
			reply(context, status, Encoding.UTF8.GetBytes(body));
		}

		public static void reply(HttpListenerContext context, int status, byte[] body)
		{
			context.Response.StatusCode = status;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}

		public void Dispose()
		{
			_listener.Close();
		}
	}
}
