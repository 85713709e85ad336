/*
 * On Start, translates its labels in place, using their scene text as language keys. Sends the
 * trimmed nickname to the server, or opens popup 37 when nothing but whitespace was entered.
 */
using UnityEngine;

public class UINicknamePopupMng : MonoBehaviour
{
	public UIMng mUiMng;

	public UILabel mTitleText;
	public UILabel mInfoText;
	public UILabel mBtnConfirmText;

	void Start()
	{
		mTitleText.text = Constant.LoadLanguageText(mTitleText.text);
		mInfoText.text = Constant.LoadLanguageText(mInfoText.text);
		mBtnConfirmText.text = Constant.LoadLanguageText(mBtnConfirmText.text);
	}

	public void OnNickNameChange(string nickName)
	{
		if (nickName.Trim() == string.Empty)
		{
			mUiMng.OnPopUpOpen(37, Constant.DataEvent.None, Constant.MoneyType.None, 0);
			return;
		}

		WWWForm dataBuilder = new WWWForm();
		// The name is sent trimmed, so "  Bob " is sent as "Bob".
		dataBuilder.AddField("nickname", nickName.Trim());

		mUiMng.OnLoading(Constant.LodingMode.ServerConnect, true);
		NetworkMng.instance.OnServerRequest(Constant.ServerRequestType.NickNameChange, dataBuilder);
	}
}
