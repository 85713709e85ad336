// The "play" scene: its root objects with the game's own components, and the parts of the missing prefabs the game's code reaches.
using UnityEngine;
using static InventoryPrefab;

public static class PlayScene
{
	public static void Build()
	{
		InventoryPrefab.Build();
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
		PlayerCtrl player = Resources.Load<GameObject>("Player").GetComponent<PlayerCtrl>();
		if (player.BuffTransArr.Length > 0) return;
		player.BuffTransArr = new[] { Part(player.gameObject, "Buff0").transform, Part(player.gameObject, "Buff1").transform, Part(player.gameObject, "Buff2").transform };

		PetCtrl pet = Resources.Load<GameObject>("Pet").GetComponent<PetCtrl>();
		pet.PetAttack.SetActive(false);
		pet.PetHeal.SetActive(false);

		Resources.Load<GameObject>("UIPrologue").GetComponent<UIPrologueMng>();
		foreach (string dialogue in new[] { "TutorialDialogue", "TutorialDialogue01", "TutorialDialogue02", "TutorialDialogue03", "TutorialDialogue04", "TutorialDialogue05" })
			Resources.Load<GameObject>(dialogue).GetComponent<TutoCtrl>();

		UIInGameMng hud = Resources.Load<GameObject>("UIInGame").GetComponent<UIInGameMng>();
		hud.mBattleSkillButton = new GameObject[2];
		hud.mBattleSkillActive = new GameObject[2];
		for (int i = 0; i < 2; i++)
		{
			hud.mBattleSkillButton[i] = Part(hud.gameObject, "BtnBattleSkill" + i);
			hud.mBattleSkillActive[i] = Part(hud.mBattleSkillButton[i], "Active");
		}
		hud.mGradeIcon = new GameObject[4];
		hud.mGradeIconOn = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			hud.mGradeIcon[i] = Part(hud.gameObject, "GradeIcon" + i);
			hud.mGradeIconOn[i] = Part(hud.mGradeIcon[i], "On");
		}
		Part(hud.gameObject, "BtnTempInventory");
		Part(hud.gameObject, "GetItemInfo");
		hud.mBtnAdvertPotion.name = "Btn_AdHeart";
		hud.mUiPlayerGameFail.transform.SetParent(hud.mFailPanel.transform, false);
		hud.mUiInGameTempInventoryMng.transform.SetParent(hud.mTempInventory.transform, false);
		foreach (Component part in new Component[] { hud.mUiBuffMng, hud.mUiInGameToastMessage, hud.mUiPlayerGameFail, hud.mUiInGameTempInventoryMng })
			part.gameObject.SetActive(true);

		UITopInfoMng top = Resources.Load<GameObject>("UITopInfo").GetComponent<UITopInfoMng>();
		Part(top.gameObject, "BtnInventory");
		Part(top.mInGameInfo, "InGameKeyUI");
		Part(top.mInGameInfo, "BtnPosion");
	}
}
