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

	// request, form field (else a fixed value), the element of the sample user it sets: "section/item[key=field]/element"
	static readonly string[,] sSets = {
		{ "NickNameChange", "nickname", "player_info/name" },
		{ "GameStart", "play_stage", "ingameinfo/st" },
		{ "GameStart", "game_mode", "ingameinfo/gm" },
		{ "GameEnd", "game_mode", "game_result/gm" },
		{ "itemEquip", "equip_state", "equips/equip[inven_id=equip_inven_no]/state" },
		{ "itemEquip", "change_state", "equips/equip[inven_id=change_inven_no]/state" },
		{ "itemEquip", "100", "equips/equip[inven_id=remove_inven_no]/state" },
		{ "ComponuntEquip", "componunt_inven_no", "equips/equip[inven_id=inven_no]/component_id1" },
		{ "ComponuntEquip", "0", "equips/equip[inven_id=componunt_inven_no]/state" },
		{ "ComponuntRemove", "100", "equips/equip[inven_id=12]/state" },
		{ "ComponuntRemove", "0", "equips/equip[inven_id=inven_no]/component_id1" },
		{ "ComponuntRemove", "7500", "player_info/gold" },
		{ "InventoryExtend", "45", "player_info/max_inven" },
		{ "InventoryExtend", "150", "player_info/gem" },
		{ "UserQuestComplete", "2", "qls/ql[qn=quest_no]/cf" },
		{ "DailyDungeonReset", "1", "player_info/daily_dungeon_flag" },
		{ "StageRewardGet", "5", "player_info/last_get_stage_clear_reward" },
		{ "OptionChange", "select_opt", "equips/equip[inven_id=inven_no]/change_option" },
		{ "OptionChange", "0.08", "equips/equip[inven_id=inven_no]/option_val3" },
		{ "OptionChange", "11000", "player_info/gold" },
		{ "ItemUpgrade", "4", "equips/equip[inven_id=inven_no]/level" },
		{ "ItemUpgrade", "180", "equips/equip[inven_id=inven_no]/option_val1" },
		{ "ItemPurification", "slot_no", "equips/equip[inven_id=inven_no]/state" },
		{ "ItemPurificatioGet", "100", "equips/equip[inven_id=inven_no]/state" },
		{ "ItemPurificatioGet", "0", "equips/equip[inven_id=inven_no]/identify" },
		{ "CashPurchaseStart", "shop_no", "iap/sid" },
		{ "ShopRefresh", "300", "player_info/gem" },
		{ "UserSkillManage", "2", "skills/skill[skill_no=skill_no]/skill_level" },
		{ "UserSkillEquip", "0", "skills/skill[skill_no=remove_skill_no]/equip_slot" },
		{ "UserSkillEquip", "equip_slot", "skills/skill[skill_no=equip_skill_no]/equip_slot" },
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
			if (sSets[i, 0] == name) foreach (var e in Find(sSets[i, 2], form)) e.Value = form[sSets[i, 1]] ?? sSets[i, 1];
		string path = form.AllKeys.Select(k => Path.Combine(sDir, name + "." + k + "=" + form[k] + ".xml")).FirstOrDefault(File.Exists) ?? Path.Combine(sDir, name + ".xml");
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
			if (p.Length > 1) at = at.Where(e => (string)e.Element(p[1]) == (form[p[2]] ?? p[2]));
		}
		return at.ToList();
	}
}
