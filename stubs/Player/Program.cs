// The Unity player's part: scenes, frame loop, typed commands, screen.
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public static string Url;

	public static void Main(string[] args)
	{
		string user = "user.xml", url = null, signin = null;
		bool fresh = false;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--user") user = args[++i];
			else if (args[i] == "--server") url = args[++i];
			else if (args[i] == "--fresh") fresh = true;
			else if (args[i] == "--signin") signin = args[++i];
		}
		Boot(user, fresh, url);
		EngineHost.SocialId = signin;
		Console.Write(Run("wait 1"));
		for (string line; !EngineHost.QuitCalled && (line = Console.ReadLine()) != null && line.Trim() != "quit";)
		{
			Console.WriteLine("> " + line);
			Console.Write(Run(line));
		}
		if (EngineHost.QuitCalled) Console.WriteLine("(the game quit)");
	}

	public static void Boot(string user = "user.xml", bool fresh = false, string url = null)
	{
		EngineHost.Reset();
		Url = url ?? GameServer.Start();
		GameServer.LoadUser(user);
		GameServer.Log.Clear();
		UserdataContainer.instance = new UserdataContainer();
		MetadataContainer.instance = new MetadataContainer();
		DataMng.instance = new DataMng();
		if (!fresh) DataMng.instance.SetTutorial(false);
		EngineHost.RegisterScene(TitleScene.Name, TitleScene.Build);
		EngineHost.RegisterScene("camp_new", CampScene.Build);
		EngineHost.RegisterScene("play", PlayScene.Build);
		SceneManager.LoadScene(TitleScene.Name);
		EngineHost.Frame();
	}

	public static string Run(string command)
	{
		var w = command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		switch (w.Length > 0 ? w[0] : "")
		{
			case "tap":
				var cm = w[1].Split('.');
				var on = cm[0].Split('/');
				var c = Roots.SelectMany(g => g.GetComponentsInChildren<MonoBehaviour>()).FirstOrDefault(b => b.GetType().Name == on[^1] && b.enabled && (on.Length == 1 || b.name == on[0]));
				if (c == null) return "no active " + cm[0] + "\n";
				var m = c.GetType().GetMethods().FirstOrDefault(x => x.Name == cm[1] && x.GetParameters().Length == w.Length - 2);
				if (m == null) return "no method " + w[1] + "\n";
				var p = m.GetParameters().Select(x => x.ParameterType).ToArray();
				var a = w.Length > 2 ? w[2].Trim('"') : null;
				try { m.Invoke(c, p.Length == 0 ? null : new[] { p[0] == typeof(GameObject) ? c.transform.Find(a).gameObject : p[0].IsEnum ? Enum.Parse(p[0], a) : Convert.ChangeType(a, p[0], System.Globalization.CultureInfo.InvariantCulture) }); }
				catch (Exception x) { return (x.InnerException ?? x).Message + "\n"; }
				EngineHost.Frame();
				return "";
			case "key":
				EngineHost.PressKey(Enum.Parse<KeyCode>(w[1]));
				EngineHost.Frame();
				return "";
			case "wait":
				EngineHost.Run(float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture));
				return "";
			case "show":
				var s = new StringBuilder();
				var cs = Roots.SelectMany(g => g.GetComponentsInChildren<MonoBehaviour>()).Where(b => b.enabled).ToLookup(b => b.gameObject);
				foreach (var g in Roots) Show(g.transform, 0, s, cs);
				return s.ToString();
		}
		return "commands: tap [<Object>/]<Component>.<Method> [arg], key <KeyCode>, wait <seconds>, show, quit\n";
	}

	static GameObject[] Roots { get { return EngineHost.Objects.Where(g => g.transform.parent == null && g.activeSelf).ToArray(); } }

	static bool Show(Transform t, int depth, StringBuilder s, ILookup<GameObject, MonoBehaviour> cs)
	{
		if (!t.gameObject.activeSelf) return false;
		int at = s.Length;
		s.Append(' ', depth * 2).Append(t.name);
		int head = s.Length;
		foreach (var c in cs[t.gameObject])
		{
			if (c is UILabel l && l.text != "") s.Append(" \"").Append(l.text.Replace("\n", "\\n")).Append('"');
			else if (c is UISprite p && p.spriteName != "") s.Append(" <").Append(p.spriteName).Append('>');
			else if (c.GetType().Assembly == typeof(UIMng).Assembly) s.Append(" [").Append(c.GetType().Name).Append(']');
		}
		bool keep = s.Length > head;
		s.Append('\n');
		for (int i = 0; i < t.childCount; i++) keep |= Show(t.GetChild(i), depth + 1, s, cs);
		if (!keep) s.Length = at;
		return keep;
	}
}
