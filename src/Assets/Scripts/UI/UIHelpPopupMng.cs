/*
 * Shows help by index, building the keys Help_Title_N and Help_Contents_N (3 gives Help_Title_3),
 * and plays a popup sound on open and a button sound on close.
 */
using UnityEngine;

public class UIHelpPopupMng : MonoBehaviour
{
	public UIMng mUiMng;

	public UILabel mHelpTitle;
	public UILabel mHelpContents;

	public void SetHelpPopupContents(int helpIndex)
	{
		mHelpTitle.text = Constant.LoadLanguageText("Help_Title_" + helpIndex.ToString());
		mHelpContents.text = Constant.LoadLanguageText("Help_Contents_" + helpIndex.ToString());
		gameObject.SetActive(true);
		SoundMng.instance.PlayEfx(Constant.SoundType.UIPopup);
	}

	public void OnClose()
	{
		SoundMng.instance.PlayEfx(Constant.SoundType.UIButton);
		gameObject.SetActive(false);
	}
}
