// Stand-in for the game's HTTP server (not rebuilt): listens on 127.0.0.1 and answers POST/GET /_slg_<name>
// with the file <data folder>/_slg_<name>.json, gzip-compressed as the client's Utility.UnzipString reads it.
// Any other path is answered with that file of the data folder as it is (the version file, the version record,
// downloaded assets). A path with no file answers 404. Each request's form fields are printed to standard output.
// Usage: dotnet run --project stubs/GameServer -- <data folder> [port]
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
	public sealed class Server : IDisposable
	{
		readonly HttpListener m_Listener = new HttpListener();
		readonly string m_DataDir;
		readonly TextWriter m_Log;

		public int Port { get; }
		public string Url { get { return "http://127.0.0.1:" + Port; } }

		public Server(string dataDir, int port = 0, TextWriter log = null)
		{
			m_DataDir = dataDir;
			m_Log = log ?? Console.Out;
			Port = port != 0 ? port : FreePort();
			m_Listener.Prefixes.Add(Url + "/");
			m_Listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		void Serve()
		{
			while (m_Listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = m_Listener.GetContext(); }
				catch (Exception) { return; }
				try { Answer(ctx); }
				catch (Exception e) { m_Log.WriteLine("error: " + e.Message); }
				finally { ctx.Response.Close(); }
			}
		}

		void Answer(HttpListenerContext ctx)
		{
			string name = ctx.Request.Url.AbsolutePath.Trim('/');
			string form;
			using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) form = reader.ReadToEnd();
			lock (m_Log)
			{
				m_Log.WriteLine("request " + name);
				foreach (string pair in form.Split('&', StringSplitOptions.RemoveEmptyEntries))
				{
					string[] kv = pair.Split('=', 2);
					m_Log.WriteLine("  " + Uri.UnescapeDataString(kv[0]) + " = " + (kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : ""));
				}
				m_Log.Flush();
			}
			bool command = name.StartsWith("_slg_");
			string file = Path.Combine(m_DataDir, command ? name + ".json" : name);
			if (name.Contains("..") || !File.Exists(file))
			{
				ctx.Response.StatusCode = 404;
				return;
			}
			byte[] body = command ? Gzip(File.ReadAllBytes(file)) : File.ReadAllBytes(file);
			ctx.Response.ContentType = "application/octet-stream";
			ctx.Response.ContentLength64 = body.Length;
			ctx.Response.OutputStream.Write(body, 0, body.Length);
		}

		static byte[] Gzip(byte[] data)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				using (GZipStream z = new GZipStream(ms, CompressionLevel.Optimal, true)) z.Write(data, 0, data.Length);
				return ms.ToArray();
			}
		}

		public void Dispose() { m_Listener.Close(); }

		public static void Main(string[] args)
		{
			if (args.Length < 1) { Console.Error.WriteLine("usage: GameServer <data folder> [port]"); Environment.Exit(2); }
			using (Server server = new Server(Path.GetFullPath(args[0]), args.Length > 1 ? int.Parse(args[1]) : 0))
			{
				Console.WriteLine("listening on " + server.Url + " (set GAME_SERVER_URL=" + server.Url + ")");
				Console.Out.Flush();
				Thread.Sleep(Timeout.Infinite);
			}
		}
	}
}
