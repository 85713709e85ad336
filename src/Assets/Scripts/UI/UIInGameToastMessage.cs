/*
 * Slides a toast in from x = 800 to the centre, sets its icon and text by type, and slides it out
 * to x = -800 after 2.5 s.
 */
using DG.Tweening;
using UnityEngine;

public class UIInGameToastMessage : MonoBehaviour
{
	public UIInGameMng mUiInGameMng;

	public GameObject mImgPortal;

	public GameObject mImgReward;

	public UILabel mToastMessage;

	public void ShowToastMessage(Constant.ToastMessageType toastMessageType, int level)
	{
		gameObject.transform.localPosition = new Vector3(800f, 300f, 0f);
		switch (toastMessageType)
		{
		case Constant.ToastMessageType.Portal:
			mImgPortal.SetActive(true);
			mImgReward.SetActive(false);
			mToastMessage.text = Constant.LoadLanguageText("UI_InGame_17");
			break;
		case Constant.ToastMessageType.Reward:
			mImgPortal.SetActive(false);
			mImgReward.SetActive(true);
			// The level is shown counting from 1, so level 0 displays as 1.
			mToastMessage.text = Constant.LoadLanguageText("UI_InGame_18").Replace("{v1}", (level + 1).ToString());
			break;
		}
		gameObject.transform.DOLocalMove(new Vector3(0f, 300f, 0f), 0.8f, true);
		// Cancelling first means a new toast restarts the 2.5 s timer instead of being cut short
		// by an earlier one.
		CancelInvoke("EndToastMessage");
		Invoke("EndToastMessage", 2.5f);
	}

	private void EndToastMessage()
	{
		gameObject.transform.DOLocalMove(new Vector3(-800f, 300f, 0f), 0.8f, true);
	}
}
