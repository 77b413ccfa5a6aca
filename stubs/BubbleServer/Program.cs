// Stand-in for the game's server, not the server itself: answers the two requests init.cs makes,
// from this machine's clock. The game reaches it through http_proxy=http://127.0.0.1:8095, so the
// listener sees the proxy-form request for bubble-server.example and answers by its path.
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;

public class BubbleServer
{
	readonly HttpListener listener = new HttpListener();

	public BubbleServer(int port)
	{
		listener.Prefixes.Add("http://*:" + port + "/");
		listener.Start();
		Task.Run(Serve);
	}

	public void Stop() => listener.Close();

	async Task Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext c;
			try { c = await listener.GetContextAsync(); }
			catch (Exception) { return; }
			string body = c.Request.Url.AbsolutePath switch
			{
				"/bubblepop/connection.php" => "1",
				"/bubblepop/time.php" => DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(),
				_ => null
			};
			c.Response.StatusCode = body == null ? 404 : 200;
			byte[] bytes = Encoding.UTF8.GetBytes(body ?? "");
			c.Response.OutputStream.Write(bytes, 0, bytes.Length);
			c.Response.Close();
		}
	}

	public static void Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 8095;
		new BubbleServer(port);
		Console.WriteLine("bubble server stand-in on port " + port);
		Task.Delay(-1).Wait();
	}
}
