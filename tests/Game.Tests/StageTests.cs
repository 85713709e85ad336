/*
 * Tests that build the "play" scene the way the Player reaches it and drive the stage through
 * engine time, taps and step counts. Play resets the engine host, fills fresh data, metadata and
 * user singletons with a fixed setting, and loads the scene last. Tile and Stairs hang collider
 * tiles under prefabs loaded from Resources, so every map cloned from a prefab carries them. Walk
 * and Steps then advance the player either by input or by adding steps straight to DataMng.
 * Assertions read stage state, HUD widgets, server log lines and the active scene after fixed
 * waits in EngineHost.Run.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The stage (issue 8): "play" built as the Player builds it, from the setting a GameStart reply leaves.
public class StageTests
{
	internal static StageMng Stage { get { return StageMng.instance; } }
	internal static UIInGameMng Hud { get { return Stage.PlayerUI.mInGameMng; } }

	/// <summary>
	/// Each call starts from EngineHost.Reset and new singletons, so no state carries over between
	/// tests. The containers are filled before ApplyData and the scene loads only at the end, so
	/// the scene build sees the setting. The 40 monster metas give ids 1 to 40 with prefabs 101 to
	/// 140, and the single equipped item is the only equipment the user has.
	/// </summary>
	internal static void Play(int stage = 1, int mode = 1, int boss = 0, bool tutorial = false, int potion = 1)
	{
		EngineHost.Reset();
		DataMng.instance = new DataMng();
		MetadataContainer.instance = new MetadataContainer();
		for (int i = 1; i <= 40; i++) MetadataContainer.instance.MonsterMetas.Add(new MonsterMeta { id = i, type = 1, prefab = 100 + i });
		UserdataContainer.instance = new UserdataContainer();
		UserdataContainer.instance.PlayerInfo.potion = potion;
		UserdataContainer.instance.Equip.Add(new Equipment { state = 1, option_id1 = 1, option_val1 = 100, option_id2 = 2, option_val2 = 50 });
		UserdataContainer.instance.InGameSettingInfo = new InGameSetInfo { stage_no = stage, set_game_mode = mode, b_monster_count = boss };
		UserdataContainer.instance.InGameSettingInfo.PlayerProgressInfoReset(mode);
		DataMng.instance.ApplyData(Constant.DataEvent.Loading_User_Finish);
		// A value of 1 starts the tutorial; TheTutorialRunsFromThePrologueThroughItsSteps shows
		// the dialogues that follow.
		PlayerPrefs.SetInt("Tutorial", tutorial ? 1 : 0);
		new GameObject("SoundMng").AddComponent<SoundMng>();
		EngineHost.RegisterScene("play", PlayScene.Build);
		// The camp scene builds nothing; the tests only check that it becomes the active scene.
		EngineHost.RegisterScene("camp_new", () => { });
		SceneManager.LoadScene("play");
	}

	// Level art a test gives a blank prefab: a tile the player's sensors can stand on.
	internal static GameObject Tile(string prefab, float x, float y, string name = "World", string tag = "Tile")
	{
		// The tile is parented under the loaded prefab with local coordinates, so every clone of
		// that prefab carries a copy at the same offset.
		GameObject t = new GameObject(name) { tag = tag };
		t.transform.SetParent(Resources.Load<GameObject>(prefab).transform, false);
		t.transform.localPosition = new Vector2(x, y);
		t.AddComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.3f);
		return t;
	}

	// The steps down to the right from the start: the sensor sits 0.5 to the side and 0.5 below the tile the player stands on.
	internal static void Stairs(string prefab, int count, float x = 0.1f, float y = 1.9f)
	{
		// With the defaults, stair k sits at (0.1 + 0.5k, 1.98 - 0.58k): k = 1 gives (0.6, 1.4)
		// and k = 2 gives (1.1, 0.82).
		for (int k = 1; k <= count; k++) Tile(prefab, x + 0.5f * k, y + 0.08f - 0.58f * k);
	}

	static GameObject[] Maps()
	{
		// Only active map clones count, so this returns what is loaded at the moment.
		return EngineHost.Objects.Where(g => g.activeInHierarchy && g.name.StartsWith("Map01_") && g.name.EndsWith("(Clone)")).ToArray();
	}

	internal static void Walk(int direction, float seconds = 0.6f)
	{
		// The press and the release come together as one tap, and the engine then runs so the move
		// can finish.
		Stage.Player.InputDown(direction);
		Stage.Player.InputUp(direction);
		EngineHost.Run(seconds);
	}

	// The steps the player's arrivals count, as PlayerCtrl adds them.
	internal static void Steps(int count)
	{
		// Steps are added one at a time so each count passes through AddSteps separately, as
		// walking would add them.
		for (int i = 0; i < count; i++) DataMng.instance.AddSteps(1);
	}

	[Fact]
	public void TheCampsStageChoiceEntersPlayThroughGameStart()
	{
		Program.Boot();
		Program.Run("wait 5");
		TitleTests.Find<UIMng>().mMainLobbyMng.OnInGameSetting(2, 0);
		Program.Run("wait 6");

		// The GameStart request must carry the chosen stage and the boss level, along with the
		// user number and token from login.
		Assert.Contains("GameStart game_mode=1 play_stage=2 boss_summon_level=0 user_no=1001 login_token=sample-token", GameServer.Log);
		Assert.Equal("play", SceneManager.GetActiveScene().name);
		Assert.Equal(2, Stage.GetStageNum());
		Assert.Equal(9, Stage.MonsterMinId);
		// 320 is the maximum HP from the logged-in user's equipment, which TitleTests also checks
		// as the MaxHp option.
		Assert.Contains("mHpText \"320 / 320\"", Program.Run("show"));
	}

	[Theory]
	[InlineData(5, 1, 0, 2, false, false, "Map01_1")]
	[InlineData(3, 1, 1, 1, true, false, "Map01_5")]
	[InlineData(1, 3, 0, 1, false, true, "Map01_7")]
	public void StartsTheStageFromTheGameStartSetting(int stage, int mode, int boss, int portals, bool isBoss, bool isDungeon, string map)
	{
		Play(stage, mode, boss);
		EngineHost.Run(1f);

		Assert.Equal(stage, Stage.GetStageNum());
		// The rows expect 2 portals on a normal stage and 1 on a boss or dungeon stage, with one
		// grade icon shown per portal.
		Assert.Equal(portals, Stage.GetTotalPortal());
		Assert.Equal(isBoss, Stage.IsBossStage());
		Assert.Equal(isDungeon, Stage.IsDungeonStage());
		Assert.Equal(portals, Hud.mGradeIcon.Count(g => g.activeSelf));
		// The progress bar shows only on a stage that is neither a boss stage nor a dungeon.
		Assert.Equal(!isBoss && !isDungeon, Hud.mProgress.activeSelf);
		// Pool 4 holds a boss monster only on a boss stage, named Monster05 plus the stage in two
		// digits, for example Monster0503 for stage 3.
		Assert.Equal(isBoss, Stage.MonsterPools[4] != null && Stage.MonsterPools[4][0].name == "Monster05" + stage.ToString("D2"));
		Assert.Equal(6, Maps().Length);
		Assert.Equal(map + "(Clone)", Maps()[0].name);
		// HP is 100 here, not the 320 of a logged-in user, because Play equips one item only.
		Assert.Equal(100, DataMng.instance.GetHp());
		Assert.Equal("100 / 100", Stage.PlayerUI.mTopInfoMng.mHpText.text);
		EngineHost.Run(3f);
		// After three more seconds the player has settled at y 2.1, the start height the stair
		// tests walk down from.
		Assert.Equal(2.1f, Stage.Player.transform.position.y, 3);
	}

	[Fact]
	public void TheHudShowsBuffsSkillsToastsTheTempInventoryAndTheFailPanel()
	{
		Play();
		EngineHost.Run(1f);
		MetadataContainer.instance.EquipMetas[1] = new EquipMeta { id = 1, category = 1, img_name = "Sword_01" };
		UserdataContainer.instance.DropItemInfo.Add(new InGameInfoDropItems { id = 1, gid = 1, g_flag = 1 });

		// The stun lasts 1 second and the toast expires as well, so both are gone by the
		// 2.1-second run below.
		Stage.PlayerUI.OnActiveBuff(Constant.BuffInfo.Stun, 1f);
		Stage.PlayerUI.OnActiveSkillBtn(1, true);
		Stage.PlayerUI.OnShowToastMessage(15);
		Stage.PlayerUI.RefreshTempInvenInfo();
		Hud.OnOpenTempInventory();
		Assert.True(Hud.mUiBuffMng.mBuffIconTable.GetChild(1).gameObject.activeSelf);
		Assert.True(Hud.mBattleSkillActive[1].activeSelf);
		Assert.Equal("Toast_15", Hud.mToastText.text);
		// The count comes from the one drop item added above, with the temp inventory refreshed
		// first.
		Assert.Equal("x1", Hud.mGetItemCount.text);
		Assert.True(Hud.mTempInventory.activeSelf);

		EngineHost.Run(2.1f);
		Assert.False(Hud.mUiBuffMng.mBuffIconTable.GetChild(1).gameObject.activeSelf);
		Assert.False(Hud.mToastText.gameObject.activeSelf);

		DataMng.instance.UpdateLoadingState(Constant.DataEvent.Ingame_PlayerDie);
		EngineHost.Run(4.5f);
		Assert.True(Hud.mFailPanel.activeSelf);
		// The fail panel appears only after 4.5 seconds, and 10 more seconds return the player to
		// the camp.
		Assert.Equal("6", Hud.mRetryCountText.text);
		EngineHost.Run(10f);
		Assert.Equal("camp_new", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void TapsWalkThePlayerDownTheTilesAndCountSteps()
	{
		Play();
		Stairs("StartTiles", 3);
		EngineHost.Run(4.5f);
		Vector3 bg = Stage.BGPool.ObjectList[0].transform.position;

		// One right tap moves the player from the start onto the first stair at (0.6, 1.4),
		// landing at y 1.32. It adds one step and moves the background 0.05 to the left.
		Walk(1);
		Assert.Equal(1, DataMng.instance.GetSteps());
		Assert.Equal(0.6f, Stage.Player.transform.position.x, 3);
		Assert.Equal(1.32f, Stage.Player.transform.position.y, 3);
		Assert.Equal(1f / StageMng.STEP_TO_PORTAL, Hud.mProgressBar.value);
		Assert.Equal(bg.x - 0.05f, Stage.BGPool.ObjectList[0].transform.position.x, 3);

		Walk(1);
		// Walk(0) leaves the count at 2 and x at 1.1, the second stair, reached by the two right
		// taps.
		Walk(0);
		Assert.Equal(2, DataMng.instance.GetSteps());
		Assert.Equal(1.1f, Stage.Player.transform.position.x, 3);
	}

	[Fact]
	public void MapsStreamInAroundTheCentreTheSensorsReach()
	{
		Play();
		Stairs("StartTiles", 2);
		// The "Map"-tagged tile sits on the second stair, so the player reaches it within the
		// three seconds of walking.
		Tile("StartTiles", 1.1f, 0.82f, "MapCentre", "Map");
		GameObject high = Tile("Map01_1", 8.31f, 7.5f);
		high.AddComponent<Rigidbody2D>();
		high.AddComponent<SpriteRenderer>();
		GameObject detector = new GameObject("Detector");
		detector.transform.SetParent(high.transform, false);
		detector.AddComponent<TileEditDetectorCtrl>();
		// The detector child with its radius-9 circle and the UnderGround child go into every
		// clone of Map01_1.
		detector.AddComponent<CircleCollider2D>().radius = 9f;
		new GameObject("UnderGround").transform.SetParent(high.transform, false);
		EngineHost.Run(4.5f);
		GameObject tile = Maps()[0].transform.Find("World").gameObject;
		Assert.Equal(6, Maps().Length);
		Assert.Equal("Tile", tile.tag);
		Assert.False(tile.transform.Find("UnderGround").gameObject.activeSelf);

		// Walking to the centre tile brings the map count from 6 to 11. The cloned tile then has a
		// fully transparent sprite and lies below y 3.
		Walk(1, 3f);
		Assert.Equal(11, Maps().Length);
		Assert.Equal(new Color(1f, 1f, 1f, 0f), tile.GetComponent<SpriteRenderer>().color);
		Assert.True(tile.transform.position.y < 3f);
	}

	[Fact]
	public void LightsGoDownTheStageAndTheCameraFollowsTheMode()
	{
		Play();
		EngineHost.Run(4.5f);
		Light light = EngineHost.Objects.First(g => g.name == "IngameLight(Clone)").GetComponent<Light>();
		GameObject loop = new GameObject("LightLoop");
		// The loop light sits under an object named "Tile".
		loop.transform.SetParent(new GameObject("Tile").transform);
		loop.AddComponent<Light>();
		loop.AddComponent<ParticleSystem>();
		loop.AddComponent<BoxCollider2D>();
		loop.AddComponent<LightLoopCtrl>();
		EngineHost.Run(0.1f);
		Camera cam = Camera.main;

		DataMng.instance.SetIsBattle(true);
		EngineHost.Run(1f);
		Assert.Equal(4.5f, cam.orthographicSize, 3);
		// Going past the portal point plus the steps of light level 2 widens the camera from the
		// battle size 4.5 to 5. It also switches on the spotlight and the loop light.
		Steps(StageMng.STEP_TO_PORTAL + DataMng.LightSteps[2]);
		EngineHost.Run(4f);
		Assert.Equal(5f, cam.orthographicSize, 3);
		Assert.True(Stage.Spotlight.enabled);
		Assert.True(loop.GetComponent<Light>().enabled);
		Steps(3);
		EngineHost.Run(4f);
		// Three more steps bring the scene light's intensity under 0.3.
		Assert.True(light.intensity < 0.3f);
	}

	[Fact]
	public void TheTutorialRunsFromThePrologueThroughItsSteps()
	{
		Play(tutorial: true);
		// The prologue takes up to 17 seconds, and only then does the first dialogue appear.
		EngineHost.Run(17f);
		GameObject top = EngineHost.Objects.First(g => g.name == "TutorialDialogue00(Clone)");
		Assert.Equal("Tuto_01", top.GetComponentInChildren<UnityEngine.UI.Text>().text);
		Assert.False(Hud.mBattleSkillButton[0].activeSelf);
		Assert.False(Hud.transform.Find("BtnTempInventory").gameObject.activeSelf);

		Walk(1, 1.1f);
		Assert.Equal(1, DataMng.instance.GetSteps());
		// The first step closes the top dialogue and shows the temp inventory button, which stays
		// hidden until then.
		Assert.False(top.activeSelf);
		Assert.True(Hud.transform.Find("BtnTempInventory").gameObject.activeSelf);
		GameObject first = EngineHost.Objects.First(g => g.name == "TutorialDialogue01(Clone)");
		Walk(1, 1.1f);
		// A destroyed Unity object converts to false, so this checks that the dialogue has been
		// destroyed.
		Assert.False(first);
		Walk(1, 1.1f);
		GameObject third = EngineHost.Objects.First(g => g.name == "TutorialDialogue03(Clone)");
		Walk(1, 1.1f);
		Assert.Equal(4, DataMng.instance.GetSteps());
		Assert.False(third);
	}

	[Fact]
	public void APotionHealsOnlyWhenHurtAndWhileThereArePotions()
	{
		Play();
		EngineHost.Run(4.5f);

		Stage.PlayerUI.OnUsePotion();
		// At full HP a potion is refused with toast 22 and not spent.
		Assert.Equal("Toast_22", Hud.mToastText.text);
		Assert.Equal(1, UserdataContainer.instance.PlayerInfo.potion);

		DataMng.instance.SetHp(50);
		Stage.PlayerUI.OnUsePotion();
		Assert.Equal(0, UserdataContainer.instance.PlayerInfo.potion);
		Assert.Equal("0", Stage.PlayerUI.mTopInfoMng.mPotionText.text);
		// At 50 HP the single potion restores 20, giving 70.
		Assert.Equal(70, DataMng.instance.GetHp());

		Stage.PlayerUI.OnUsePotion();
		// With no potions left, toast 16 shows instead.
		Assert.Equal("Toast_16", Hud.mToastText.text);
	}

	[Fact]
	public void PausingAsksToLeaveAndLeavingGoesBackToTheCamp()
	{
		Play(mode: 3);
		EngineHost.Run(4.5f);

		Stage.PlayerUI.mTopInfoMng.OnPush();
		// Pausing stops time with Time.timeScale 0 until the popup is answered.
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Stage.PlayerUI.mUiPopup.activeSelf);
		Assert.Equal("Popup_12", Stage.PlayerUI.mPopupMng.mPopupText.text);
		Stage.PlayerUI.mPopupMng.OnNo();
		Assert.Equal(1f, Time.timeScale);

		Stage.PlayerUI.mTopInfoMng.OnPush();
		Stage.PlayerUI.mPopupMng.OnYes();
		EngineHost.Run(4f);
		Assert.Equal("camp_new", SceneManager.GetActiveScene().name);
		// Leaving destroys the stage manager, so reloading "play" must build a new stage and
		// player.
		Assert.False(StageMng.instance);

		SceneManager.LoadScene("play");
		EngineHost.Run(1f);
		Assert.True(Stage.Player);
	}

	[Fact]
	public void StepsFillTheProgressBarUntilThePortalIsDue()
	{
		Play();
		EngineHost.Run(4.5f);

		Steps(25);
		// These values hold for a portal point of 50 steps: 25/50 = 0.5, 49/50 = 0.98, and 50
		// steps fill the bar.
		Assert.Equal(0.5f, Hud.mProgressBar.value, 3);
		Steps(24);
		Assert.Equal(0.98f, Hud.mProgressBar.value, 3);
		Steps(1);
		Assert.Equal(1f, Hud.mProgressBar.value);
		EngineHost.Run(1.5f);
		Steps(10);
		// Once the bar is full, further steps keep it at 1.
		Assert.Equal(1f, Hud.mProgressBar.value);
	}

	[Fact]
	public void ThePortalAppearsOnAFreeTileBelowOrIsRetriedFiveStepsLater()
	{
		Play();
		EngineHost.Run(4.5f);
		GameObject detector = EngineHost.Objects.First(g => g.name == "DynamicDetector(Clone)");

		Steps(StageMng.STEP_TO_PORTAL);
		// Reaching the portal step count switches on the detector's collider to search for a tile.
		Assert.True(detector.GetComponent<BoxCollider2D>().enabled);
		EngineHost.Run(1.5f);
		// With no free tile found, the detector switches off and a retry is set 5 steps later.
		Assert.Equal(5, DataMng.instance.GetPortalRetryStep());
		Assert.False(detector.GetComponent<BoxCollider2D>().enabled);

		GameObject tile = new GameObject("World") { tag = "Tile" };
		tile.transform.position = new Vector3(0.1f, -2.9f, 0f);
		tile.AddComponent<BoxCollider2D>();
		Steps(5);
		EngineHost.Run(1.5f);
		StuffCtrl portal = tile.GetComponentInChildren<StuffCtrl>();
		Assert.True(portal.gameObject.activeSelf);
		// The portal stands 0.5 above the tile it is placed on (-2.9 + 0.5), and the tile is
		// retagged "Interaction".
		Assert.Equal(-2.4f, portal.transform.position.y, 3);
		Assert.Equal("Interaction", tile.tag);
		Assert.Equal("UI_InGame_17", Hud.mUiInGameToastMessage.mToastMessage.text);
	}

	[Fact]
	public void PassingThePortalRaisesTheMonsterDifficulty()
	{
		Play();
		Stairs("StartTiles", 8);
		// A tile below the start at y -2.9 lets the portal appear as in the retry test, and the
		// eight stairs lead down to it.
		Tile("StartTiles", 0.1f, -2.9f);
		EngineHost.Run(4.5f);
		Steps(StageMng.STEP_TO_PORTAL);
		EngineHost.Run(1.5f);
		Assert.Equal(0, Stage.GetDifficulty());
		Assert.Equal(0.1f, Stage.GetBigMonPoten());

		for (int i = 0; i < 8; i++) Walk(1);
		// 58 is the 50 portal steps added directly plus eight walked steps.
		Assert.Equal(58, DataMng.instance.GetSteps());
		Assert.Equal(1, Stage.GetDifficulty());
		Assert.Equal(0.2f, Stage.GetBigMonPoten());
		Assert.Equal(2, UserdataContainer.instance.InGameSettingInfo.player_step_count);
		Assert.True(Hud.mGradeIconOn[0].activeSelf);
		Assert.Equal("UI_InGame_18", Hud.mUiInGameToastMessage.mToastMessage.text);
		// Passing the portal clears the bar, and a single step then shows it full again.
		Assert.Equal(0f, Hud.mProgressBar.value);
		Steps(1);
		Assert.Equal(1f, Hud.mProgressBar.value);
	}
}
