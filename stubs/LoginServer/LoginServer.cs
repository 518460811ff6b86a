// Stand-in for the game's web login service (addscore.php, display.php): accounts in memory, answers as the PHP did.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Text;
using System.Threading;

public static class LoginServer
{
	public static readonly ConcurrentDictionary<string, string> accounts = new();

	public static void Main(string[] args)
	{
		Start(args.Length > 0 ? int.Parse(args[0]) : 8080);
		Thread.Sleep(Timeout.Infinite);
	}

	public static HttpListener Start(int port)
	{
		var listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		listener.BeginGetContext(Answer, listener);
		return listener;
	}

	static void Answer(IAsyncResult result)
	{
		var listener = (HttpListener)result.AsyncState;
		var context = listener.EndGetContext(result);
		listener.BeginGetContext(Answer, listener);
		var query = context.Request.QueryString;
		var username = query["username"] ?? "";
		string answer = "";
		if (context.Request.Url.AbsolutePath == "/addscore.php") accounts.TryAdd(username, query["password"]);
		else if (!accounts.TryGetValue(username, out var password)) answer = "Username not in database";
		else answer = password == query["password2"] ? username : "Wrong Password";
		context.Response.Close(Encoding.UTF8.GetBytes("\uFEFF" + answer), false);
	}
}
