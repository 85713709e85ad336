/*
 * Fills in and shows one modal dialog chosen by an integer popup index, then reports the player's
 * answer back to the owning UI manager. PopupBoxSetting maps the index to a title key, a body key
 * and a button layout. It then switches the matching buttons on, optionally fills a price or
 * reward row through SetBtnMoney, and activates the dialog with a sound. Each button handler
 * records whether the answer was positive and goes through OnClosePopup, which hides the dialog
 * and calls mUiMng.ReturnPopupResult. The index, layout and error and update flags stay in fields
 * between showing and closing, so PopupBoxSetting must run before any button handler.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI 팝업 매니저
/// </summary>
public class UIPopUpMng : MonoBehaviour {
	public UIMng mUiMng;
	public UILabel mPopupTitle;
	public UILabel mPopupText;
	public GameObject mYesBtn;
	public GameObject mNoBtn;
	public GameObject mOkBtn;
	public GameObject mBuyBtn;
	public GameObject mBuyNoBtn;
	public GameObject mRewardDetailInfo;
	public UISprite mBuyIcon;
	public UILabel mBuyPrice;
	public UISprite mRewardIcon;
	public UILabel mRewardAmount;
	public UILabel mBtnYes;
	public UILabel mBtnNo;
	/// <summary>
	/// Index from the last PopupBoxSetting call; it is sent back on close and returned by
	/// GetPopupIndex.
	/// </summary>
	private int mPopupIndex;
	private Constant.PopupButtonView mPopupType;
	/// <summary>
	/// True for Yes, OK and Buy, false for No; sent with the index when the popup closes normally.
	/// </summary>
	private bool mPopupState;
	/// <summary>
	/// When set, closing reports the fixed code 999 instead of the index; PopupBoxSetting clears it
	/// at the start of each call.
	/// </summary>
	private bool mIsServerError;
	/// <summary>
	/// Set by index 201; closing then reports 998 unless the server-error flag is also set.
	/// </summary>
	private bool mIsUpdate;

	/// <summary> 팝업창 데이터 설정 </summary>
	public void PopupBoxSetting(int popUpIndex, Constant.DataEvent dataEvent, Constant.MoneyType setMoneyType, int setMoneyAmount, int showRewardInfo = 0, float setMoneyAmountFloat = 0) {
		// The index is stored before the switch so it is still known when the player closes the
		// dialog.
		mPopupIndex = popUpIndex;
		mIsServerError = false;
		// Each case picks localized keys for title and body and the button layout. An index with
		// no matching case leaves the labels and mPopupType as the previous popup left them.
		switch(mPopupIndex) {
			case 1:
			case 2:
				mPopupTitle.text = Constant.LoadLanguageText("Popup_1");
				// Indexes 1 and 2 share a title and layout and differ only in the body key.
				switch(mPopupIndex) {
					case 1:
						mPopupText.text = Constant.LoadLanguageText("Popup_2");
						break;
					case 2:
						mPopupText.text = Constant.LoadLanguageText("Popup_3");
						break;
				}
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 3:
				mPopupTitle.text = Constant.LoadLanguageText("Popup_5");
				mPopupText.text = Constant.LoadLanguageText("Popup_6");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 4:
				mPopupTitle.text = Constant.LoadLanguageText("Popup_5");
				mPopupText.text = Constant.LoadLanguageText("Popup_7");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 5:
				mPopupTitle.text = Constant.LoadLanguageText("Popup_5");
				mPopupText.text = Constant.LoadLanguageText("Popup_8");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 6:
				mPopupTitle.text = Constant.LoadLanguageText("Popup_5");
				mPopupText.text = Constant.LoadLanguageText("Popup_9");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 7:
				mPopupTitle.text = Constant.LoadLanguageText("Popup_10");
				mPopupText.text = Constant.LoadLanguageText("Popup_11");
				mPopupType = Constant.PopupButtonView.IsBuy;
				break;
			// Cases that assign string.Empty show no title. Later cases instead pass string.Empty
			// to LoadLanguageText and show whatever it returns for that key.
			case 10:
				mPopupTitle.text = string.Empty;
				mPopupText.text = Constant.LoadLanguageText("Popup_12");
				mPopupType = Constant.PopupButtonView.IsYesNo;
				break;
			case 11:
				mPopupTitle.text = string.Empty;
				mPopupText.text = Constant.LoadLanguageText("Popup_13");
				mPopupType = Constant.PopupButtonView.IsBuy;
				break;
			case 12:
				mPopupTitle.text = string.Empty;
				mPopupText.text = Constant.LoadLanguageText("Popup_14");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 13:
				mPopupTitle.text = string.Empty;
				mPopupText.text = Constant.LoadLanguageText("Popup_15");
				mPopupType = Constant.PopupButtonView.IsBuy;
				break;
			case 14:
				mPopupTitle.text = Constant.LoadLanguageText("Popup_5");
				mPopupText.text = Constant.LoadLanguageText("Popup_20");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 15:
				mPopupTitle.text = Constant.LoadLanguageText("Popup_5");
				mPopupText.text = Constant.LoadLanguageText("Popup_21");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 16:
				mPopupTitle.text = string.Empty;
				mPopupText.text = Constant.LoadLanguageText("Popup_22");
				mPopupType = Constant.PopupButtonView.IsYesNo;
				break;
			case 17:
				mPopupTitle.text = Constant.LoadLanguageText("Popup_5");
				mPopupText.text = Constant.LoadLanguageText("Popup_23");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 18:
				mPopupTitle.text = Constant.LoadLanguageText("Popup_5");
				mPopupText.text = Constant.LoadLanguageText("Popup_24");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 19:
				mPopupTitle.text = string.Empty;
				mPopupText.text = Constant.LoadLanguageText("Popup_25");
				mPopupType = Constant.PopupButtonView.IsYesNo;
				break;
			case 20:
				mPopupTitle.text = string.Empty;
				mPopupText.text = Constant.LoadLanguageText("Popup_26");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 21:
				mPopupTitle.text = string.Empty;
				mPopupText.text = Constant.LoadLanguageText("Popup_27");
				mPopupType = Constant.PopupButtonView.IsYesNo;
				break;
			case 22:
				mPopupTitle.text = string.Empty;
				mPopupText.text = Constant.LoadLanguageText("Popup_28");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 23:
				mPopupTitle.text = Constant.LoadLanguageText("Popup_5");
				mPopupText.text = Constant.LoadLanguageText("Popup_29");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 24:
				mPopupTitle.text = Constant.LoadLanguageText("Popup_5");
				mPopupText.text = Constant.LoadLanguageText("Popup_30");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 25:
				mPopupTitle.text = Constant.LoadLanguageText(string.Empty);
				mPopupText.text = Constant.LoadLanguageText("Popup_31");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 26:
				mPopupTitle.text = Constant.LoadLanguageText(string.Empty);
				mPopupText.text = Constant.LoadLanguageText("Popup_32");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 27:
				mPopupTitle.text = Constant.LoadLanguageText(string.Empty);
				mPopupText.text = Constant.LoadLanguageText("Popup_33");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 28:
				mPopupTitle.text = Constant.LoadLanguageText(string.Empty);
				mPopupText.text = Constant.LoadLanguageText("Popup_34");
				mPopupType = Constant.PopupButtonView.IsYesNo;
				break;
			case 29:
				mPopupTitle.text = Constant.LoadLanguageText(string.Empty);
				mPopupText.text = Constant.LoadLanguageText("Popup_35");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 30:
				mPopupTitle.text = Constant.LoadLanguageText(string.Empty);
				mPopupText.text = Constant.LoadLanguageText("Popup_36");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 31:
				mPopupTitle.text = Constant.LoadLanguageText("Popup_5");
				mPopupText.text = Constant.LoadLanguageText("Popup_38");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 32:
				mPopupTitle.text = Constant.LoadLanguageText("Popup_16");
				mPopupText.text = Constant.LoadLanguageText("Popup_39");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 33:
				mPopupTitle.text = Constant.LoadLanguageText("Popup_5");
				mPopupText.text = Constant.LoadLanguageText("Popup_40");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 34:
				mPopupTitle.text = Constant.LoadLanguageText(string.Empty);
				mPopupText.text = Constant.LoadLanguageText("Popup_41");
				mPopupType = Constant.PopupButtonView.IsBuy;
				break;
			case 35:
				mPopupTitle.text = Constant.LoadLanguageText("Popup_17");
				mPopupText.text = Constant.LoadLanguageText("Popup_42");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 36:
				mPopupTitle.text = Constant.LoadLanguageText("Popup_17");
				mPopupText.text = Constant.LoadLanguageText("Popup_43");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 37:
				mPopupTitle.text = Constant.LoadLanguageText("Popup_17");
				mPopupText.text = Constant.LoadLanguageText("Popup_44");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 38:
				mPopupTitle.text = Constant.LoadLanguageText("Popup_5");
				mPopupText.text = Constant.LoadLanguageText("Popup_45");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 39:
				mPopupTitle.text = Constant.LoadLanguageText("Popup_1");
				mPopupText.text = Constant.LoadLanguageText("Popup_46");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 40:
				mPopupTitle.text = Constant.LoadLanguageText("Popup_17");
				mPopupText.text = Constant.LoadLanguageText("Popup_47");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 41:
				mPopupTitle.text = Constant.LoadLanguageText("Popup_17");
				mPopupText.text = Constant.LoadLanguageText("Popup_48");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 42:
				mPopupTitle.text = Constant.LoadLanguageText("Popup_17");
				mPopupText.text = Constant.LoadLanguageText("Popup_49");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 43:
				mPopupTitle.text = Constant.LoadLanguageText(string.Empty);
				mPopupText.text = Constant.LoadLanguageText("Popup_50");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 44:
				mPopupTitle.text = Constant.LoadLanguageText("Popup_17");
				mPopupText.text = Constant.LoadLanguageText("Popup_51");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 45:
				mPopupTitle.text = Constant.LoadLanguageText("Popup_1");
				mPopupText.text = Constant.LoadLanguageText("Popup_53");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 46:
				mPopupTitle.text = Constant.LoadLanguageText("Popup_5");
				mPopupText.text = Constant.LoadLanguageText("Popup_54");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 47:
				mPopupTitle.text = Constant.LoadLanguageText("Popup_1");
				mPopupText.text = Constant.LoadLanguageText("Popup_55");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 48:
				mPopupTitle.text = Constant.LoadLanguageText("Popup_1");
                mPopupText.text = Constant.LoadLanguageText("Popup_56");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 49:
				mPopupTitle.text = Constant.LoadLanguageText("Popup_1");
				mPopupText.text = Constant.LoadLanguageText("Popup_57");
				mPopupType = Constant.PopupButtonView.IsBuy;
				break;
			case 50:
				mPopupTitle.text = Constant.LoadLanguageText(string.Empty);
				mPopupText.text = Constant.LoadLanguageText("Popup_58");
				mPopupType = Constant.PopupButtonView.IsBuy;
				break;
			case 51:
				mPopupTitle.text = Constant.LoadLanguageText(string.Empty);
				mPopupText.text = Constant.LoadLanguageText("Popup_59");
				mPopupType = Constant.PopupButtonView.IsYesNo;
				break;
			case 89:
				mPopupTitle.text = Constant.LoadLanguageText("Popup_1");
				mPopupText.text = Constant.LoadLanguageText("Popup_16");
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 90:
				mPopupTitle.text = Constant.LoadLanguageText("Popup_17");
                // A result equal to the key itself is treated as a failed lookup. A hard-coded
                // title is shown instead, and the popup is flagged as a server error, so closing
                // reports 999.
                if(mPopupTitle.text == "Popup_17") {
					mPopupTitle.text = "오류";
					mIsServerError = true;
				}
				// The body depends on the result code stored in UserdataContainer; a code not
				// listed here leaves the previous body text in place.
				switch(UserdataContainer.instance.mServerResult) {
					case -7:
					case -6:
					case -5:
					case -4:
					case -3:
					case -1:
						mPopupText.text = Constant.LoadLanguageText("Popup_18");
						// Same key-echo check as for the title, with a hard-coded fallback
						// message; this path does not set the error flag.
						if(mPopupText.text == "Popup_18") {
							mPopupText.text = "서버에 연결할 수 없습니다.\n잠시 후 다시 시도해 주세요.";
						}
						break;
					case -2:
						// Only code -2 marks a server error here. For example, a result of -2
						// closes with 999, while -1 closes with index 90 unless the title lookup
						// failed.
						mIsServerError = true;
						mPopupText.text = Constant.LoadLanguageText("Popup_19");
						break;
				}
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 91:
				mPopupTitle.text = Constant.LoadLanguageText("Popup_17");
				// Unlike index 90, no result code sets the error flag here, so closing reports 91
				// rather than 999.
				switch(UserdataContainer.instance.mServerResult) {
					case -6:
					case -3:
					case -2:
					case -1:
						mPopupText.text = Constant.LoadLanguageText("Popup_18");
						break;
					case -5:
					case -4:
						mPopupText.text = Constant.LoadLanguageText("Popup_14");
						break;
					case -7:
						mPopupText.text = Constant.LoadLanguageText("Popup_6");
						break;
					case -8:
						mPopupText.text = Constant.LoadLanguageText("Popup_7");
						break;
				}
				mPopupType = Constant.PopupButtonView.IsOK;
				break;
			case 100:
				mPopupTitle.text = string.Empty;
				mPopupText.text = Constant.LoadLanguageText("Popup_4");
				mPopupType = Constant.PopupButtonView.IsBuy;
				// Fills the price row here; the IsBuy branch below calls SetBtnMoney again and
				// also passes the float amount.
				SetBtnMoney(setMoneyType, setMoneyAmount);
				break;
			case 201:
				mPopupTitle.text = string.Empty;
				mPopupText.text = Constant.LoadLanguageText("VersionCheck_01");
				mPopupType = Constant.PopupButtonView.IsOK;
				// Version-check popup: closing reports 998 instead of the index.
				mIsUpdate = true;
				break;
			case 202:
				mPopupTitle.text = string.Empty;
				mPopupText.text = Constant.LoadLanguageText("VersionCheck_02");
				mPopupType = Constant.PopupButtonView.IsOK;
				// Treated as a server error, so closing reports 999.
				mIsServerError = true;
				break;
		}

		// The Yes and No labels are reloaded on every call, even when those buttons stay hidden.
		mBtnYes.text = Constant.LoadLanguageText("Talk_answer_0_2");
		mBtnNo.text = Constant.LoadLanguageText("Talk_answer_0_3");

		// Exactly one button group is left active: OK alone, Yes and No, or Buy with its cancel
		// button. Every button object is switched on or off on each call, so a dialog reused with
		// a different layout does not keep the old buttons.
		if(mPopupType == Constant.PopupButtonView.IsOK) {
			mYesBtn.SetActive(false);
			mNoBtn.SetActive(false);
			mOkBtn.SetActive(true);
			mBuyBtn.SetActive(false);
			mBuyNoBtn.SetActive(false);
		} else if(mPopupType == Constant.PopupButtonView.IsYesNo) {
			mYesBtn.SetActive(true);
			mNoBtn.SetActive(true);
			mOkBtn.SetActive(false);
			mBuyBtn.SetActive(false);
			mBuyNoBtn.SetActive(false);
		} else if(mPopupType == Constant.PopupButtonView.IsBuy) {
			// setRewardInfo 0 writes to the buy icon and price label. A Cash price prints the
			// float amount, and any other type prints the int amount.
			SetBtnMoney(setMoneyType, setMoneyAmount, 0, setMoneyAmountFloat);
			mYesBtn.SetActive(false);
			mNoBtn.SetActive(false);
			mOkBtn.SetActive(false);
			mBuyBtn.SetActive(true);
			mBuyNoBtn.SetActive(true);
		}

		// The reward row is hidden first and shown again only when showRewardInfo is positive, so
		// a previous popup's reward row does not linger.
		mRewardDetailInfo.SetActive(false);
		if(showRewardInfo > 0) {
			// setRewardInfo 1 sends the icon and amount to the reward widgets and turns
			// mRewardDetailInfo on.
			SetBtnMoney(setMoneyType, setMoneyAmount, 1);
		}

		// The dialog is activated only after all labels and buttons are set, and the popup sound
		// plays on every show.
		this.gameObject.SetActive(true);
		SoundMng.instance.PlayEfx(Constant.SoundType.UIPopup);
	}

	/// <summary> 팝업창 골드 설정 </summary>
	private void SetBtnMoney(Constant.MoneyType setMoneyType, int setMoneyAmount, int setRewardInfo = 0, float setMoneyAmountFloat = 0) {
		UISprite deploySprite;
		UILabel deployText;
		// 0 selects the buy icon and price; any other value selects the reward icon and amount.
		// The reward detail row is shown or hidden to match the choice.
		if(setRewardInfo == 0) {
			deploySprite = mBuyIcon;
			deployText = mBuyPrice;
			mRewardDetailInfo.SetActive(false);
		} else {
			deploySprite = mRewardIcon;
			deployText = mRewardAmount;
			mRewardDetailInfo.SetActive(true);
		}
		// None and Cash clear the icon; a money type not listed keeps the sprite set by an earlier
		// call.
		switch(setMoneyType) {
			case Constant.MoneyType.None:
			case Constant.MoneyType.Cash:
				deploySprite.spriteName = string.Empty;
				break;
			case Constant.MoneyType.Gold:
				deploySprite.spriteName = "Icon_Gold";
				break;
			case Constant.MoneyType.Gem:
				deploySprite.spriteName = "Icon_Jewel";
				break;
			case Constant.MoneyType.SealStone:
				deploySprite.spriteName = "Icon_Sealstone";
				break;
		}
		// Cash is shown from the float amount with a dollar prefix, so 4.99f gives "$ 4.99". The
		// other types use the int amount with group separators.
		if(setMoneyType == Constant.MoneyType.Cash) {
			deployText.text = "$ " + setMoneyAmountFloat.ToString();
		} else {
			deployText.text = GetThousandCommaText(setMoneyAmount);
		}
	}

	/// <summary> 예 </summary>
	public void OnYes() {
		// Yes and No restore normal game speed before closing; OK and Buy leave Time.timeScale as
		// it is.
		Time.timeScale = 1f;
		mPopupState = true;
		OnClosePopup();
	}

	/// <summary> 아니오 </summary>
	public void OnNo() {
		Time.timeScale = 1f;
		mPopupState = false;
		OnClosePopup();
	}

	/// <summary> OK </summary>
	public void OnOk() {
		// OK and Buy both report a positive answer, as Yes does.
		mPopupState = true;
		OnClosePopup();
	}

	/// <summary> 구매 </summary>
	public void OnBuy() {
		mPopupState = true;
		OnClosePopup();
	}

	/// <summary> 팝업창 닫기 </summary>
	private void OnClosePopup() {
		// The dialog is hidden before the result is returned. If ReturnPopupResult opens a new
		// popup on this same object, that popup is therefore not switched off afterwards.
		SoundMng.instance.PlayEfx(Constant.SoundType.UIButton);
		this.gameObject.SetActive(false);
		// Precedence on close: a server error reports 999 with true, then an update reports 998
		// with true, and only otherwise the stored index and answer.
		if(mIsServerError) {
			mUiMng.ReturnPopupResult(999, true);
		} else if(mIsUpdate) {
			mUiMng.ReturnPopupResult(998, true);
		} else {
			mUiMng.ReturnPopupResult(mPopupIndex, mPopupState);
		}
	}

	/// <summary> 팝업창 인덱스 리턴 </summary>
	public int GetPopupIndex() {
		return mPopupIndex;
	}

	/// <summary> 팝업창 버튼 표시 </summary>
	public Constant.PopupButtonView GetPopupType() {
		return mPopupType;
	}

	/// <summary> 천단위 서식 </summary>
	private string GetThousandCommaText(int data) {
		// Uses the current culture's group separator and always shows at least one digit, so
		// 1234567 gives "1,234,567" and 0 gives "0".
		return string.Format("{0:#,##0}", data);
	}
}
