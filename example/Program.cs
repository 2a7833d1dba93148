/*
 * Runs one HTTP request from the command line. It checks the arguments, builds an app object whose
 * child holds the request component and a SimpleHttp set to the chosen return type, and points the
 * success and fail callbacks at a Receiver. It then pumps engine frames until the Receiver reports
 * or time runs out, returning 0 only on success.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using simpleWWW;
using UnityEngine;

// Does the part a scene would: builds the objects, sends one request and runs frames until a reply comes.
public class Receiver : MonoBehaviour
{
	public bool done = false;
	public bool failed = false;

	public void onString(string data)
	{
		Console.WriteLine(data);
		done = true;
	}

	public void onJson(object data)
	{
		if (data is sHashtable)
		{
			foreach (DictionaryEntry kv in (sHashtable)data)
			{
				Console.WriteLine(kv.Key + " = " + kv.Value);
			}
		}
		else if (data is ArrayList)
		{
			foreach (object item in (ArrayList)data)
			{
				Console.WriteLine(item);
			}
		}
		else
		{
			Console.WriteLine(data);
		}
		done = true;
	}

	public void onTexture(Texture2D tex)
	{
		Console.WriteLine(tex == null ? "no texture" : tex.width + " x " + tex.height);
		done = true;
	}

	public void onFail(string uniqueName, string message)
	{
		Console.WriteLine(uniqueName + ": " + message);
		// Sets done as well, so a failure also ends the frame loop in Main.
		failed = true;
		done = true;
	}
}

public static class Program
{
	public static int Main(string[] args)
	{
		HttpConstans.eHttpReturnType retType;
		// TryParse ignores case and also accepts a number such as "7", which IsDefined then turns
		// away when it names no member.
		if (args.Length != 2 || !Enum.TryParse(args[1], true, out retType) || !Enum.IsDefined(typeof(HttpConstans.eHttpReturnType), retType))
		{
			Console.WriteLine("usage: example URL string|json|texture");
			return 1;
		}

		GameObject app = new GameObject("SimpleHttpApp", typeof(SimpleHttpApp));
		GameObject obj = new GameObject("example");
		obj.transform.parent = app.transform;
		HttpRequest request = retType == HttpConstans.eHttpReturnType.TEXTURE ? obj.AddComponent<HttpTexture>() : obj.AddComponent<HttpRequest>();
		request.mainUrl = args[0];
		request.method = HttpConstans.eMethod.GET;
		obj.AddComponent<SimpleHttp>().retType = retType;
		obj.GetComponent<SimpleHttp>().uniqueName = "example";
		Receiver receiver = new GameObject("receiver").AddComponent<Receiver>();

		SimpleHttp http = SimpleHttpApp.getHttp("example");
		// Indexed by the return type's numeric value, so this order must follow the order of
		// eHttpReturnType's members.
		string[] methods = { "onString", "onJson", "onTexture" };
		http.setSuccessDelegate(receiver, methods[(int)retType]);
		http.setFailDelegate(receiver, "onFail");
		http.request();

		Stopwatch clock = Stopwatch.StartNew();
		// The extra second past the request's own timeOut gives its timeout failure time to arrive
		// through onFail; only after that does the loop give up, and the exit code becomes 1.
		while (!receiver.done && clock.Elapsed.TotalSeconds < request.timeOut + 1)
		{
			Engine.runFrame();
			Thread.Sleep(10);
		}
		return receiver.done && !receiver.failed ? 0 : 1;
	}
}
