/*
 * Tests the simpleWWW request components end to end against a local TestServer. Each test builds
 * its objects with helpers inherited from Scene and sends a request. It waits in runUntil for the
 * Receiver's called flag, then checks what both the assigned delegate and the matching event
 * received. The JSON parser and the parameter list are also tested directly, without a server.
 */
using System.Collections;
using simple;
using simpleWWW;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class HttpTests : Scene
	{
		[Fact]
		public void stringRequestReachesTheDelegateAndTheEvent()
		{
			using (TestServer server = new TestServer(TestServer.echo))
			{
				// An editor platform: in the platform theory below, an editor request without
				// auto-detach stays after its reply, and here one SimpleHttp must answer twice.
				Application.platform = RuntimePlatform.WindowsEditor;
				Receiver target = receiver();
				SimpleHttp http = simpleHttp<HttpRequest>(server.url + "hello", HttpConstans.eHttpReturnType.STRING, target, "onString");
				http.gameObject.GetComponent<HttpRequest>().addParams("a", "1");
				// Space, '&' and '=' come out as %20, %26 and %3D, so the value cannot split into
				// extra query parameters.
				http.gameObject.GetComponent<HttpRequest>().addParams("b", "x y&z=1");
				string raised = null;
				int raisedCount = 0;
				http.eStringHttp += data => { raised = data; raisedCount++; };

				Assert.True(http.request());
				runUntil(() => target.called);
				target.called = false;
				Assert.True(http.request());
				runUntil(() => target.called);

				// The echo server answers with the method, path and query on one line. Both sends
				// give the same text, and the event fires once per reply.
				Assert.Equal("GET /hello?a=1&b=x%20y%26z%3D1\n", target.result);
				Assert.Equal(target.result, raised);
				Assert.Equal(2, raisedCount);
				Assert.Null(SimpleHttpApp.getHttp("unknown"));
			}
		}

		[Fact]
		public void jsonRequestIsDecodedForTheDelegateAndTheEvent()
		{
			using (TestServer server = new TestServer(c => TestServer.reply(c, 200, "{\"list\": [1, \"x\"], \"inner\": {\"ok\": true}}")))
			{
				Receiver target = receiver();
				SimpleHttp http = simpleHttp<HttpRequest>(server.url, HttpConstans.eHttpReturnType.JSON, target, "onJson");
				object raised = null;
				http.eJsonHttp += data => raised = data;

				http.request();
				runUntil(() => target.called);

				sHashtable table = Assert.IsType<sHashtable>(target.result);
				// Numbers decode as doubles, so the 1 in the reply compares as 1.0.
				Assert.Equal(new ArrayList { 1.0, "x" }, table["list"]);
				Assert.True(table.get<sHashtable>("inner").get<bool>("ok"));
				// Same object, so the delegate and the event share one decoded table rather than
				// two separate decodes.
				Assert.Same(target.result, raised);
			}
		}

		[Fact]
		public void textureRequestGivesATexture()
		{
			using (TestServer server = new TestServer(c => TestServer.reply(c, 200, TestServer.png(7, 5))))
			{
				Receiver target = receiver();
				SimpleHttp http = simpleHttp<HttpTexture>(server.url + "pic.png", HttpConstans.eHttpReturnType.TEXTURE, target, "onTexture");
				Texture2D raised = null;
				http.eTextureHttp += tex => raised = tex;

				http.request();
				runUntil(() => target.called);

				Texture2D result = Assert.IsType<Texture2D>(target.result);
				Assert.Equal(7, result.width);
				Assert.Equal(5, result.height);
				Assert.Same(result, raised);
			}
		}

		/// <summary>
		/// Three failures: a 404 reply, a path the handler never answers within the one-second
		/// timeOut, and no URL at all.
		/// </summary>
		[Theory]
		[InlineData("missing", "[FAIL]404 Not Found")]
		[InlineData("silent", "[TIME_OUT][1sec]Response over time")]
		[InlineData(null, "[INVALID]Check url and parameters!")]
		public void failuresReachTheFailDelegateAndTheEvent(string path, string expected)
		{
			using (TestServer server = new TestServer(c => { if (c.Request.Url.AbsolutePath == "/missing") TestServer.reply(c, 404, "gone"); }))
			{
				Receiver target = receiver();
				SimpleHttp http = simpleHttp<HttpRequest>(path == null ? null : server.url + path, HttpConstans.eHttpReturnType.STRING, target, "onString");
				http.gameObject.GetComponent<HttpRequest>().timeOut = 1;
				string raised = null;
				http.eFailSimpleHttp += (name, message) => raised = name + message;

				// Only the missing URL makes request() return false at once, yet its failure still
				// reaches the delegate and the event.
				Assert.Equal(path != null, http.request());
				runUntil(() => target.called);

				Assert.Equal("http", target.failName);
				Assert.Equal(expected, target.failMessage);
				Assert.Equal("http" + expected, raised);
				Assert.Null(target.result);
			}
		}

		[Fact]
		public void postSendsFieldsAndFilesOrAPlainRequestWithNeither()
		{
			using (TestServer server = new TestServer(TestServer.echo))
			{
				Receiver target = receiver();
				SimpleHttp http = simpleHttp<HttpRequest>(server.url + "form", HttpConstans.eHttpReturnType.STRING, target, "onString");
				HttpRequest request = http.gameObject.GetComponent<HttpRequest>();
				request.method = HttpConstans.eMethod.POST;
				request.addParams("a", "1");
				request.addParams("b", "2");
				// Edits go by list index: index 0 is a, and removing index 1 drops b before
				// anything is sent.
				Assert.True(request.updateParameter(0, "a", "changed"));
				Assert.True(request.removeParameter(1));
				request.addFileStream("upload", "file body");

				http.request();
				runUntil(() => target.called);

				string body = (string)target.result;
				Assert.StartsWith("POST /form\n", body);
				// The added file makes the form multipart, so each field's value follows a blank
				// line after its part headers.
				Assert.Contains("name=a\r\n\r\nchanged\r\n", body);
				Assert.Contains("name=upload; filename=upload", body);
				Assert.Contains("\r\n\r\nfile body\r\n", body);
				Assert.DoesNotContain("name=b", body);

				target.called = false;
				http = simpleHttp<HttpRequest>(server.url + "plain", HttpConstans.eHttpReturnType.STRING, target, "onString");
				http.gameObject.GetComponent<HttpRequest>().method = HttpConstans.eMethod.POST;
				http.request();
				runUntil(() => target.called);

				// A POST with neither fields nor files goes out as a GET.
				Assert.Equal("GET /plain\n", target.result);
			}
		}

		[Fact]
		public void httpJsonDecodesTheBodyAndGivesNullForAnEmptyOne()
		{
			using (TestServer server = new TestServer(c => TestServer.reply(c, 200, c.Request.Url.AbsolutePath == "/empty" ? "" : "[1, {\"a\": null}]")))
			{
				GameObject app = root("app");
				foreach (string path in new[] { "json", "empty" })
				{
					HttpJson json = HttpRequest.attachHttpObject<HttpJson>(app, path, false);
					json.mainUrl = server.url + path;
					bool called = false;
					// Starting from a non-null value proves that the empty body's event really
					// passed null.
					object result = "unset";
					json.eSuccess += data => { result = data; called = true; };

					json.request();
					runUntil(() => called);

					if (path == "json")
					{
						ArrayList list = Assert.IsType<ArrayList>(result);
						Assert.Equal(1.0, list[0]);
						Assert.True(((sHashtable)list[1]).ContainsKey("a"));
					}
					else
					{
						Assert.Null(result);
					}
				}
			}
		}

		[Fact]
		public void textureDownloadTakesTheAppTimeOutAndRemovesItsChild()
		{
			using (TestServer server = new TestServer(c => TestServer.reply(c, 200, TestServer.png(3, 9))))
			{
				Receiver target = receiver();
				GameObject app = root("app", typeof(HttpApp));
				app.GetComponent<HttpApp>().timeOut = 7;
				HttpSvrTexture texture = child(app, "texture").AddComponent<HttpSvrTexture>();
				texture.userId = "user";
				texture.textureUrl = server.url + "pic.png";
				texture.setSuccessDelegate(target, "onTextureSuccess");
				string raised = null;
				texture.eTextureSuccess += (userId, url, tex) => raised = userId + " " + url + " " + tex.width;

				Assert.True(texture.request());
				HttpTexture request = texture.gameObject.GetComponentInChildren<HttpTexture>();
				// The child request takes the app's timeOut of 7.
				Assert.Equal(7, request.timeOut);
				runUntil(() => target.called);

				Assert.Equal("user " + server.url + "pic.png 3", target.result);
				Assert.Equal(target.result, raised);
				// The child request was destroyed after its reply, and a destroyed object compares
				// equal to null.
				Assert.True(request == null);
			}
		}

		[Fact]
		public void textureFailureReachesTheEventWithUserAndUrl()
		{
			using (TestServer server = new TestServer(c => TestServer.reply(c, 404, "")))
			{
				Receiver target = receiver();
				HttpSvrTexture texture = root("texture", typeof(HttpSvrTexture)).GetComponent<HttpSvrTexture>();
				texture.userId = "user";
				texture.textureUrl = server.url;
				texture.setFailDelegate(target, "onHttpFail");
				string raised = null;
				texture.eTextureFail += (userId, url, error, message) => raised = userId + " " + url + " " + error + " " + message;

				texture.request();
				runUntil(() => target.called);

				Assert.Equal("[FAIL]404 Not Found", target.failMessage);
				// The event gets the error name and the message separately, while the delegate
				// gets them joined as [FAIL]404 Not Found.
				Assert.Equal("user " + server.url + " FAIL 404 Not Found", raised);
				Assert.Null(texture.gameObject.GetComponentInChildren<HttpTexture>());
			}
		}

		[Fact]
		public void serverBaseIgnoresAnAppTimeOutBelowOneSecondAndReportsFailures()
		{
			Receiver target = receiver();
			GameObject app = root("app", typeof(HttpApp));
			app.GetComponent<HttpApp>().timeOut = 0.5f;
			HttpSvrBase server = child(app, "base").AddComponent<HttpSvrBase>();
			server.setFailDelegate(target, "onHttpFail");
			string raised = null;
			server.eHttpFail += message => raised = message;

			// Without a URL the request is refused; the app's 0.5-second timeOut is ignored and
			// the child keeps 30.
			Assert.False(server.request());
			HttpJson request = server.gameObject.GetComponentInChildren<HttpJson>();
			Assert.Equal(30, request.timeOut);
			// No frames run, so the INVALID failure is delivered inside this call.
			request.request();

			Assert.Equal("[INVALID]Check url and parameters!", target.failMessage);
			Assert.Equal(target.failMessage, raised);
		}

		/// <summary>
		/// The three rows: WindowsEditor without auto-detach keeps the request and records SUCCESS;
		/// OSXEditor with auto-detach removes it but still records SUCCESS; LinuxPlayer removes it
		/// and leaves NONE.
		/// </summary>
		[Theory]
		[InlineData(RuntimePlatform.WindowsEditor, false, true, HttpConstans.eHttpError.SUCCESS)]
		[InlineData(RuntimePlatform.OSXEditor, true, false, HttpConstans.eHttpError.SUCCESS)]
		[InlineData(RuntimePlatform.LinuxPlayer, false, false, HttpConstans.eHttpError.NONE)]
		public void platformDecidesWhetherTheRequestStaysAndKeepsDebugData(RuntimePlatform platform, bool autoDetach, bool stays, HttpConstans.eHttpError code)
		{
			using (TestServer server = new TestServer(c => TestServer.reply(c, 200, TestServer.png(1, 1))))
			{
				Application.platform = platform;
				Receiver target = receiver();
				HttpSvrTexture texture = root("texture", typeof(HttpSvrTexture)).GetComponent<HttpSvrTexture>();
				texture.textureUrl = server.url;
				texture.setSuccessDelegate(target, "onTextureSuccess");

				Assert.True(texture.request<HttpTexture>(autoDetach));
				HttpTexture request = texture.gameObject.GetComponentInChildren<HttpTexture>();
				runUntil(() => target.called);

				Assert.True(target.called);
				Assert.Equal(stays, request != null);
				// A destroyed request still has its fields, so _errorCode stays readable even when
				// request compares equal to null.
				Assert.Equal(code, request._errorCode);
			}
		}

		[Fact]
		public void jsonDecodesEveryKindOfValue()
		{
			sHashtable table = (sHashtable)JSON.JsonDecode(" {\"s\": \"a\\\"b\\\\c\\/\\n\\u00e9\", \"n\": -1.5e2, \"t\": true, \"f\": false, \"z\": null, \"o\": {\"a\": [[], {}]}} ");

			Assert.Equal("a\"b\\c/\né", table["s"]);
			Assert.Equal(-150.0, table["n"]);
			Assert.Equal(true, table["t"]);
			Assert.Equal(false, table["f"]);
			// A key holding a JSON null is kept: ContainsKey is true while the value is null.
			Assert.True(table.ContainsKey("z"));
			Assert.Null(table["z"]);
			ArrayList list = (ArrayList)table.get<sHashtable>("o")["a"];
			Assert.Empty((ArrayList)list[0]);
			Assert.Empty((sHashtable)list[1]);
		}

		/// <summary>
		/// Each row fails a different way: text runs out, a trailing comma, an unclosed array, an
		/// unknown escape, a cut-off literal, and text after the first value.
		/// </summary>
		[Theory]
		[InlineData("")]
		[InlineData("{\"a\": 1,}")]
		[InlineData("[1, 2")]
		[InlineData("\"\\x\"")]
		[InlineData("nul")]
		[InlineData("{} {}")]
		public void jsonGivesNullForTextThatIsNotJson(string text)
		{
			Assert.Null(JSON.JsonDecode(text));
		}

		[Fact]
		public void parameterListReplacesKeysAndRefusesBadEdits()
		{
			HttpRequest request = root("request", typeof(HttpRequest)).GetComponent<HttpRequest>();

			Assert.True(request.addParams("k", "1"));
			// A repeated key replaces the value instead of adding an entry, so one parameter, k=2,
			// remains.
			Assert.True(request.addParams("k", "2"));
			Assert.False(request.addParams("", "3"));
			Assert.False(request.addParams("e", null));
			// Index 1 does not exist and an empty value is refused, so neither these edits nor the
			// removal changes the list.
			Assert.False(request.updateParameter(1, "k", "4"));
			Assert.False(request.updateParameter(0, "k", ""));
			Assert.False(request.removeParameter(1));

			Assert.Single(request.parameters);
			Assert.Equal("2", request.getParamValue("k"));
		}
	}
}
