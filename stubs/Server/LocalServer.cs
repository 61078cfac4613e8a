// Stand-in for the app's server: holds realtime reports and votes, answers statistics and serves a data folder on 127.0.0.1.
//
// Start: dotnet run --project stubs/Server -- --port 8085 --data <folder> [--seed <reports.json>] [--life <minutes>]
// or in-process: LocalServer.Start(port, dataDir, seedFile, lifeMinutes) / LocalServer.Stop().
// Base URL http://127.0.0.1:<port>/ ; dates are UTC "yyyy-MM-ddTHH:mm:ss" with no zone letter.
//
// GET  /realtime?id=<app guid>&lonlat=<lon>,<lat>&distance=small|med&region=<rr>&<key>=<any>
//      -> 200 application/json, an array of the held reports within 5000 m (small) or 20000 m (med):
//         [{"Id":"<guid>","Type":<int>,"Lat":<deg>,"Lon":<deg>,"Dir":<deg>,"DirType":<int>,"Speed":<km/h>,"Auto":0|1,
//           "Likes":<int>,"Dislikes":<int>,"Reliability":<0..1>,"Life":"<date>"}, ...]
//         integers bare; Lat, Lon, Dir, Speed, Reliability always with a decimal point. 400 on a bad lonlat or distance.
//         id, region and the key are not used.
// POST /realtime  body application/x-www-form-urlencoded: type=<int>&dirtype=<int>&auto=0|1&lat=<deg>&lon=<deg>&dir=<deg>&speed=<km/h>
//      (type, lat, lon required; the others default to 0) -> 200 application/json: the new record as above; 400 if bad.
// POST /vote  body application/x-www-form-urlencoded: id=<guid>&vote=like|dislike -> 200 "ok"; 400 if bad.
// GET  /stats?ids=<guid>,<guid>,... -> 200 text/xml:
//      <Contents><Poi id="<guid>"><Likes>n</Likes><Dislikes>n</Dislikes><Reliability>x</Reliability>
//      [<LastLike><date></LastLike>][<Lifetime><date></Lifetime>]</Poi>...</Contents>
//      a Poi for each asked id that is a held report or has votes; Lifetime only for held reports.
// GET  /user?onlymy=True|False&identity=<account> -> 200 the file <data>/users/<account>.txt as it is; 404 if none.
// GET  /<path> -> 200 the file <data>/<path> (camera databases, road network catalogue, its zips); 404 if none.
//      In *.xml files the text {base} is replaced by the base URL, so a catalogue can name its zips whatever the port.
//
// Reliability = (1 + likes) / (1 + likes + dislikes). A report lives --life minutes (default 60) after its posting
// and is dropped then. The seed file is a JSON array of records as above; Id, Life, Likes, Dislikes may be left out.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;
using System.Xml.Linq;

namespace SpeedtrapAlert.Server
{
	public static class LocalServer
	{
		public const double SMALL_DISTANCE = 5000.0; // m, covers the app's 2000 m reload step
		public const double MEDIUM_DISTANCE = 20000.0; // m
		const double EARTH_RADIUS = 6371000.0; // m
		const string DATE_FORMAT = "yyyy-MM-ddTHH:mm:ss";

		class Report
		{
			public Guid Id;
			public int Type, DirType;
			public bool Auto;
			public double Lat, Lon, Dir, Speed;
			public DateTime Life;
		}

		class Votes
		{
			public int Likes, Dislikes;
			public DateTime LastLike = DateTime.MinValue;
			public double Reliability => (1.0 + Likes) / (1.0 + Likes + Dislikes);
		}

		static HttpListener _Listener;
		static string _DataDir;
		static string _BaseUrl;
		static TimeSpan _Life;
		static readonly object _Lock = new object();
		static readonly List<Report> _Reports = new List<Report>();
		static readonly Dictionary<Guid, Votes> _Votes = new Dictionary<Guid, Votes>();

		public static string BaseUrl => _BaseUrl;

		public static void Main(string[] args)
		{
			int port = 8085;
			string data = ".", seed = null;
			double life = 60;
			for (int i = 0; i + 1 < args.Length; i += 2)
				switch (args[i])
				{
					case "--port": port = int.Parse(args[i + 1]); break;
					case "--data": data = args[i + 1]; break;
					case "--seed": seed = args[i + 1]; break;
					case "--life": life = double.Parse(args[i + 1], CultureInfo.InvariantCulture); break;
				}
			Start(port, data, seed, life);
			Console.WriteLine($"Listening on {_BaseUrl}, data {_DataDir}");
			Thread.Sleep(Timeout.Infinite);
		}

		public static void Start(int port, string dataDir, string seedFile = null, double lifeMinutes = 60)
		{
			lock (_Lock)
			{
				_DataDir = Path.GetFullPath(dataDir);
				_BaseUrl = $"http://127.0.0.1:{port}/";
				_Life = TimeSpan.FromMinutes(lifeMinutes);
				_Reports.Clear();
				_Votes.Clear();
				if (seedFile != null)
					using (var doc = JsonDocument.Parse(File.ReadAllText(seedFile)))
						foreach (var el in doc.RootElement.EnumerateArray())
							AddSeed(el);
			}
			var listener = new HttpListener();
			listener.Prefixes.Add(_BaseUrl);
			listener.Start();
			_Listener = listener;
			new Thread(() => Serve(listener)) { IsBackground = true }.Start();
		}

		public static void Stop()
		{
			_Listener?.Close();
			_Listener = null;
		}

		static void AddSeed(JsonElement el)
		{
			double Num(string name) => el.TryGetProperty(name, out var v) ? v.GetDouble() : 0.0;
			var report = new Report
			{
				Id = el.TryGetProperty("Id", out var id) ? Guid.Parse(id.GetString()) : Guid.NewGuid(),
				Type = (int)Num("Type"), DirType = (int)Num("DirType"), Auto = Num("Auto") != 0,
				Lat = Num("Lat"), Lon = Num("Lon"), Dir = Num("Dir"), Speed = Num("Speed"),
				Life = el.TryGetProperty("Life", out var life) ? DateTime.Parse(life.GetString(), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal) : DateTime.UtcNow + _Life
			};
			_Reports.Add(report);
			if (Num("Likes") != 0 || Num("Dislikes") != 0)
				_Votes[report.Id] = new Votes { Likes = (int)Num("Likes"), Dislikes = (int)Num("Dislikes") };
		}

		static void Serve(HttpListener listener)
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); }
				catch { return; }
				int status;
				try
				{
					lock (_Lock)
						status = Handle(ctx.Request, ctx.Response);
				}
				catch (Exception e)
				{
					status = Answer(ctx.Response, 500, "text/plain", e.Message);
				}
				Console.WriteLine($"{ctx.Request.HttpMethod} {ctx.Request.Url.PathAndQuery} -> {status}");
			}
		}

		static int Handle(HttpListenerRequest req, HttpListenerResponse resp)
		{
			string path = req.Url.AbsolutePath;
			_Reports.RemoveAll(r => r.Life < DateTime.UtcNow);
			if (req.HttpMethod == "POST")
			{
				NameValueCollection form;
				using (var reader = new StreamReader(req.InputStream, Encoding.UTF8))
					form = HttpUtility.ParseQueryString(reader.ReadToEnd());
				if (path == "/realtime")
					return PostReport(form, resp);
				if (path == "/vote")
					return PostVote(form, resp);
				return Answer(resp, 404, "text/plain", "not found");
			}
			var query = req.QueryString;
			switch (path)
			{
				case "/realtime": return GetRealtime(query, resp);
				case "/stats": return GetStats(query, resp);
				case "/user": return SendFile(resp, Path.Combine(_DataDir, "users", query["identity"] + ".txt"));
				default: return SendFile(resp, Path.Combine(_DataDir, Uri.UnescapeDataString(path).TrimStart('/')));
			}
		}

		static int GetRealtime(NameValueCollection query, HttpListenerResponse resp)
		{
			double range = query["distance"] == "small" ? SMALL_DISTANCE : query["distance"] == "med" ? MEDIUM_DISTANCE : -1;
			string[] lonlat = (query["lonlat"] ?? "").Split(',');
			if (range < 0 || lonlat.Length != 2
				|| !double.TryParse(lonlat[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double lon)
				|| !double.TryParse(lonlat[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double lat))
				return Answer(resp, 400, "text/plain", "bad lonlat or distance");
			var records = _Reports.Where(r => DistanceBetween(lat, lon, r.Lat, r.Lon) <= range).Select(ToJson);
			return Answer(resp, 200, "application/json", "[" + string.Join(",", records) + "]");
		}

		static int PostReport(NameValueCollection form, HttpListenerResponse resp)
		{
			double Num(string name) => double.Parse(form[name] ?? "0", NumberStyles.Float, CultureInfo.InvariantCulture);
			Report report;
			try
			{
				report = new Report
				{
					Id = Guid.NewGuid(), Type = int.Parse(form["type"], CultureInfo.InvariantCulture),
					DirType = (int)Num("dirtype"), Auto = Num("auto") != 0,
					Lat = double.Parse(form["lat"], CultureInfo.InvariantCulture), Lon = double.Parse(form["lon"], CultureInfo.InvariantCulture),
					Dir = Num("dir"), Speed = Num("speed"), Life = DateTime.UtcNow + _Life
				};
			}
			catch (Exception e) when (e is FormatException || e is ArgumentNullException || e is OverflowException)
			{
				return Answer(resp, 400, "text/plain", "bad report");
			}
			_Reports.Add(report);
			return Answer(resp, 200, "application/json", ToJson(report));
		}

		static int PostVote(NameValueCollection form, HttpListenerResponse resp)
		{
			string vote = form["vote"]?.ToLowerInvariant();
			if (!Guid.TryParse(form["id"], out Guid id) || (vote != "like" && vote != "dislike"))
				return Answer(resp, 400, "text/plain", "bad vote");
			if (!_Votes.TryGetValue(id, out Votes votes))
				_Votes[id] = votes = new Votes();
			if (vote == "like")
			{
				votes.Likes++;
				votes.LastLike = DateTime.UtcNow;
			}
			else
				votes.Dislikes++;
			return Answer(resp, 200, "text/plain", "ok");
		}

		static int GetStats(NameValueCollection query, HttpListenerResponse resp)
		{
			var contents = new XElement("Contents");
			foreach (string text in (query["ids"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
			{
				if (!Guid.TryParse(text, out Guid id))
					continue;
				var report = _Reports.FirstOrDefault(r => r.Id == id);
				_Votes.TryGetValue(id, out Votes votes);
				if (report == null && votes == null)
					continue;
				votes ??= new Votes();
				var poi = new XElement("Poi", new XAttribute("id", id),
					new XElement("Likes", votes.Likes),
					new XElement("Dislikes", votes.Dislikes),
					new XElement("Reliability", votes.Reliability.ToString("0.0###", CultureInfo.InvariantCulture)));
				if (votes.LastLike != DateTime.MinValue)
					poi.Add(new XElement("LastLike", votes.LastLike.ToString(DATE_FORMAT, CultureInfo.InvariantCulture)));
				if (report != null)
					poi.Add(new XElement("Lifetime", report.Life.ToString(DATE_FORMAT, CultureInfo.InvariantCulture)));
				contents.Add(poi);
			}
			return Answer(resp, 200, "text/xml", contents.ToString(SaveOptions.DisableFormatting));
		}

		static string ToJson(Report r)
		{
			_Votes.TryGetValue(r.Id, out Votes votes);
			votes ??= new Votes();
			var ci = CultureInfo.InvariantCulture;
			const string f = "0.0#####";
			return $"{{\"Id\":\"{r.Id}\",\"Type\":{r.Type},\"Lat\":{r.Lat.ToString(f, ci)},\"Lon\":{r.Lon.ToString(f, ci)},\"Dir\":{r.Dir.ToString(f, ci)},"
				+ $"\"DirType\":{r.DirType},\"Speed\":{r.Speed.ToString(f, ci)},\"Auto\":{(r.Auto ? 1 : 0)},\"Likes\":{votes.Likes},\"Dislikes\":{votes.Dislikes},"
				+ $"\"Reliability\":{votes.Reliability.ToString(f, ci)},\"Life\":\"{r.Life.ToString(DATE_FORMAT, ci)}\"}}";
		}

		static double DistanceBetween(double lat1, double lon1, double lat2, double lon2)
		{
			double toRad = Math.PI / 180.0;
			double a = Math.Pow(Math.Sin((lat2 - lat1) * toRad / 2), 2)
				+ Math.Cos(lat1 * toRad) * Math.Cos(lat2 * toRad) * Math.Pow(Math.Sin((lon2 - lon1) * toRad / 2), 2);
			return 2 * EARTH_RADIUS * Math.Asin(Math.Min(1.0, Math.Sqrt(a)));
		}

		static int SendFile(HttpListenerResponse resp, string file)
		{
			if (!File.Exists(file))
				return Answer(resp, 404, "text/plain", "not found");
			if (file.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
				return Answer(resp, 200, "text/xml", File.ReadAllText(file).Replace("{base}", _BaseUrl));
			return Answer(resp, 200, "application/octet-stream", File.ReadAllBytes(file));
		}

		static int Answer(HttpListenerResponse resp, int status, string contentType, string text)
		{
			return Answer(resp, status, contentType + "; charset=utf-8", Encoding.UTF8.GetBytes(text));
		}

		static int Answer(HttpListenerResponse resp, int status, string contentType, byte[] body)
		{
			resp.StatusCode = status;
			resp.ContentType = contentType;
			resp.ContentLength64 = body.Length;
			resp.OutputStream.Write(body, 0, body.Length);
			resp.Close();
			return status;
		}
	}
}
