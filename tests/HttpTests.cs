using System.Collections;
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
				Receiver target = receiver();
				SimpleHttp http = simpleHttp<HttpRequest>(server.url + "hello", HttpConstans.eHttpReturnType.STRING, target, "onString");
				http.gameObject.GetComponent<HttpRequest>().addParams("a", "1");
				string raised = null;
				http.eStringHttp += data => raised = data;

				Assert.True(http.request());
				runUntil(() => target.called);

				Assert.Equal("GET /hello?a=1\n", target.result);
				Assert.Equal(target.result, raised);
				Assert.Null(SimpleHttpApp.getHttp("unknown"));
			}
		}
	}
}
