// Stand-in of the online score server: listens on 127.0.0.1 only, keeps scores in memory and
// answers the four pages the game posts to (submitScore.php, scoreQuery.php, dmdNameQuery.php,
// and updateCheck.php with the latest version it was started with: ScoreServer.exe PORT [VERSION]).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

public class ScoreServer
{
	public class Record
	{
		public string mission, user, group;
		public int score, time, plays;
		public long lastPlayed;
	}

	// The game's own key of score submission.
	const string KEY = "RC4_KEY_PLACEHOLDER";
	public List<Record> records = new List<Record>();
	public Dictionary<string, string> dmdNames = new Dictionary<string, string>();
	public string latestVersion = "0";
	HttpListener listener = new HttpListener();

	public static int Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 8765;
		ScoreServer server = new ScoreServer();
		if (args.Length > 1) server.latestVersion = args[1];
		server.Start(port);
		Console.WriteLine("score server on http://127.0.0.1:" + port + "/");
		System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
		return 0;
	}

	public void Start(int port)
	{
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		listener.BeginGetContext(Serve, null);
	}

	public void Stop()
	{
		listener.Close();
	}

	void Serve(IAsyncResult ar)
	{
		HttpListenerContext context;
		try { context = listener.EndGetContext(ar); listener.BeginGetContext(Serve, null); }
		catch (Exception) { return; }
		string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
		Dictionary<string, string> form = new Dictionary<string, string>();
		foreach (string pair in body.Split('&'))
		{
			string[] kv = pair.Split(new char[] { '=' }, 2);
			if (kv.Length == 2) form[Unescape(kv[0])] = Unescape(kv[1]);
		}
		string path = context.Request.Url.AbsolutePath;
		string answer;
		lock (this)
		{
			if (path.EndsWith("/submitScore.php")) answer = Submit(Get(form, "scoredata"));
			else if (path.EndsWith("/scoreQuery.php")) answer = Query(Get(form, "gameUID"), Get(form, "sort"), Get(form, "timefilter"), Get(form, "userfilter"), Get(form, "groupfilter"));
			else if (path.EndsWith("/dmdNameQuery.php")) answer = NameQuery(Get(form, "gameUID"));
			else if (path.EndsWith("/updateCheck.php")) answer = "VER=" + latestVersion;
			else { context.Response.StatusCode = 404; answer = "not found"; }
		}
		byte[] bytes = Encoding.UTF8.GetBytes(answer);
		context.Response.ContentLength64 = bytes.Length;
		context.Response.OutputStream.Write(bytes, 0, bytes.Length);
		context.Response.Close();
	}

	static string Unescape(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }

	static string Get(Dictionary<string, string> form, string name)
	{
		string v;
		return form.TryGetValue(name, out v) ? v : string.Empty;
	}

	// 1 stored, 2 the DMD name belongs to another mission, 3 and a message for bad data.
	public string Submit(string hex)
	{
		string text;
		try
		{
			byte[] bytes = new byte[hex.Length / 2];
			for (int i = 0; i < bytes.Length; i++) bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
			text = Encoding.UTF8.GetString(RC4.Cipher(KEY, bytes));
		}
		catch (Exception) { return "3 Bad data"; }
		int end = text.LastIndexOf('\n');
		string[] f = text.Split('\n');
		if (end < 0 || f.Length != 14 || MD5.Hash(Encoding.UTF8.GetBytes(text.Substring(0, end + 1))) != text.Substring(end + 1)) return "3 Bad data";
		int score, time, plays;
		long lastPlayed;
		if (f[5].Trim() == string.Empty || !int.TryParse(f[7], out score) || !int.TryParse(f[8], out time) || !int.TryParse(f[9], out plays) || !long.TryParse(f[10], out lastPlayed)) return "3 Bad data";
		string mission = f[1], name = f[11];
		if (name != string.Empty)
		{
			foreach (KeyValuePair<string, string> kv in dmdNames)
			{
				if (kv.Key != mission && string.Equals(kv.Value, name, StringComparison.OrdinalIgnoreCase)) return "2";
			}
			dmdNames[mission] = name;
		}
		Record r = records.Find(delegate(Record x) { return x.mission == mission && x.user == f[5]; });
		if (r == null)
		{
			r = new Record();
			r.mission = mission;
			r.user = f[5];
			r.score = score;
			r.time = time;
			records.Add(r);
		}
		r.group = f[6];
		r.score = Math.Max(r.score, score);
		if (time > 0 && (r.time <= 0 || time < r.time)) r.time = time;
		r.plays = plays;
		r.lastPlayed = lastPlayed;
		return "1";
	}

	// Scores of a mission: by score high first, or by time low first; filtered by when they were
	// last played (1: 3 days, 2: a week) and by part of the user's or group's name.
	public string Query(string mission, string sort, string timefilter, string userfilter, string groupfilter)
	{
		long since = timefilter == "1" ? DateTime.UtcNow.AddDays(-3).Ticks : (timefilter == "2" ? DateTime.UtcNow.AddDays(-7).Ticks : long.MinValue);
		List<Record> found = records.FindAll(delegate(Record r)
		{
			return r.mission == mission && r.lastPlayed >= since
				&& r.user.IndexOf(userfilter, StringComparison.OrdinalIgnoreCase) >= 0
				&& (r.group == null ? string.Empty : r.group).IndexOf(groupfilter, StringComparison.OrdinalIgnoreCase) >= 0;
		});
		found.Sort(delegate(Record a, Record b)
		{
			int c = sort == "time" ? a.time.CompareTo(b.time) : b.score.CompareTo(a.score);
			return c != 0 ? c : (sort == "time" ? b.score.CompareTo(a.score) : a.time.CompareTo(b.time));
		});
		XmlDocument doc = new XmlDocument();
		XmlElement root = XMLHelper.WriteNode(doc, "records");
		for (int i = 0; i < found.Count; i++)
		{
			XmlElement rec = XMLHelper.WriteNode(root, "record");
			XMLHelper.WriteNode(rec, "rank", i + 1);
			XMLHelper.WriteNode(rec, "user", found[i].user);
			XMLHelper.WriteNode(rec, "time", found[i].time);
			XMLHelper.WriteNode(rec, "score", found[i].score);
			XMLHelper.WriteNode(rec, "plays", found[i].plays);
		}
		return doc.OuterXml;
	}

	public string NameQuery(string mission)
	{
		XmlDocument doc = new XmlDocument();
		XmlElement root = XMLHelper.WriteNode(doc, "record");
		string name;
		XMLHelper.WriteNode(root, "missionName", dmdNames.TryGetValue(mission, out name) ? name : string.Empty);
		return doc.OuterXml;
	}
}
