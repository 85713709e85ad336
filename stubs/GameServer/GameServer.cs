// Stand-in for the game's server on 127.0.0.1, answering from the data files beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Web;
using System.Xml.Linq;

public static class GameServer
{
	public static List<string> Log = new List<string>();

	// request, form field, the element of the sample user it sets: "section/item[key=field]/element"
	static readonly string[,] sSets = {
		{ "NickNameChange", "nickname", "player_info/name" },
		{ "GameStart", "play_stage", "ingameinfo/st" },
		{ "GameStart", "game_mode", "ingameinfo/gm" },
	};

	static readonly string sDir = Path.Combine(AppContext.BaseDirectory, "Data");
	static string sUrl;
	static XElement sUser;

	public static string Start()
	{
		if (sUrl != null) return sUrl;
		var t = new TcpListener(IPAddress.Loopback, 0);
		t.Start();
		int port = ((IPEndPoint)t.LocalEndpoint).Port;
		t.Stop();
		var h = new HttpListener();
		h.Prefixes.Add(sUrl = "http://127.0.0.1:" + port + "/");
		h.Start();
		if (sUser == null) LoadUser("user.xml");
		new Thread(() => { while (true) Answer(h.GetContext()); }) { IsBackground = true }.Start();
		return sUrl;
	}

	public static void LoadUser(string file)
	{
		sUser = XElement.Load(Path.Combine(sDir, file));
	}

	static void Answer(HttpListenerContext c)
	{
		string name = c.Request.Url.Segments.Last();
		var form = HttpUtility.ParseQueryString(new StreamReader(c.Request.InputStream).ReadToEnd());
		string line = name + string.Concat(form.AllKeys.Select(k => " " + k + "=" + form[k]));
		lock (Log) Log.Add(line);
		Console.Error.WriteLine("server: " + line);
		for (int i = 0; i < sSets.GetLength(0); i++)
			if (sSets[i, 0] == name) foreach (var e in Find(sSets[i, 2], form)) e.Value = form[sSets[i, 1]];
		string path = Path.Combine(sDir, name + ".xml");
		if (!File.Exists(path))
		{
			Console.Error.WriteLine("server: no Data/" + name + ".xml");
			c.Response.StatusCode = 404;
			c.Response.Close();
			return;
		}
		var reply = XElement.Parse(File.ReadAllText(path).Replace("{url}", sUrl));
		foreach (var u in reply.Elements("use").ToList())
			u.ReplaceWith(u.Value.Split(' ', StringSplitOptions.RemoveEmptyEntries).SelectMany(s => sUser.Elements(s)));
		c.Response.Close(System.Text.Encoding.UTF8.GetBytes(reply.ToString()), false);
	}

	static IEnumerable<XElement> Find(string path, System.Collections.Specialized.NameValueCollection form)
	{
		IEnumerable<XElement> at = new[] { sUser };
		foreach (var step in path.Split('/'))
		{
			var p = step.Split('[', '=', ']');
			at = at.Elements(p[0]);
			if (p.Length > 1) at = at.Where(e => (string)e.Element(p[1]) == form[p[2]]);
		}
		return at.ToList();
	}
}
