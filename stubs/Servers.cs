// Stand-in for the servers the game talks to: one small HTTP server on a loopback port, used as
// the HTTP proxy of WWW, that answers by the requested host and path, so the URLs in the scripts
// stay as written: the IP location service, the weather service and the game's leaderboard.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

public class ServerStandIn
{
	/// <summary>How many top ranks, and how many rows either side of the asked name, the list holds.</summary>
	public const int TopRows = 3, RowsAround = 2;

	readonly string lat, lon;
	readonly int weatherId;
	readonly Dictionary<string, int> best = new Dictionary<string, int>();
	TcpListener listener;

	/// <summary>Without a location the location service answers that it failed; the weather is a weather condition code.</summary>
	public ServerStandIn(string lat = null, string lon = null, int weatherId = 800)
	{
		this.lat = lat;
		this.lon = lon;
		this.weatherId = weatherId;
	}

	/// <summary>Listens on a free loopback port and points WWW at it.</summary>
	public void Start()
	{
		listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		UnityEngine.WWW.Proxy = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
		Task.Run(Accept);
	}

	public void Stop()
	{
		listener.Stop();
	}

	async Task Accept()
	{
		TcpListener own = listener;
		while (true)
		{
			TcpClient client;
			try { client = await own.AcceptTcpClientAsync(); }
			catch (Exception) { return; }
			_ = Task.Run(() => Serve(client));
		}
	}

	void Serve(TcpClient client)
	{
		using (client)
		using (NetworkStream stream = client.GetStream())
		{
			var reader = new StreamReader(stream, Encoding.UTF8);
			string[] request = (reader.ReadLine() ?? "").Split(' ');
			string host = "";
			int length = 0;
			for (string line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine())
			{
				int colon = line.IndexOf(':');
				if (colon < 0) continue;
				string name = line.Substring(0, colon).Trim().ToLowerInvariant();
				if (name == "host") host = line.Substring(colon + 1).Trim();
				if (name == "content-length") length = int.Parse(line.Substring(colon + 1).Trim());
			}
			var body = new char[length];
			for (int read = 0; read < length; )
			{
				int n = reader.Read(body, read, length - read);
				if (n <= 0) break;
				read += n;
			}

			string target = request.Length > 1 ? request[1] : "/";
			var uri = new Uri(target.StartsWith("http") ? target : "http://" + host + target);
			string json = Answer(request[0], uri, new string(body));
			byte[] content = Encoding.UTF8.GetBytes(json ?? "{\"error\":\"not found\"}");
			string head = (json == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK")
				+ "\r\nContent-Type: application/json\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n";
			stream.Write(Encoding.ASCII.GetBytes(head));
			stream.Write(content);
		}
	}

	/// <summary>The JSON answer, or null for an unknown address.</summary>
	string Answer(string method, Uri uri, string body)
	{
		switch (uri.Host + uri.AbsolutePath)
		{
			case "www.ip-api.com/json":
				return lat == null ? "{\"status\":\"fail\",\"message\":\"reserved range\"}"
					: "{\"status\":\"success\",\"lat\":" + lat + ",\"lon\":" + lon + "}";

			case "api.openweathermap.org/data/2.5/weather":
				var query = HttpUtility.ParseQueryString(uri.Query);
				return JsonSerializer.Serialize(new {
					coord = new { lat = query["lat"], lon = query["lon"] },
					weather = new[] { new { id = weatherId } }
				});

			case "leaderboard.example.com/leaderboard":
				return List(HttpUtility.ParseQueryString(uri.Query)["name"]);

			case "leaderboard.example.com/score":
				if (method != "POST") return null;
				var form = HttpUtility.ParseQueryString(body);
				lock (best)
				{
					string name = form["name"];
					int score = int.Parse(form["score"], CultureInfo.InvariantCulture);
					best[name] = best.TryGetValue(name, out int old) ? Math.Max(old, score) : score;
				}
				return "{\"status\":\"ok\"}";
		}
		return null;
	}

	/// <summary>The top ranks and the rows around the name; a rank is one more than the number of better scores.</summary>
	string List(string name)
	{
		lock (best)
		{
			var sorted = best.OrderByDescending(p => p.Value).ThenBy(p => p.Key, StringComparer.Ordinal).ToList();
			int mine = sorted.FindIndex(p => p.Key == name);
			var rows = sorted.Select((p, i) => new { rank = 1 + sorted.Count(q => q.Value > p.Value), name = p.Key, score = p.Value, i })
				.Where(r => r.i < TopRows || mine >= 0 && Math.Abs(r.i - mine) <= RowsAround)
				.Select(r => new { r.rank, r.name, r.score });
			return JsonSerializer.Serialize(new { scores = rows });
		}
	}
}
