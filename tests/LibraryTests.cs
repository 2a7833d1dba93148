/*
 * Tests the simpleWWW helpers that need no server: esCrypto, sHashtable conversion and deep copy,
 * the Timer, and method lists for delegates. It also covers the URL and message builders in
 * HttpConstans and the singletons. Objects are made through helpers inherited from Scene, and
 * timed checks wait in runUntil.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using simpleWWW;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class Counter : MonoSingleton<Counter>
	{
		public int inits = 0;

		/// <summary>
		/// Counts Init calls so the test can check that it ran once.
		/// </summary>
		public override void Init() { inits++; }
	}

	public class LibraryTests : Scene
	{
		[Fact]
		public void cryptoRoundTripsAndRefusesAKeyOfTheWrongLength()
		{
			string key = "0123456789abcdef0123456789abcdef";
			byte[] secret = esCrypto.encrypt("plain text é", key);

			Assert.NotEqual(Encoding.UTF8.GetBytes("plain text é"), secret);
			Assert.Equal("plain text é", esCrypto.decrypt(secret, key));
			// The short key makes both directions give null instead of throwing.
			Assert.Null(esCrypto.encrypt("plain text", "short"));
			Assert.Null(esCrypto.decrypt(secret, "short"));
		}

		[Fact]
		public void tableConvertsAddsCopiesAndPrints()
		{
			sHashtable inner = new sHashtable();
			inner.add("x", 1);
			sHashtable table = new sHashtable();
			table.add("n", 2.0);
			table.add("n", 3.0);
			table.set("list", new ArrayList { 1, inner });
			table.set("inner", inner);
			table["none"] = null;

			// The second add replaced the first, and get converts the stored 3.0 to 3 or to "3".
			Assert.Equal(3, table.get<int>("n"));
			Assert.Equal("3", table.get<string>("n"));
			Assert.Same(inner, table.get<sHashtable>("inner"));
			// A missing key gives the type's default, and a stored null gives null.
			Assert.Equal(0, table.get<int>("missing"));
			Assert.Null(table.get<string>("none"));

			sHashtable copy;
			table.deepCopy(out copy);
			// The copy is deep: nested tables and lists are new objects with equal content,
			// including a table inside a list.
			Assert.NotSame(inner, copy["inner"]);
			Assert.Equal(1, copy.get<sHashtable>("inner").get<int>("x"));
			Assert.NotSame(table["list"], copy["list"]);
			Assert.Equal(table["list"], copy["list"]);
			Assert.NotSame(inner, ((ArrayList)copy["list"])[1]);

			TextWriter console = Console.Out;
			StringWriter log = new StringWriter();
			// Console output is captured for printTable and restored in finally, so a failed
			// assertion does not leave later tests writing into the StringWriter.
			Console.SetOut(log);
			try
			{
				inner.printTable("message");
			}
			finally
			{
				Console.SetOut(console);
			}
			Assert.Equal("[message]x=1,", log.ToString().Trim());
		}

		[Fact]
		public void timerCallsItsMethodOnceTheTimeRunsOut()
		{
			Receiver target = receiver();
			simpleWWW.Timer timer = root("timer", typeof(simpleWWW.Timer)).GetComponent<simpleWWW.Timer>();
			timer.delegator.setDelegate(target, "onTimer");

			// A zero time is refused; after the timer fires, elapsed is false again.
			Assert.False(timer.startTimer(0));
			Assert.True(timer.startTimer(0.05f));
			runUntil(() => target.called);
			Assert.True(target.called);
			Assert.False(timer.elapsed);

			target.called = false;
			timer.startTimer(0.05f);
			timer.stopTimer();
			// stopTimer before the 0.05 seconds run out means no call arrives within 0.2 seconds.
			runUntil(() => target.called, 0.2);
			Assert.False(target.called);
		}

		[Fact]
		public void createTimerRemovesTheRequestWhenTheTimeRunsOut()
		{
			HttpRequest request = root("request", typeof(HttpRequest)).GetComponent<HttpRequest>();
			request.createTimer();
			request.createTimer();
			simpleWWW.Timer[] timers = request.gameObject.GetComponents<simpleWWW.Timer>();
			// A second createTimer adds no second Timer.
			Assert.Single(timers);

			timers[0].timeRemain = 0.05f;
			// Once the timer runs out, the request's object is destroyed, which the overloaded ==
			// reports as null.
			runUntil(() => request == null);
			Assert.True(request == null);
		}

		[Fact]
		public void methodListsNameTheMethodsThatFitEachServer()
		{
			Receiver target = receiver();
			GameObject obj = root("servers", typeof(SimpleHttp), typeof(HttpSvrTexture), typeof(simpleWWW.Timer));
			SimpleHttp http = obj.GetComponent<SimpleHttp>();
			HttpSvrTexture texture = obj.GetComponent<HttpSvrTexture>();
			simpleWWW.Timer timer = obj.GetComponent<simpleWWW.Timer>();

			http.retType = HttpConstans.eHttpReturnType.STRING;
			http.createMethodParameters();
			// For a STRING return, both onHttpFail and onString fit the success delegate's
			// parameters, while only onFail fits the fail delegate.
			Assert.Equal(new[] { "onHttpFail", "onString" }, methods(target, http.successDelegate));
			Assert.Equal(new[] { "onFail" }, methods(target, http.failDelegate));
			http.retType = HttpConstans.eHttpReturnType.JSON;
			http.createMethodParameters();
			Assert.Equal(new[] { "onJson" }, methods(target, http.successDelegate));
			http.retType = HttpConstans.eHttpReturnType.TEXTURE;
			http.createMethodParameters();
			Assert.Equal(new[] { "onTexture" }, methods(target, http.successDelegate));

			texture.createMethodParameters();
			Assert.Equal(new[] { "onTextureSuccess" }, methods(target, texture.successDelegate));
			Assert.Equal(new[] { "onHttpFail", "onString" }, methods(target, texture.failDelegate));
			timer.createMethodParameters();
			Assert.Equal(new[] { "onTimer" }, methods(target, timer.delegator));

			// The GameObject overload returns Method entries with their target; retType was last
			// set to TEXTURE, so only onTexture fits.
			List<MethodList.Method> found = MethodList.getMethodList(target.gameObject, typeof(void), http.successDelegate.parameters);
			Assert.Same(target, found.Single().target);
			Assert.Equal("onTexture", found.Single().name);
			// A Delegate with no target or method set creates null.
			Assert.Null(new simpleWWW.Delegate().createDelegate<SimpleHttp.onStringHttp>());
		}

		private static string[] methods(Receiver target, simpleWWW.Delegate callback)
		{
			string[] list = MethodList.getMethodList(target, typeof(void), callback.parameters);
			// The first entry is the UN_USE placeholder; the rest are sorted so reflection order
			// does not matter.
			Assert.Equal(MethodList.UN_USE, list[0]);
			return list.Skip(1).OrderBy(name => name).ToArray();
		}

		[Fact]
		public void constantsMakeUrlsAndMessages()
		{
			List<HttpConstans.HttpParam> parameters = new List<HttpConstans.HttpParam>
			{
				new HttpConstans.HttpParam { key = "a", data = "1" },
				new HttpConstans.HttpParam { key = "", data = "2" },
				new HttpConstans.HttpParam { key = "c", data = null },
				new HttpConstans.HttpParam { key = "d", data = "4" },
			};

			// Entries with an empty key or a null value are skipped, leaving a=1&d=4; makeUrl adds
			// '?' only when there is something to append.
			Assert.Equal("a=1&d=4", HttpConstans.makeParams(parameters));
			Assert.Equal("http://h/p?a=1&d=4", HttpConstans.makeUrl("http://h/p", parameters));
			Assert.Equal("http://h/p", HttpConstans.makeUrl("http://h/p", new List<HttpConstans.HttpParam>()));
			Assert.Equal("http://h/p?x=y", HttpConstans.makeUrl("http://h/p", "x=y"));
			Assert.Equal("http://h/p", HttpConstans.makeUrl("http://h/p", ""));
			Assert.Equal("[TIME_OUT]late", HttpConstans.makeErrorMessage(HttpConstans.eHttpError.TIME_OUT, "late"));
			Assert.Equal("POST", HttpConstans.methodString(HttpConstans.eMethod.POST));
			Assert.Equal("GET", HttpConstans.methodString(HttpConstans.eMethod.GET));
		}

		[Fact]
		public void singletonsAreFoundOrMade()
		{
			SimpleHttpApp app = root("app", typeof(SimpleHttpApp)).GetComponent<SimpleHttpApp>();
			Assert.Same(app, SimpleHttpApp.instance);

			Counter counter = Counter.instance;
			try
			{
				// A missing singleton is made on a new object named after its type, and reading
				// instance again neither makes another nor repeats Init.
				Assert.Equal("[Singleton]Tests.Counter", counter.gameObject.name);
				Assert.Same(counter, Counter.instance);
				Assert.Equal(1, counter.inits);
			}
			finally
			{
				// Destroyed in finally so that later tests do not find this singleton.
				UnityEngine.Object.DestroyImmediate(counter.gameObject);
			}
			// For a plain class, both reads give the same instance.
			Assert.Same(Singleton<StringBuilder>.instance, Singleton<StringBuilder>.instance);
		}
	}
}
