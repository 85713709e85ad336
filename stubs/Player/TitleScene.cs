// The title scene: the game's server setting, sound, and UIMng in Main mode.
using UnityEngine;

public static class TitleScene
{
	public const string Name = "GameMain";

	public static void Build()
	{
		var net = new GameObject("NetworkMng").AddComponent<NetworkMng>();
		net.mVersionCheckUrl = Program.Url + "version";
		new GameObject("SoundMng").AddComponent<SoundMng>();
		var ui = new GameObject("UIMng");
		ui.SetActive(false);
		ui.transform.SetParent(new GameObject("UI Root").transform);
		ui.AddComponent<UIMng>().mUiMode = Constant.UiMode.Main;
		ui.SetActive(true);
	}
}
