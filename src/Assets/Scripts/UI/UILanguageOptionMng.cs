/*
 * Runs a language choice popup with eight marks, one per language, where a selection is an int
 * code from 1 to 8. On every enable the code of the language in use is read from DataMng and its
 * mark shown. Each language button stores its code and shows only its own mark. The selection is
 * not applied here: the confirm action opens popup 51 through the lobby's UI manager, and
 * GetSelectLanguage exposes the chosen code.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Advertisements;

public class UILanguageOptionMng : MonoBehaviour
{
    public UIMainLobbyMng mUiMainLobbyMng;

    public UISprite mMarkSelectKo;
    public UISprite mMarkSelectJp;
    public UISprite mMarkSelectEn;
    public UISprite mMarkSelectCh;
    public UISprite mMarkSelectTa;
    public UISprite mMarkSelectTh;
    public UISprite mMarkSelectSp;
    public UISprite mMarkSelectVi;

    public UILabel mLanguageChangeText;
    public UILabel mBtnConfirm;

    /// <summary>
    /// Language code 1 to 8 whose mark is shown; set on enable from the language in use, then by
    /// the buttons.
    /// </summary>
    int mSelectLanguage;

    void Start()
    {
        mLanguageChangeText.text = Constant.LoadLanguageText("UI_LanguageSelect_2");
        mBtnConfirm.text = Constant.LoadLanguageText("UI_InGame_10");
    }

    /// <summary>
    /// Runs on each reopen, so a choice left unconfirmed last time is dropped and the mark returns
    /// to the language in use.
    /// </summary>
    void OnEnable()
    {
        mSelectLanguage = DataMng.instance.GetUseLanguage();
        OnSelectMark(mSelectLanguage);
    }

    public void CloseThisPopup()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Opens popup 51 with no data event, no money type and zero amounts.
    /// </summary>
    public void OnChangeLanguage()
    {
        mUiMainLobbyMng.mUiMng.OnPopUpOpen(51, Constant.DataEvent.None, Constant.MoneyType.None, 0, 0, 0);
    }

    public int GetSelectLanguage()
    {
        return mSelectLanguage;
    }

    /// <summary>
    /// Codes do not follow the button order: Ko 1, En 2, Jp 3, Ch 4, Ta 5, Sp 6, Vi 7, Th 8.
    /// </summary>
    public void OnSelectKo()
    {
        OnSelectMark(1);
    }

    public void OnSelectJp()
    {
        OnSelectMark(3);
    }

    public void OnSelectEn()
    {
        OnSelectMark(2);
    }

    public void OnSelectCh()
    {
        OnSelectMark(4);
    }

    public void OnSelectTa()
    {
        OnSelectMark(5);
    }
    public void OnSelectTh()
    {
        OnSelectMark(8);
    }

    public void OnSelectSp()
    {
        OnSelectMark(6);
    }

    public void OnSelectVi()
    {
        OnSelectMark(7);
    }

    /// <summary>
    /// All eight marks are hidden before one is shown, so only one is ever visible; a code outside
    /// 1 to 8 is still stored but leaves every mark hidden.
    /// </summary>
    void OnSelectMark(int selectMark)
    {
        mSelectLanguage = selectMark;
        mMarkSelectKo.gameObject.SetActive(false);
        mMarkSelectJp.gameObject.SetActive(false);
        mMarkSelectEn.gameObject.SetActive(false);
        mMarkSelectCh.gameObject.SetActive(false);
        mMarkSelectTa.gameObject.SetActive(false);
        mMarkSelectTh.gameObject.SetActive(false);
        mMarkSelectSp.gameObject.SetActive(false);
        mMarkSelectVi.gameObject.SetActive(false);

        switch (selectMark)
        {
            case 1:
                mMarkSelectKo.gameObject.SetActive(true);
                break;
            case 2:
                mMarkSelectEn.gameObject.SetActive(true);
                break;
            case 3:
                mMarkSelectJp.gameObject.SetActive(true);
                break;
            case 4:
                mMarkSelectCh.gameObject.SetActive(true);
                break;
            case 5:
                mMarkSelectTa.gameObject.SetActive(true);
                break;
            case 6:
                mMarkSelectSp.gameObject.SetActive(true);
                break;
            case 7:
                mMarkSelectVi.gameObject.SetActive(true);
                break;
            case 8:
                mMarkSelectTh.gameObject.SetActive(true);
                break;
        }
    }
}
