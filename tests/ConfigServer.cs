using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// The config and image servers of the URLs written in the game, for the tests: an HTTP proxy on
/// loopback that http_proxy points at before any test runs. A GET is answered from files, keyed
/// by the URL's path without its query ("/a/b/" for a folder), else 404; hits counts answers.
/// </summary>
public static class ConfigServer {

	public static readonly ConcurrentDictionary<string, byte[]> files = new ConcurrentDictionary<string, byte[]>();
	public static readonly ConcurrentDictionary<string, int> hits = new ConcurrentDictionary<string, int>();

	[ModuleInitializer]
	internal static void Start() {
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
		Environment.SetEnvironmentVariable("no_proxy", null);
		Environment.SetEnvironmentVariable("NO_PROXY", null);
		Task.Run(async () => {
			while (true) {
				TcpClient client = await listener.AcceptTcpClientAsync();
				_ = Task.Run(() => Answer(client));
			}
		});
	}

	static void Answer(TcpClient client) {
		try {
			using (client) {
				NetworkStream stream = client.GetStream();
				stream.ReadTimeout = stream.WriteTimeout = 5000;
				StreamReader reader = new StreamReader(stream, Encoding.ASCII);
				string[] request = (reader.ReadLine() ?? "").Split(' ');
				for (string line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine()) { }
				Uri uri;
				string path = request.Length > 1 && Uri.TryCreate(request[1], UriKind.Absolute, out uri) ? uri.AbsolutePath : "";
				byte[] body;
				bool found = files.TryGetValue(path, out body);
				body = found ? body : new byte[0];
				byte[] head = Encoding.ASCII.GetBytes((found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found")
					+ "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
				stream.Write(head, 0, head.Length);
				stream.Write(body, 0, body.Length);
				hits.AddOrUpdate(path, 1, (key, n) => n + 1);
			}
		} catch (IOException) {
		}
	}
}
