/*
 * Tests of a stage's combat, stuff, pets, death and clear, built on the StageTests helpers (Play,
 * Tile, Walk, Steps, Stage, Hud). Fight prepares every test in the same order: it starts the stage
 * and the game server, forces every monster meta onto one prefab with given stats, and gives
 * skeletons animations that carry hit events. It then adds four drop items and equips the player.
 * MonTile and PutBelow place a monster point or stuff on a tile. About 4.5 s of engine time then
 * let things spawn before the player walks. Assertions read the HUD followers' labels and bars,
 * DataMng's HP and MP, and GameServer.Log.
 */
using System.Linq;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static StageTests;

// The stage (issue 9): monsters, combat, stuff, pets, death, clear and the item pick, on "play" built as the Player builds it.
public class CombatTests
{
	// What a prefab's skeleton holds beyond a blank one: animations with their events ("Attack1:Monster_Hit").
	static void Anims(string prefab, params string[] anims)
	{
		// The data asset is replaced, so a second call on the same prefab drops the animations an
		// earlier call added. Each entry is split at ':' into a name and its events:
		// "Attack1:Monster_Hit" gives a 0.5 s Attack1 with one Monster_Hit event at 0.2 s.
		SkeletonAnimation s = Resources.Load<GameObject>(prefab).GetComponentInChildren<SkeletonAnimation>();
		s.skeletonDataAsset = new SkeletonDataAsset();
		foreach (string a in anims)
		{
			string[] p = a.Split(':');
			s.skeletonDataAsset.GetSkeletonData(false).Animations.Add(new Spine.Animation(p[0], 0.5f, p.Skip(1).Select(e => new Spine.Event(0.2f, new EventData(e))).ToArray()));
		}
	}

	// A stage (with the game server) whose monsters all come from Monster0101 (big 0201, boss 05xx) with these stats; the player
	// has 100 HP, 50 MP, 30 damage, 5 armour and may find four items (grades 0-3).
	static void Fight(int hp = 100, int dmg = 12, int stage = 1, int mode = 1, int boss = 0)
	{
		// Play must run first, because the stage it builds is what the metas, prefabs and gear
		// below are applied to.
		Play(stage, mode, boss);
		new GameObject("NetworkMng").AddComponent<NetworkMng>().SetServerUrl(GameServer.Start() + "game/");
		GameServer.LoadUser("user.xml");
		GameServer.Log.Clear();
		// The extra meta has the stage number as id and type 5. It is added before the loop, so it
		// gets the forced prefab and stats too, and the Monster05xx prefab below is loaded for it.
		MetadataContainer.instance.MonsterMetas.Add(new MonsterMeta { id = stage, type = 5 });
		foreach (MonsterMeta m in MetadataContainer.instance.MonsterMetas)
		{
			// Every meta is pointed at prefab 101 and given option 1 = hp, 7 = dmg and 15 = 2, the
			// monster's HP, damage and armour.
			m.prefab = 101;
			m.option_id1 = 1; m.option_val1 = hp;
			m.option_id2 = 7; m.option_val2 = dmg;
			m.option_id3 = 15; m.option_val3 = 2;
		}
		// D2 pads the stage number, so stage 1 loads Monster0501 and stage 41 loads Monster0541.
		foreach (string m in new[] { "Monster0101", "Monster0201", "Monster05" + stage.ToString("D2") }) Monster(m, "Attack1:Monster_Hit");
		Anims("Player", "Attack1_Fist:Hit", "Attack2_Fist:Hit", "Skill2_Fist:Hit", "Skill4_Fist:Hit", "Skill6_Fist:Hit");
		// These are drops tid 1-4 with ids 101-104 and grades (gid) 0-3. The boss test expects the
		// last one, sent as 4;104;3.
		for (int i = 0; i < 4; i++)
		{
			UserdataContainer.instance.DropItemInfo.Add(new InGameInfoDropItems { tid = i + 1, id = 101 + i, gid = i });
			MetadataContainer.instance.EquipMetas[101 + i] = new EquipMeta { id = 101 + i, category = 1, img_name = "Item_" + i };
		}
		// Option 7 = 30 and option 15 = 5 give the player 30 damage and 5 armour. Against the
		// monster's 2 armour and 12 damage this yields the 28 and 7 seen throughout.
		Gear(7, 30, 15, 5);
	}

	// A monster prefab: MonCtrl with its parts, a skeleton and its renderer; no more (a lookup finds only what it holds).
	static GameObject Monster(string name, params string[] anims)
	{
		GameObject m = Resources.Load<GameObject>(name);
		m.GetComponent<MonCtrl>();
		m.AddComponent<MeshRenderer>();
		Anims(name, anims);
		EngineHost.MarkPlaceholder(m, false);
		return m;
	}

	// Equipment with these options (id, value, ...) on the player.
	static void Gear(params float[] options)
	{
		Equipment e = new Equipment { state = 2 };
		// Options come in id/value pairs, so the array must hold an even count. Pair n (from 1) is
		// written by reflection to option_idn and option_valn: Gear(7, 30, 15, 5) sets option_id1
		// = 7, option_val1 = 30, option_id2 = 15 and option_val2 = 5.
		for (int i = 0; i < options.Length; i += 2)
		{
			typeof(Equipment).GetField("option_id" + (i / 2 + 1)).SetValue(e, (int)options[i]);
			typeof(Equipment).GetField("option_val" + (i / 2 + 1)).SetValue(e, options[i + 1]);
		}
		UserdataContainer.instance.Equip.Add(e);
		// Each call adds another equipped item (state 2) and does not replace earlier ones, so a
		// test's Gear stacks on Fight's. Re-applying the loaded user data makes the new options
		// count.
		DataMng.instance.ApplyData(Constant.DataEvent.Loading_User_Finish);
	}

	// A tile of the first map (at 0.6, 1.4 it is under the player's right sensor) with a monster point on it.
	static GameObject MonTile(float x = 0.6f, float y = 1.4f, Constant.MonsterType type = Constant.MonsterType.Stand, string map = "Map01_1")
	{
		// The offsets are added to the given position, so the default (0.6, 1.4) is passed to Tile
		// as (8.76, 5.59).
		GameObject tile = Tile(map, x + 8.16f, y + 4.19f);
		GameObject point = new GameObject("MonPoint");
		point.transform.SetParent(tile.transform, false);
		point.AddComponent<SpriteRenderer>();
		point.AddComponent<MonPointCtrl>().MonsterType = type;
		GameObject sens = new GameObject("Sens");
		sens.SetActive(false);
		sens.transform.SetParent(point.transform, false);
		sens.AddComponent<MonPointSens>();
		// Only a StandBig point gets the 0.5 radius that reaches the rows below it; every other
		// type gets 0.01, which covers just its own place.
		Big(sens, type == Constant.MonsterType.StandBig ? 0.5f : 0.01f);
		return tile;
	}

	// A sensor over the four tiles of a big monster: its own and the three below.
	static void Big(GameObject sens, float radius = 0.5f)
	{
		CircleCollider2D c = sens.AddComponent<CircleCollider2D>();
		c.radius = radius;
		// The centre lies 0.58 below the holder, the step between the tile rows used in these
		// tests (1.98, 1.4, 0.82).
		c.offset = new Vector2(0f, -0.58f);
	}

	/// <summary>
	/// The search starts from every root object and includes their children, so a monster is found
	/// wherever it hangs under a tile. Each read builds a new array.
	/// </summary>
	static MonCtrl[] Mons { get { return EngineHost.Objects.Where(g => g.transform.parent == null).SelectMany(g => g.GetComponentsInChildren<MonCtrl>()).ToArray(); } }

	// The numbers and the HP bar over a player or monster.
	static string Said(Transform target)
	{
		// Gathers the labels of every HUD follower aimed at the target and joins them with " | "
		// in hierarchy order. If there are none the result is an empty string, which the stun and
		// knock-back rows expect for the player.
		return string.Join(" | ", HUDRoot.go.GetComponentsInChildren<UIFollowTarget>().Where(f => f.target == target).SelectMany(f => f.GetComponentsInChildren<UILabel>()).Select(l => l.text));
	}

	static float Bar(Transform target)
	{
		// Inactive followers and bars are included and the last bar found is taken. Last throws if
		// the target has no bar at all.
		return HUDRoot.go.GetComponentsInChildren<UIFollowTarget>(true).Where(f => f.target == target).SelectMany(f => f.GetComponentsInChildren<UIProgressBar>(true)).Last().value;
	}

	// Stuff on the start tile "World", as a spawner puts it there (a chest's kind given: -1 wood, -2 stone, -3 gold).
	static StuffCtrl Put(Constant.StuffType type, int id)
	{
		// First throws unless a World tile under StartTiles(Clone) exists, so a start tile must
		// have been set up beforehand, as PutBelow does. The object comes from the pool for the
		// type's index and is re-parented to that tile. Init is then given the id, which for a
		// chest is its kind.
		GameObject tile = EngineHost.Objects.First(g => g.name == "World" && g.transform.parent.name == "StartTiles(Clone)"), obj;
		Stage.StuffPools[(int)type].TryGetNextObject(tile.transform.position, Quaternion.identity, out obj);
		obj.transform.parent = tile.transform;
		obj.GetComponent<StuffCtrl>().Init(id);
		return obj.GetComponent<StuffCtrl>();
	}

	static StuffCtrl PutBelow(Constant.StuffType type, int id)
	{
		// 0.1 s passes before the stuff is put and 4.4 s after it, which together match the 4.5 s
		// the monster tests wait.
		Tile("StartTiles", 0.6f, 1.4f);
		EngineHost.Run(0.1f);
		StuffCtrl stuff = Put(type, id);
		EngineHost.Run(4.4f);
		return stuff;
	}

	[Theory]
	[InlineData(1, "28", 0.72f)]
	[InlineData(41, "0", 1f)]
	public void MonstersSpawnAtTheirPointsWithTheStagesScaling(int stage, string hit, float bar)
	{
		// At stage 1 the blow shows 30 - 2 = 28, and the bar drops to 72 / 100 = 0.72. At stage 41
		// the same meta shows 0 and the bar stays full, so the stage's scaling leaves the player's
		// blow doing nothing.
		Fight(stage: stage);
		MonTile();
		EngineHost.Run(4.5f);
		MonCtrl mon = Mons.Single();
		Assert.Equal("Monster", mon.transform.parent.tag);
		Assert.Equal(1.4f, mon.transform.position.y, 3);
		Assert.False(mon.transform.parent.GetComponentInChildren<MonPointCtrl>(true).gameObject.activeSelf);

		Walk(1, 0.3f);
		Assert.Equal(hit, Said(mon.HUDtarget));
		Assert.Equal(bar, Bar(mon.HUDtarget), 3);
	}

	[Fact]
	public void ThePlayerAndAMonsterTradeBlows()
	{
		Fight();
		MonTile();
		EngineHost.Run(4.5f);
		MonCtrl mon = Mons.Single();

		Walk(1, 0.3f);
		Assert.Equal("28", Said(mon.HUDtarget));
		Assert.Equal(0.72f, Bar(mon.HUDtarget), 3);
		EngineHost.Run(0.3f);
		// The monster's 12 damage less the player's 5 armour is 7, so HP goes from 100 to 93.
		Assert.Equal(93, DataMng.instance.GetHp());
		Assert.Equal("7", Said(Stage.Player.HUDtarget));
		Assert.Equal("93 / 100", Stage.PlayerUI.mTopInfoMng.mHpText.text);
	}

	[Fact]
	public void BigMonstersHoldFourTilesAndAnswerOnAllOfThem()
	{
		Fight();
		// The point sits one row up at (1.1, 1.98). The three tiles added next are the two beside
		// each other at 1.4 and one at 0.82, which the 0.5 sensor at -0.58 reaches.
		MonTile(1.1f, 1.98f, Constant.MonsterType.StandBig);
		foreach (Vector2 p in new[] { new Vector2(0.6f, 1.4f), new Vector2(1.6f, 1.4f), new Vector2(1.1f, 0.82f) }) Tile("Map01_1", p.x + 8.16f, p.y + 4.19f);
		GameObject sens = new GameObject("BigSens");
		// The MonBigSens goes onto the Monster0201 prefab, so the spawned big monster carries it.
		// Each of the three extra tiles then gets a monVirtual child and the Monster tag.
		sens.transform.SetParent(Resources.Load<GameObject>("Monster0201").transform, false);
		sens.AddComponent<MonBigSens>();
		Big(sens);
		EngineHost.Run(4.5f);
		MonCtrl mon = Mons.Single();
		GameObject[] extra = EngineHost.Objects.Where(g => g.name == "monVirtual").Select(g => g.transform.parent.gameObject).ToArray();
		Assert.Equal(3, extra.Length);
		Assert.All(extra, t => Assert.Equal("Monster", t.tag));

		Walk(1, 0.3f);
		Assert.Equal("28", Said(mon.HUDtarget));
		// The big monster's bar is read against 150 HP, not the 100 its meta was given, so one
		// blow leaves 122 / 150.
		Assert.Equal(122f / 150f, Bar(mon.HUDtarget), 3);
		EngineHost.Run(3f);
		Assert.False(mon.gameObject.activeSelf);
		Assert.Equal(1, UserdataContainer.instance.InGameSettingInfo.r_monster_kill);
		// Once it dies all three extra tiles return to the Tile tag.
		Assert.All(extra, t => Assert.Equal("Tile", t.tag));
		Assert.Equal(82, DataMng.instance.GetHp());
	}

	// The player's options (id=value) against a monster with 100 HP, 12 damage and 2 armour: the numbers of the first 0.6 s
	// (the player strikes twice, the monster once): critical, piercing, bleeding, stun, knock-back off the map, drain, block, reflect.
	[Theory]
	[InlineData("", "28 | 28", "7")]
	[InlineData("9=1 10=0.4", "CRITICAL 43 | CRITICAL 43", "7")]
	[InlineData("11=1", "PIERCING 30 | PIERCING 30", "7")]
	[InlineData("19=1", "BLEED 2 | 28 | BLEED 2 | 28", "7")]
	[InlineData("13=1", "28 | STUN | 28 | STUN", "")]
	[InlineData("14=1", "28", "")]
	[InlineData("5=0.5", "28 | 28", "DRAIN 15 | DRAIN 15 | 7")]
	[InlineData("16=1", "28 | 28", "BLOCK")]
	[InlineData("17=0.5", "28 | 28 | 6", "7")]
	public void AttackAndDefenceOptionsShapeTheBlows(string options, string monsterSees, string playerSees)
	{
		Fight();
		// "9=1 10=0.4" becomes the pairs 9, 1, 10, 0.4 for Gear, added on top of Fight's gear. An
		// empty row adds an item with no options and gives the plain 28 | 28 and 7.
		Gear(options.Split(' ', System.StringSplitOptions.RemoveEmptyEntries).SelectMany(o => o.Split('=')).Select(float.Parse).ToArray());
		MonTile();
		EngineHost.Run(4.5f);
		MonCtrl mon = Mons.Single();

		// 0.6 s rather than 0.3 s, so two player blows and one monster blow have landed.
		Walk(1, 0.6f);
		Assert.Equal(monsterSees, Said(mon.HUDtarget));
		Assert.Equal(playerSees, Said(Stage.Player.HUDtarget));
	}

	[Fact]
	public void AStunnedMonsterPlaysItsOwnStunAnimation()
	{
		Fight();
		Gear(13, 1);
		// Only Monster0101 gets a "Stuned" animation. The extra Monster0201 in the scene is why
		// Single has to pick by name.
		Resources.Load<GameObject>("Monster0101").GetComponentInChildren<SkeletonAnimation>(true).skeletonDataAsset.GetSkeletonData(false).Animations.Add(new Spine.Animation("Stuned", 0.5f));
		Object.Instantiate(Resources.Load<GameObject>("Monster0201"));
		MonTile();
		EngineHost.Run(4.5f);
		MonCtrl mon = Mons.Single(m => m.name.StartsWith("Monster0101"));

		Walk(1, 0.3f);
		string playing = null;
		// The listener is attached after the stun lands, so it holds the name of the last
		// animation to complete in the following second.
		mon.spineAnimationState.Complete += e => playing = e.Animation.name;
		EngineHost.Run(1f);
		Assert.Equal("Stuned", playing);
	}

	[Fact]
	public void ActiveSkillsSpendTheManaTheirMetaAsks()
	{
		Fight();
		// Skill 2 at level 2 sits in slot 1 and skill 4 in slot 2. TrySkill takes a zero-based
		// index, so TrySkill(0) uses slot 1.
		UserdataContainer.instance.SkillInfo.Add(new UserSkillnfo { skill_no = 2, skill_level = 2, equip_slot = 1 });
		UserdataContainer.instance.SkillInfo.Add(new UserSkillnfo { skill_no = 4, skill_level = 1, equip_slot = 2 });
		MonTile();
		EngineHost.Run(4.5f);
		MonCtrl mon = Mons.Single();

		// Slot 2's skill is refused with Toast_22 before anything is cast.
		Assert.False(Stage.Player.TrySkill(1));
		Assert.Equal("Toast_22", Hud.mToastText.text);
		Assert.True(Stage.Player.TrySkill(0));
		EngineHost.Run(0.3f);
		// Skill 2 at level 2 costs 50 - 28 = 22 MP and hits for 62.
		Assert.Equal(28, DataMng.instance.GetMp());
		Assert.Equal("62", Said(mon.HUDtarget));
		EngineHost.Run(1f);
		Assert.Equal(93, DataMng.instance.GetHp());

		// After the cast the same slot is refused with Toast_21, and the MP stays at 28.
		Assert.False(Stage.Player.TrySkill(1));
		Assert.Equal("Toast_21", Hud.mToastText.text);
		Assert.Equal(28, DataMng.instance.GetMp());
	}

	[Fact]
	public void ABuffInTheSecondSlotAloneEndsWhenTheManaRunsOut()
	{
		Fight();
		UserdataContainer.instance.SkillInfo.Add(new UserSkillnfo { skill_no = 6, skill_level = 1, equip_slot = 2 });
		EngineHost.Run(4.5f);

		// Skill 6 alone in slot 2 shows as active after 0.5 s and is off after 4 s more, with no
		// engine error logged when it stops.
		Assert.True(Stage.Player.TrySkill(1));
		EngineHost.Run(0.5f);
		Assert.True(Hud.mBattleSkillActive[1].activeSelf);
		EngineHost.Run(4f);
		Assert.False(Hud.mBattleSkillActive[1].activeSelf);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void AKilledBossDropsTheBestItemAndClearsTheStageToTheItemPick()
	{
		Fight(boss: 1);
		MonTile(type: Constant.MonsterType.Boss, map: "Map01_5");
		EngineHost.Run(4.5f);
		MonCtrl boss = Mons.Single();

		Walk(1, 3f);
		Assert.False(boss.gameObject.activeSelf);
		Assert.Equal("Tile", boss.transform.parent.tag);
		Assert.Equal(1, UserdataContainer.instance.InGameSettingInfo.b_monster_kill);
		// Of the four drops the boss flags only the grade 3 one, the best, with g_flag 1.
		Assert.Equal(3, UserdataContainer.instance.DropItemInfo.Single(d => d.g_flag == 1).gid);
		Assert.Equal("x1", Hud.mGetItemCount.text);
		EngineHost.Run(4f);
		Assert.Contains(GameServer.Log, l => l.StartsWith("GameEnd game_no=0 game_mode=1 game_result=0 step_count=0 player_step_count=1 n_monster_kill=0 r_monster_kill=0 t_monster_kill=0 b_monster_kill=1"));
		EngineHost.Run(3f);
		Assert.Equal("x1", Hud.mUiInGameTempInventoryMng.mLegendItemCountView.text);
		// Only one card in the pick holds an item. With it selected the count text ends in 4,
		// where the portal test, picking none, ends in 5.
		UIItemCardMng card = Hud.mUiInGameTempInventoryMng.GetComponentsInChildren<UIItemCardMng>().Single(c => c.GetItemCardInfo() != null);
		card.OnItemCardSelect();
		Assert.True(card.mItemSelect.activeSelf);
		Assert.Equal("UI_InGame_8 : 4", Hud.mUiInGameTempInventoryMng.mSelectItemCount.text);

		Hud.mUiInGameTempInventoryMng.CheckItemSelectComplete();
		EngineHost.Run(4f);
		// The pick is sent as tid;id;gid, here 4;104;3, the last drop Fight added.
		Assert.Contains("GameItemSelect get_item_str[]=4;104;3 game_mode=1 proc_no=1 user_no=1001 login_token=sample-token", GameServer.Log);
		Assert.Equal("camp_new", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void ThePortalAsksWalksOutAndAnEmptyPickIsConfirmedBeforeTheCamp()
	{
		Fight();
		PutBelow(Constant.StuffType.Portal, 7);

		Walk(1);
		Walk(1);
		Assert.Equal("Talk_21000", Stage.PlayerUI.mDialogueMng.mTalkText.text);
		Stage.PlayerUI.mDialogueMng.OnYes();
		EngineHost.Run(2.5f);
		// Yes on the portal's Talk_21000 clears the game, and GameEnd then reports one step.
		Assert.True(Stage.Player.IsGameclear());
		Assert.Contains(GameServer.Log, l => l.StartsWith("GameEnd game_no=0 game_mode=1 game_result=0 step_count=1 "));
		EngineHost.Run(3f);
		Assert.Equal("UI_InGame_8 : 5", Hud.mUiInGameTempInventoryMng.mSelectItemCount.text);

		// With nothing picked, finishing first asks popup 34. Only Yes sends a GameItemSelect,
		// which then has no get_item_str.
		Hud.mUiInGameTempInventoryMng.CheckItemSelectComplete();
		Assert.Equal("Popup_34", Stage.PlayerUI.mPopupMng.mPopupText.text);
		Stage.PlayerUI.mPopupMng.OnYes();
		EngineHost.Run(4f);
		Assert.Contains("GameItemSelect game_mode=1 proc_no=1 user_no=1001 login_token=sample-token", GameServer.Log);
		Assert.Equal("camp_new", SceneManager.GetActiveScene().name);
	}

	// Chests take 1, 2 or 3 keys and drop the worst, a random or the best item left; without the keys they break.
	[Theory]
	[InlineData(-1, 1, "Toast_17", 0, 0)]
	[InlineData(-3, 3, "Toast_19", 0, 3)]
	[InlineData(-2, 1, "Toast_15", 1, -1)]
	public void ChestsOpenWithTheirKeysAndDropByTheirKind(int chest, int keys, string toast, int keysLeft, int grade)
	{
		Fight();
		UserdataContainer.instance.PlayerInfo.key = keys;
		StuffCtrl stuff = PutBelow(Constant.StuffType.TreasureChest, chest);
		// Stuff stands on a tile tagged Unknown.
		Assert.Equal("Unknown", stuff.transform.parent.tag);

		Walk(1);
		Walk(1, 1.5f);
		Assert.Equal(toast, Hud.mToastText.text);
		Assert.Equal(keysLeft, UserdataContainer.instance.PlayerInfo.key);
		Assert.Equal(keysLeft.ToString(), Stage.PlayerUI.mTopInfoMng.mKeyText.text);
		// DefaultIfEmpty(-1) turns "no flagged drop" into -1, as in the stone chest's row, where
		// one key is short of two and nothing drops. Single still fails if more than one drop is
		// flagged.
		Assert.Equal(grade, UserdataContainer.instance.DropItemInfo.Where(d => d.g_flag == 1).Select(d => d.gid).DefaultIfEmpty(-1).Single());
		Assert.False(stuff.gameObject.activeSelf);
	}

	// A trap, a marble, a buff and an event from their points on the map's tiles.
	[Fact]
	public void StuffOnTheWayHurtsHealsBuffsAndTalks()
	{
		Fight();
		Constant.StuffType[] types = { Constant.StuffType.Trap, Constant.StuffType.MarbleHP, Constant.StuffType.BuffAttack, Constant.StuffType.Event };
		for (int k = 1; k <= 4; k++)
		{
			// Tile k sits at (8.26 + 0.5k, 6.17 - 0.58k), so the four tiles step down the map
			// diagonally. Each carries a Rigidbody2D and a point for the next type in the list.
			GameObject tile = Tile("Map01_1", 8.26f + 0.5f * k, 6.17f - 0.58f * k);
			tile.AddComponent<Rigidbody2D>();
			GameObject point = new GameObject("StuffPoint");
			point.transform.SetParent(tile.transform, false);
			point.AddComponent<StuffPointCtrl>().StuffType = types[k - 1];
		}
		EngineHost.Run(0.1f);
		Steps(1);
		EngineHost.Run(4.4f);

		Walk(1);
		// The trap takes 15, leaving 85; the marble heals back to 100; the attack buff counts x1
		// and lifts min damage from 30 to 33.
		Assert.Equal(85, DataMng.instance.GetHp());
		Walk(1);
		Assert.Equal(100, DataMng.instance.GetHp());
		Walk(1);
		Assert.Equal("x1", Hud.mBuffAttackCount.text);
		Assert.Equal(33f, DataMng.instance.GetPlayerOptions()[(int)Constant.Options.MinDmg]);
		Walk(1);
		Walk(1);
		// Yes on the event's dialogue ends in a toast.
		Assert.StartsWith("Talk_200", Stage.PlayerUI.mDialogueMng.mTalkText.text);
		Stage.PlayerUI.mDialogueMng.OnYes();
		Assert.StartsWith("Toast_", Hud.mToastText.text);
	}

	[Fact]
	public void ASummoningTrapCallsMonstersOntoTheTilesBelowIt()
	{
		Fight();
		StuffCtrl trap = Resources.Load<GameObject>("Stuff_TrapSummon").GetComponent<StuffCtrl>();
		foreach (StuffSens sens in new[] { trap.LeftSens, trap.RightSens })
		{
			// Each sensor is moved half a tile to its side and one row down with a 0.1 radius, so
			// it touches only World2 at x 0.1 or World3 at x 1.1.
			sens.transform.localPosition = new Vector3(sens == trap.LeftSens ? -0.5f : 0.5f, -0.58f, 0f);
			sens.gameObject.AddComponent<CircleCollider2D>().radius = 0.1f;
		}
		Tile("StartTiles", 0.6f, 1.4f);
		Tile("StartTiles", 0.1f, 0.82f, "World2");
		Tile("StartTiles", 1.1f, 0.82f, "World3");
		EngineHost.Run(0.1f);
		Put(Constant.StuffType.TrapSummon, (int)Constant.StuffType.TrapSummon);
		EngineHost.Run(4.4f);

		Walk(1, 1.5f);
		// One monster appears on each lower tile; the positions are sorted, so the order in which
		// they spawn does not matter.
		Assert.Equal(new[] { 0.1f, 1.1f }, Mons.Select(m => m.transform.parent.position.x).OrderBy(x => x));
		Assert.All(Mons, m => Assert.Equal("Monster", m.transform.parent.tag));
	}

	[Fact]
	public void PetsJoinTheBattleAndGoBackWhenItEnds()
	{
		// 200 HP keeps the monster alive through the 1.4 s walk, so the attack pet is still at its
		// effect target when checked.
		Fight(200);
		MonTile();
		EngineHost.Run(4.5f);
		MonCtrl mon = Mons.Single();
		PetCtrl pet = EngineHost.Objects.First(g => g.name == "Pet(Clone)").GetComponent<PetCtrl>();
		Assert.False(pet.PetAttack.activeSelf);
		Stage.ActivatePet(Constant.MonsterType.PetAttack);
		Stage.ActivatePet(Constant.MonsterType.PetHeal);
		// HP at 50 leaves room for the heal pet: the player sees the monster's 7 and a heal of 3.
		DataMng.instance.SetHp(50);

		Walk(1, 1.4f);
		Assert.Contains("18", Said(mon.HUDtarget));
		Assert.Equal("7 | 3", Said(Stage.Player.HUDtarget));
		Assert.Equal(mon.EFtarget.position.x, pet.PetAttack.transform.position.x, 3);
		EngineHost.Run(3f);
		Assert.False(mon.gameObject.activeSelf);
		Assert.Equal(pet.PetAttackOriginPos.position.x, pet.PetAttack.transform.position.x, 3);
	}

	// A battle that ends while the pets wait for their next round, then one that ends and another that starts within a second.
	[Fact]
	public void PetsStopTheirRoundsWhenABattleEnds()
	{
		Fight();
		EngineHost.Run(4.5f);
		PetCtrl pet = EngineHost.Objects.First(g => g.name == "Pet(Clone)").GetComponent<PetCtrl>();
		Stage.ActivatePet(Constant.MonsterType.PetAttack);
		Stage.ActivatePet(Constant.MonsterType.PetHeal);
		SkeletonAnimation claw = pet.PetAttack.GetComponentInChildren<SkeletonAnimation>();
		claw.skeletonDataAsset.GetSkeletonData(false).Animations.Add(new Spine.Animation("Attack1", 0.2f));
		int attacks = 0;
		claw.AnimationState.Complete += e => attacks += e.Animation.name == "Attack1" ? 1 : 0;
		DataMng.instance.SetHp(50);

		// Battle 1 ends after 0.3 s, and a second later HP is still 50, so no round ran after the
		// end. Battle 2 ends and battle 3 starts at once. Over 2.5 s HP gains 6 and the claw
		// attacks twice.
		Stage.PetBattleStart(1, Vector3.zero);
		EngineHost.Run(0.3f);
		Stage.PetBattleFinish(1);
		EngineHost.Run(1f);
		Assert.Equal(50, DataMng.instance.GetHp());
		Stage.PetBattleStart(2, Vector3.zero);
		EngineHost.Run(0.3f);
		Stage.PetBattleFinish(2);
		Stage.PetBattleStart(3, Vector3.zero);
		EngineHost.Run(2.5f);
		Assert.Equal(56, DataMng.instance.GetHp());
		Assert.Equal(2, attacks);
	}

	[Fact]
	public void DeathOpensTheFailPanelWhereGemsOrAnAdRevive()
	{
		// The monster has 300 HP and 300 damage, so 300 - 5 takes the player's 100 HP to 0.
		Fight(300, 300);
		UserdataContainer.instance.PlayerInfo.gem = 350;
		UserdataContainer.instance.PlayerInfo.advert_flag = 1;
		MonTile();
		EngineHost.Run(4.5f);

		Walk(1, 1.2f);
		Assert.Equal(0, DataMng.instance.GetHp());
		Assert.True(Hud.mFailPanel.activeSelf);
		// The gem revival leaves 300 of the 350 gems shown, counts 1 and restores the full 100 HP.
		Hud.OnRevival();
		EngineHost.Run(2f);
		Assert.Contains("GameRevival user_no=0 login_token=", GameServer.Log);
		Assert.Equal("300", Stage.PlayerUI.mTopInfoMng.mGemText.text);
		Assert.Equal("1", Hud.mUiPlayerGameFail.mRevivalCountText.text);
		Assert.False(Hud.mFailPanel.activeSelf);
		Assert.Equal(100, DataMng.instance.GetHp());

		Walk(1, 1.2f);
		// With no ad result set, the ad revival shows popup 35 and the fail panel stays. Finished
		// reports the ad to the server and revives again (count 2) without spending gems.
		Hud.OnAdvertRevival();
		EngineHost.Run(1f);
		Assert.Equal("Popup_35", Stage.PlayerUI.mPopupMng.mPopupText.text);
		Assert.True(Hud.mFailPanel.activeSelf);
		EngineHost.AdResult = UnityEngine.Advertisements.ShowResult.Finished;
		Hud.OnAdvertRevival();
		EngineHost.Run(1f);
		Assert.Contains("UserAdvertComplete advert_no=1 advert_type=2 user_no=0 login_token=", GameServer.Log);
		Assert.False(Hud.mFailPanel.activeSelf);
		Assert.Equal(350, UserdataContainer.instance.PlayerInfo.gem);
		Assert.Equal("2", Hud.mUiPlayerGameFail.mRevivalCountText.text);
	}

	[Fact]
	public void AMonsterTurnsOnThePlayerWhoComesInRange()
	{
		Fight();
		GameObject range = Resources.Load<GameObject>("Monster0101").GetComponent<MonCtrl>().RangeSense.gameObject;
		// The range sensor gets a 0.8 radius and the player prefab a Player-tagged 0.2 body.
		// Without any walk the monster comes to the player, and HP falls to 86, two blows of 7.
		range.SetActive(true);
		range.AddComponent<CircleCollider2D>().radius = 0.8f;
		GameObject body = new GameObject("Body") { tag = "Player" };
		body.transform.SetParent(Resources.Load<GameObject>("Player").transform, false);
		body.AddComponent<CircleCollider2D>().radius = 0.2f;
		MonTile();
		EngineHost.Run(4.5f);
		Assert.Equal(86, DataMng.instance.GetHp());
	}
}
