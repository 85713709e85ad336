// The "play" scene: its root objects with the game's own components, and the parts of the missing prefabs the game's code reaches.
using UnityEngine;

public static class PlayScene
{
	public static void Build()
	{
		Prefabs();
		GameObject cam = new GameObject("Main Camera") { tag = "MainCamera" };
		cam.transform.position = new Vector3(0f, 0f, -10f);
		cam.AddComponent<Camera>();
		cam.AddComponent<PlayCam>();
		new GameObject("HUDRoot").AddComponent<HUDRoot>();

		GameObject stage = new GameObject("StageMng");
		GameObject ui = new GameObject("UIMng");
		stage.SetActive(false);
		ui.SetActive(false);
		ui.transform.SetParent(new GameObject("UI Root").transform);
		UIMng uiMng = ui.AddComponent<UIMng>();
		uiMng.mUiMode = Constant.UiMode.InGame;
		uiMng.mMainCamera = cam.GetComponent<Camera>();
		stage.AddComponent<StageMng>();
		stage.AddComponent<StageStartCtrl>().mUiMng = uiMng;
		EngineHost.MarkPlaceholder(stage);
		stage.SetActive(true);
		ui.SetActive(true);
	}

	// What the prefabs hold beyond a blank placeholder: arrays, parts that run by themselves, children found by name.
	static void Prefabs()
	{
		GameObject player = Resources.Load<GameObject>("Player");
		PlayerCtrl playerCtrl = player.GetComponent<PlayerCtrl>();
		if (playerCtrl.BuffTransArr.Length > 0) return;
		playerCtrl.BuffTransArr = new[] { Part(player, "Buff0").transform, Part(player, "Buff1").transform, Part(player, "Buff2").transform };

		Resources.Load<GameObject>("UIPrologue").GetComponent<UIPrologueMng>();

		GameObject hud = Resources.Load<GameObject>("UIInGame");
		UIInGameMng inGame = hud.GetComponent<UIInGameMng>();
		inGame.mBattleSkillButton = new GameObject[2];
		inGame.mBattleSkillActive = new GameObject[2];
		for (int i = 0; i < 2; i++)
		{
			inGame.mBattleSkillButton[i] = Part(hud, "BtnBattleSkill" + i);
			inGame.mBattleSkillActive[i] = Part(inGame.mBattleSkillButton[i], "Active");
		}
		inGame.mGradeIcon = new GameObject[4];
		inGame.mGradeIconOn = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			inGame.mGradeIcon[i] = Part(hud, "GradeIcon" + i);
			inGame.mGradeIconOn[i] = Part(inGame.mGradeIcon[i], "On");
		}
		inGame.mBtnAdvertPotion = Part(hud, "Btn_AdHeart");
		Part(hud, "BtnTempInventory");
		Part(hud, "GetItemInfo");
		inGame.mUiBuffMng = Part(hud, "Buff").AddComponent<UIBuffMng>();
		inGame.mUiInGameToastMessage = Part(hud, "ToastMessage").AddComponent<UIInGameToastMessage>();
		inGame.mFailPanel = Part(hud, "FailPanel");
		inGame.mUiPlayerGameFail = inGame.mFailPanel.AddComponent<UIPlayerGameFail>();
		inGame.mTempInventory = Part(hud, "TempInventory");
		inGame.mUiInGameTempInventoryMng = inGame.mTempInventory.AddComponent<UIInGameTempInventoryMng>();

		GameObject top = Resources.Load<GameObject>("UITopInfo");
		UITopInfoMng topInfo = top.GetComponent<UITopInfoMng>();
		Part(top, "BtnInventory");
		topInfo.mInGameInfo = Part(top, "InGameInfo");
		Part(topInfo.mInGameInfo, "InGameKeyUI");
		Part(topInfo.mInGameInfo, "BtnPosion");
	}

	static GameObject Part(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		EngineHost.MarkPlaceholder(go);
		return go;
	}
}
