/*
 * Option screen handlers: translates two labels whose initial text serves as the lookup key, opens
 * popup 19 for account linking and links the account through Social authentication.
 */
using UnityEngine;

public class UIOptionMng : MonoBehaviour
{
	public UIMainLobbyMng mUiMainLobbyMng;

	public UILabel mTitleText;
	public UILabel mAccountLinkText;

	void Start()
	{
		mTitleText.text = Constant.LoadLanguageText(mTitleText.text);
		mAccountLinkText.text = Constant.LoadLanguageText(mAccountLinkText.text);
	}

	public void OnAccountLink()
	{
		SoundMng.instance.PlayEfx(Constant.SoundType.UIButton);
		mUiMainLobbyMng.mUiMng.OnPopUpOpen(19, Constant.DataEvent.None, Constant.MoneyType.None, 0);
	}

	public void AccountLinkProc()
	{
		// On success, stores the local user id, shows loading and notifies Social_Google_Success;
		// on failure, nothing happens.
		Social.localUser.Authenticate(success =>
		{
			if (success)
			{
				DataMng.instance.SetGoogleId(Social.localUser.id);
				mUiMainLobbyMng.mUiMng.OnLoading(Constant.LodingMode.ServerConnect, true);
				DataMng.instance.Notify(Constant.DataEvent.Social_Google_Success);
			}
		});
	}
}
