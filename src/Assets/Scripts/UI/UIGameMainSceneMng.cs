/*
 * Forwards login to UIMng; game start hides the nickname popup and loads camp_new.
 */
using UnityEngine;

public class UIGameMainSceneMng : MonoBehaviour
{
	public UIMng mUiMng;

	public void OnUserLoginProc()
	{
		mUiMng.SetUserLogin();
	}

	public void OnGameStart()
	{
		mUiMng.mUiNicknamePopup.SetActive(false);
		mUiMng.mLodingMng.OnSceneLoad("camp_new");
	}
}
