// Stand-in for the daily challenge's time server (its address and answer are not in the game's code): a tiny HTTP
// server on this machine that answers any request with today's date as plain text, yyyy-MM-dd.
// Usage: dotnet run --project stubs/TimeServer [port]   (port 8765 by default, DailyChallenge.timeServerUrl)
using System;
using System.Globalization;
using System.Net;
using System.Text;
using System.Threading;

public static class TimeServer
{
	public static void Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 8765;
		Start(port);
		Console.WriteLine("Time server on http://localhost:" + port + "/");
		Thread.Sleep(Timeout.Infinite);
	}

	// Serves on a thread of its own until the returned listener is stopped
	public static HttpListener Start(int port)
	{
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://localhost:" + port + "/");
		listener.Start();
		new Thread(() => Serve(listener)) { IsBackground = true }.Start();
		return listener;
	}

	static void Serve(HttpListener listener)
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = listener.GetContext();
			}
			catch (Exception)
			{
				return; // the listener was stopped
			}
			byte[] body = Encoding.UTF8.GetBytes(DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
			context.Response.ContentType = "text/plain";
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}
	}
}
