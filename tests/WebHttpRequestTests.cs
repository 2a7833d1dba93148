/*
 * Checks WebHttpRequest against a local TestServer. Parameters go into the query for GET and into
 * the body for POST, and request returns the response body, or null with the reason in errMsg.
 */
using System.Diagnostics;
using simpleWWW;
using Xunit;

namespace Tests
{
	public class WebHttpRequestTests
	{
		[Fact]
		public void getAndPostReturnTheBody()
		{
			using (TestServer server = new TestServer(TestServer.echo))
			{
				string errMsg = null;
				WebHttpRequest get = new WebHttpRequest(server.url + "get", HttpConstans.eMethod.GET, 5);
				get.addParams("a", "1");
				get.addParams("b", "2");
				// Parameters are joined in the order they were added; the body is empty, so the
				// echo ends at the newline.
				Assert.Equal("GET /get?a=1&b=2\n", get.request(ref errMsg));

				WebHttpRequest post = new WebHttpRequest(server.url + "post", HttpConstans.eMethod.POST, 5);
				post.addParams("a", "1");
				Assert.Equal("POST /post\na=1", post.request(ref errMsg));
				Assert.Null(errMsg);
			}
		}

		[Fact]
		public void failuresGiveNullWithTheReason()
		{
			// Only /bad gets an answer, so a request to any other path waits until its timeout.
			using (TestServer server = new TestServer(c => { if (c.Request.Url.AbsolutePath == "/bad") TestServer.reply(c, 400, "bad input"); }))
			{
				string errMsg = null;
				Assert.Null(new WebHttpRequest(server.url + "bad", HttpConstans.eMethod.GET, 5).request(ref errMsg));
				Assert.Equal("bad input", errMsg);

				errMsg = null;
				Stopwatch clock = Stopwatch.StartNew();
				Assert.Null(new WebHttpRequest(server.url + "silent", HttpConstans.eMethod.GET, 0.5f).request(ref errMsg));
				// The lower bound shows the 0.5 second timeout was waited out rather than failing
				// at once.
				Assert.InRange(clock.Elapsed.TotalSeconds, 0.45, 5);
				Assert.NotNull(errMsg);

				errMsg = null;
				// An empty URL gives null but leaves errMsg unset.
				Assert.Null(new WebHttpRequest("", HttpConstans.eMethod.GET, 5).request(ref errMsg));
				Assert.Null(errMsg);
			}
		}
	}
}
