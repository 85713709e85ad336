// The camp scene ("camp_new"): the main camera, the camp player, UIMng in MainLobby mode and IAPMng beside it.
using UnityEngine;

public static class CampScene
{
	public static void Build()
	{
		InventoryPrefab.Build();
		LobbyPrefab.Build();
		ShopPrefab.Build();
		var cam = new GameObject("Main Camera") { tag = "MainCamera" };
		cam.transform.localPosition = new Vector3(0f, 0f, -10f);
		cam.AddComponent<Camera>();
		var root = new GameObject("UI Root").transform;
		var iap = new GameObject("IAPMng");
		iap.SetActive(false);
		iap.transform.SetParent(root);
		var panel = new GameObject("LoadingPanel");
		panel.transform.SetParent(iap.transform);
		panel.SetActive(false);
		iap.AddComponent<IAPMng>().mLoadingPanel = panel;
		iap.SetActive(true);
		var ui = new GameObject("UIMng");
		ui.SetActive(false);
		ui.transform.SetParent(root);
		var mng = ui.AddComponent<UIMng>();
		mng.mUiMode = Constant.UiMode.MainLobby;
		mng.mMainCamera = cam.GetComponent<Camera>();
		ui.SetActive(true);
		var player = new GameObject("Player");
		player.SetActive(false);
		EngineHost.MarkPlaceholder(player);
		player.AddComponent<PlayerMiniCtrl>();
		player.AddComponent<PlayerSkinCtrl>();
		player.SetActive(true);
	}
}
