/*
 * Builds and coordinates the scene's UI. On Start it instantiates the prefabs the current mode
 * needs (title, lobby or in-game) from Resources as children of this object, and gives each
 * panel's manager a back-reference to this object. Registered with DataMng as an observer, it
 * receives data events in OnNotify. There a negative UserdataContainer result selects an error
 * popup, while other results refresh the affected panels, close the loading overlay and start
 * follow-up work. Popup choices come back through ReturnPopupResult, and Update handles the back
 * key by closing the topmost open layer. Many handlers use managers that only some modes create,
 * so mUiMode decides which calls are valid.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// MonoBehaviour that owns the scene's panels and implements IObserver, so DataMng can push events
/// into OnNotify for its whole lifetime.
/// </summary>
public class UIMng : MonoBehaviour, IObserver {
    #region members
    /// <summary>
    /// Camera moved by CameraZome. In the lobby it gets an orthographic zoom and position tween; in
    /// other modes the change goes through the PlayCam component on the same object.
    /// </summary>
    public Camera mMainCamera;

    //UI
    public GameObject mUiMain;
    /// <summary>
    /// Panel roots stay null until their UICall method runs, and SceneUIInit runs only the ones
    /// listed for the current mode.
    /// </summary>
    public GameObject mUiTopInfo;
    public GameObject mUiMainLobby;
    public GameObject mUiInGame;
    public GameObject mUiInventory;
    public GameObject mUiShop;
    public GameObject mUiPopup;
    public GameObject mUiLoading;
    public GameObject mUiDialogue;
    public GameObject mUiReputation;
    public GameObject mUiNicknamePopup;
    public GameObject mUiHelpPopup;
    public GameObject mUiRankPopup;

    //UiMng
    public UIGameMainSceneMng mUiMainMng;
    /// <summary>
    /// Each manager is taken from its instantiated panel and gets mUiMng set to this. Code below
    /// tests a manager for existence with Unity's implicit bool conversion before using it.
    /// </summary>
    public UITopInfoMng mTopInfoMng;
    public UIMainLobbyMng mMainLobbyMng;
    public UIInGameMng mInGameMng;
    public UIInventoryMng mInventoryMng;
    public UIShopMng mShopMng;
    public UIPopUpMng mPopupMng;
    /// <summary>
    /// The loading panel is created in all three modes, so OnLoading and scene loads through this
    /// manager are valid everywhere.
    /// </summary>
    public UILoadingMng mLodingMng;
    public UIDialogueMng mDialogueMng;
    public UIReputationMng mUIReputationMng;
    public UINicknamePopupMng mUiNicknamePopupMng;
    public UIHelpPopupMng mUiHelpPopupMng;
    public UIRankPopupMng mUiRankPopupMng;

    /// <summary>
    /// Public field set per scene. It chooses which panels SceneUIInit builds and how Update and
    /// CameraZome behave; UIModeChange can switch it at runtime.
    /// </summary>
    public Constant.UiMode mUiMode;

    /// <summary>
    /// ShopSelectItemMode stores the shop slot here. OnShopItemSelect reads it later, when the
    /// player picks an inventory item, to send that item to the right shop section.
    /// </summary>
    Constant.EquipState mSelectSlot;

    /// <summary>
    /// Filled by CameraZome with the camera's local position at the start of each zoom change.
    /// </summary>
    Vector3 mMainCameraPosition;

    /// <summary>
    /// Stage object that opened the current dialogue. CloseDialogue passes it the answer and then
    /// clears it, so a later dialogue opened without a source triggers no callback.
    /// </summary>
    StuffCtrl mEventStuffCtrl;

    /// <summary>
    /// Set to 1 for the Google path and 2 for the FB path when a social login succeeds in the
    /// lobby. On User_Account_Link_Fail it decides which stored platform id is cleared.
    /// </summary>
    int mUserAccountLinkPlatformType;
    /// <summary>
    /// Advert kind stored by AdvertStart and sent with AdvertComplete. The completion handler
    /// branches on it: 1 rewards in the lobby, 2 revives the player, and any other value applies
    /// the in-game potion.
    /// </summary>
    int mAdvertType;
#endregion

#region method
    // Unity Method
    void Awake(){
        // Registration happens in Awake, before Start creates any panel, so notifications can
        // arrive while panel fields are still unset.
        DataMng.instance.AddObserver(this);
    }

    /// <summary>
    /// Releases panel references and unregisters from DataMng, so the singleton stops notifying
    /// this destroyed object.
    /// </summary>
    void OnDestroy(){
        mUiTopInfo = null;
        mUiMainLobby = null;
        mUiInGame = null;
        mUiInventory = null;
        mUiShop = null;
        mUiPopup = null;
        mUiLoading = null;

        //UiMng
        mMainLobbyMng = null;
        mInGameMng = null;
        mInventoryMng = null;
        mShopMng = null;
        mPopupMng = null;
        mLodingMng = null;
        DataMng.instance.RemoveObserver(this);
    }

	// Use this for initialization
	void Start () {
        // Panels are built before music starts. The lobby and in-game branches of SceneUIInit call
        // EffectEnd on the loading panel they have just created.
        SceneUIInit();
        SoundMng.instance.PlayMusicAfterLoadingScene();
	}
	
	// Update is called once per frame
	void Update () {
        // Back-key handling runs only on Android and in the Windows editor, and releasing either
        // Escape or Backspace triggers it.
        if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor){
            if(Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.Backspace)){
                // On the title screen the key quits at once, with no confirmation.
                if(mUiMode == Constant.UiMode.Main){
                    Application.Quit();
                }
                else if(mUiMode == Constant.UiMode.MainLobby){
                    // Lobby checks run from the top layer down, and only the first match is
                    // handled per press. The order is: pending purchase overlay, inventory, shop,
                    // popup, loading, mail, quest, boss popup, option popup. With nothing open it
                    // shows popup 21, which ReturnPopupResult answers by quitting.
                    if(transform.parent.GetComponentInChildren<IAPMng>().GetIsLoading()){
                        transform.parent.GetComponentInChildren<IAPMng>().HideLoadingPanel();
                        // Hides the purchase loading panel and replaces it with popup 38.
                        OnPopUpOpen(38, Constant.DataEvent.None, Constant.MoneyType.None, 0);
                    }
                    else if(mUiInventory.activeSelf){
                        // In equip mode the key cancels the pending equip instead of closing the
                        // whole inventory.
                        if(mInventoryMng.GetInventoryMode() == Constant.InventoryMode.ItemEquipMode){
                            mInventoryMng.OnCancel();
                        }
                        else{
                            OnCloseInventory();
                        }
                    }
                    else if(mUiShop.activeSelf){
                        CloseShop();
                    }
                    else if(mUiPopup.activeSelf){
                        // When the open popup is 21, the key calls OnYes instead of dismissing it.
                        // Other popups take OK when they only have an OK button, and No otherwise.
                        if(mPopupMng.GetPopupIndex() == 21){
                            mPopupMng.OnYes();
                        }
                        else{
                            if(mPopupMng.GetPopupType() == Constant.PopupButtonView.IsOK){
                                mPopupMng.OnOk();
                            }
                            else{
                                mPopupMng.OnNo();
                            }
                        }
                    }
                    else if(mUiLoading.activeSelf){
                        // While the loading overlay is up the key is swallowed, so nothing
                        // underneath it closes.
                        return;
                    }
                    else if(mMainLobbyMng.mMailObj.activeSelf){
                        mMainLobbyMng.CloseMailBox();
                    }
                    else if(mMainLobbyMng.mQuestObj.activeSelf){
                        mMainLobbyMng.OnCloseQuest();
                    }
                    else if(mMainLobbyMng.mBossPopup.activeSelf){
                        mMainLobbyMng.OnCloseBossPopup();
                    }
                    else if(mMainLobbyMng.mOptionPopup.activeSelf){
                        mMainLobbyMng.OnCloseOptionPopup();
                    }
                    else{
                        // Fallback when no lobby layer is open.
                        OnPopUpOpen(21, Constant.DataEvent.None, Constant.MoneyType.None, 0);
                    }
                }
                else if(mUiMode == Constant.UiMode.InGame){
                    // In-game order is inventory, then popup, then temporary inventory; with none
                    // open the key goes to mTopInfoMng.OnPush.
                    if(mUiInventory.activeSelf){
                        if(mInventoryMng.GetInventoryMode() == Constant.InventoryMode.ItemEquipMode){
                            mInventoryMng.OnCancel();
                        }
                        else{
                            OnCloseInventory();
                        }
                    }
                    else if(mUiPopup.activeSelf){
                        if(mPopupMng.GetPopupType() == Constant.PopupButtonView.IsOK){
                            mPopupMng.OnOk();
                        }
                        else{
                            mPopupMng.OnNo();
                        }
                    }
                    else if(mInGameMng.mTempInventory.activeSelf){
                        // Closes only when both the outer object and the manager's own panel are
                        // active; otherwise the press does nothing.
                        if(mInGameMng.mUiInGameTempInventoryMng.mTempInventory.activeSelf){
                            mInGameMng.OnCloseTempInventory();
                        }
                    }
                    else{
                        mTopInfoMng.OnPush();
                    }
                }
            }
        }
    }

    //Inventory UI 에서 스텟을 계산하기위해 로컬스텟 데이터 최신화
    public void RefreshStatusInfo(){
        // Delegates to the inventory manager, so it needs the inventory panel, which only the
        // lobby and in-game modes create.
        mInventoryMng.StatusInfoRefresh();
    }

    /// <summary>
    /// Creation order matters. In lobby and in-game modes the loading panel is created first so
    /// EffectEnd can run later in the same branch. In title mode the popup, loading and nickname
    /// panels exist before OnLoading and the metadata request run.
    /// </summary>
    void SceneUIInit(){
        switch(mUiMode){
            case Constant.UiMode.Main:
                UICallUIMain();
                UICallUIPopup();
                UICallUILoading();
                UICallNicknamePopup();

                //로딩 연출
                OnLoading(Constant.LodingMode.Login, true);
                // Only sends the request with an empty form; the reply is not read here and is
                // handled later through OnNotify.
                SetMetaData();
                break;

            case Constant.UiMode.MainLobby:
                UICallUILoading();
                UICallUITopInfo();
                UICallUIInventory();
                UICallUIPopup();
                UICallUIDialogue();
                UICallUIMainLobby();
                UICallUIShop();
                // The reputation panel is created two seconds later by Invoke with the method name
                // as a string, so renaming UICallUIReputation stops it being called. Until then
                // mUiReputation and mUIReputationMng are null.
                Invoke("UICallUIReputation", 2f);
                // Runs after the loading panel was created at the top of this branch.
                mLodingMng.EffectEnd();
                UICallHelpPopup();
                UICallRankPopup();
                break;

            case Constant.UiMode.InGame:
                UICallUILoading();
                UICallUITopInfo();
                UICallUIInventory();
                UICallUIPopup();
                UICallUIDialogue();
                UICallUIInGame();
                mLodingMng.EffectEnd();
                break;
        }
        // Every mode resets timeScale to 1. Time.timeScale is global and survives scene loads, so
        // a value left by the previous scene would otherwise carry over.
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Every UICall method follows one pattern: load the named prefab from Resources, instantiate
    /// it, give it a fixed name, parent it here, reset local position and scale, pass the manager a
    /// back-reference, and set its starting visibility. If the prefab is missing, Resources.Load
    /// returns null and Instantiate throws.
    /// </summary>
    void UICallUIMain(){
        GameObject profabUI = Resources.Load("UIMain") as GameObject;
        mUiMain = Instantiate(profabUI) as GameObject;
        mUiMain.name = "UIMain";
        // Assigning transform.parent keeps the world position, which is why local position and
        // scale are reset right after.
        mUiMain.transform.parent = gameObject.transform;
        mUiMain.transform.localPosition = new Vector3(0f, 0f, 0f);
        mUiMain.transform.localScale = new Vector3(1f, 1f, 1f);

        mUiMainMng = mUiMain.GetComponent<UIGameMainSceneMng>();
        mUiMainMng.mUiMng = this;
        // The title panel starts visible, while most other panels are created hidden.
        mUiMain.SetActive(true);
    }

    void UICallUITopInfo(){
        GameObject profabUI = Resources.Load("UITopInfo") as GameObject;
        mUiTopInfo = Instantiate(profabUI) as GameObject;
        mUiTopInfo.name = "UITopInfo";
        mUiTopInfo.transform.parent = gameObject.transform;
        mUiTopInfo.transform.localPosition = new Vector3(0f, 0f, 0f);
        mUiTopInfo.transform.localScale = new Vector3(1f, 1f, 1f);

        mTopInfoMng = mUiTopInfo.GetComponent<UITopInfoMng>();
        mTopInfoMng.mUiMng = this;
        // Passes true here and in OnCloseInventory, and false in OnOpenInventory.
        mTopInfoMng.MenuPositionSetting(mUiMode, true);
        mUiTopInfo.SetActive(true);
    }

    void UICallUIMainLobby(){
        GameObject profabUI = Resources.Load("UIMainLobby") as GameObject;
        mUiMainLobby = Instantiate(profabUI) as GameObject;
        mUiMainLobby.name = "UIMainLobby";
        mUiMainLobby.transform.parent = gameObject.transform;
        mUiMainLobby.transform.localPosition = new Vector3(0f, 0f, 0f);
        mUiMainLobby.transform.localScale = new Vector3(1f, 1f, 1f);

        mMainLobbyMng = mUiMainLobby.GetComponent<UIMainLobbyMng>();
        mMainLobbyMng.mUiMng = this;
        mUiMainLobby.SetActive(true);
    }

    void UICallUIInGame(){
        GameObject profabUI = Resources.Load("UIInGame") as GameObject;
        mUiInGame = Instantiate(profabUI) as GameObject;
        mUiInGame.name = "UIInGame";
        mUiInGame.transform.parent = gameObject.transform;
        mUiInGame.transform.localPosition = new Vector3(0f, 0f, 0f);
        mUiInGame.transform.localScale = new Vector3(1f, 1f, 1f);

        mInGameMng = mUiInGame.GetComponent<UIInGameMng>();
        mInGameMng.mUiMng = this;
        // Reads StageMng.instance, so in-game mode needs the stage manager in place before Start
        // runs.
        if(StageMng.instance.IsBossStage() || StageMng.instance.IsDungeonStage()){
            mInGameMng.HideProgress();
        }
        mUiInGame.SetActive(true);
    }

    void UICallUIInventory(){
        GameObject profabUI = Resources.Load("UIInventory") as GameObject;
        mUiInventory = Instantiate(profabUI) as GameObject;
        mUiInventory.name = "UIInventory";
        mUiInventory.transform.parent = gameObject.transform;
        mUiInventory.transform.localPosition = new Vector3(0f, 0f, 0f);
        mUiInventory.transform.localScale = new Vector3(1f, 1f, 1f);

        mInventoryMng = mUiInventory.GetComponent<UIInventoryMng>();
        mInventoryMng.mUiMng = this;
        mUiInventory.SetActive(false);
    }

    void UICallUIShop(){
        GameObject profabUI = Resources.Load("UIShop") as GameObject;
        mUiShop = Instantiate(profabUI) as GameObject;
        mUiShop.name = "UIShop";
        mUiShop.transform.parent = gameObject.transform;
        // Unlike the other panels, the shop is placed 90 units below this object.
        mUiShop.transform.localPosition = new Vector3(0f, -90f, 0f);
        mUiShop.transform.localScale = new Vector3(1f, 1f, 1f);

        mShopMng = mUiShop.GetComponent<UIShopMng>();
        mShopMng.mUiMng = this;
        mUiShop.SetActive(false);
    }

    void UICallUIPopup(){
        GameObject profabUI = Resources.Load("UIPopup") as GameObject;
        mUiPopup = Instantiate(profabUI) as GameObject;
        mUiPopup.name = "UIPopup";
        mUiPopup.transform.parent = gameObject.transform;
        mUiPopup.transform.localPosition = new Vector3(0f, 0f, 0f);
        mUiPopup.transform.localScale = new Vector3(1f, 1f, 1f);

        mPopupMng = mUiPopup.GetComponent<UIPopUpMng>();
        mPopupMng.mUiMng = this;
        mUiPopup.SetActive(false);
    }

    void UICallUILoading(){
        GameObject profabUI = Resources.Load("UILoading") as GameObject;
        mUiLoading = Instantiate(profabUI) as GameObject;
        mUiLoading.name = "UILoading";
        mUiLoading.transform.parent = gameObject.transform;
        mUiLoading.transform.localPosition = new Vector3(0f, 0f, 0f);
        mUiLoading.transform.localScale = new Vector3(1f, 1f, 1f);

        mLodingMng = mUiLoading.GetComponent<UILoadingMng>();
        mLodingMng.mUiMng = this;
        mUiLoading.SetActive(false);
    }

    void UICallUIDialogue(){
        GameObject profabUI = Resources.Load("UIDialogue") as GameObject;
        mUiDialogue = Instantiate(profabUI) as GameObject;
        mUiDialogue.name = "UIDialogue";
        mUiDialogue.transform.parent = gameObject.transform;
        mUiDialogue.transform.localPosition = new Vector3(0f, 0f, 0f);
        mUiDialogue.transform.localScale = new Vector3(1f, 1f, 1f);

        mDialogueMng = mUiDialogue.GetComponent<UIDialogueMng>();
        mDialogueMng.mUiMng = this;
        mUiDialogue.SetActive(false);
    }

    void UICallUIReputation(){
        GameObject profabUI = Resources.Load("UIReputationPopup") as GameObject;
        mUiReputation = Instantiate(profabUI) as GameObject;
        mUiReputation.name = "UIReputationPopup";
        mUiReputation.transform.parent = gameObject.transform;
        mUiReputation.transform.localPosition = new Vector3(0f, 0f, 0f);
        mUiReputation.transform.localScale = new Vector3(1f, 1f, 1f);

        mUIReputationMng = mUiReputation.GetComponent<UIReputationMng>();
        // Shown only while the reputation flag is unset and the player is exactly level 3; at
        // level 2 or 4 it is created but stays hidden.
        if(!DataMng.instance.GetIsReputation() && (UserdataContainer.instance.PlayerInfo.level == 3)){
            mUiReputation.SetActive(true);
        }
        else{
            mUiReputation.SetActive(false);
        }

    }

    void UICallNicknamePopup(){
        GameObject profabUI = Resources.Load("UINicknamePopup") as GameObject;
        mUiNicknamePopup = Instantiate(profabUI) as GameObject;
        mUiNicknamePopup.name = "UINicknamePopup";
        mUiNicknamePopup.transform.parent = gameObject.transform;
        mUiNicknamePopup.transform.localPosition = new Vector3(0f, 0f, 0f);
        mUiNicknamePopup.transform.localScale = new Vector3(1f, 1f, 1f);

        mUiNicknamePopupMng = mUiNicknamePopup.GetComponent<UINicknamePopupMng>();
        mUiNicknamePopupMng.mUiMng = this;
        mUiNicknamePopup.SetActive(false);
    }

    void UICallHelpPopup(){
        GameObject profabUI = Resources.Load("UIHelpPopUp") as GameObject;
        mUiHelpPopup = Instantiate(profabUI) as GameObject;
        mUiHelpPopup.name = "UIHelpPopUp";
        mUiHelpPopup.transform.parent = gameObject.transform;
        mUiHelpPopup.transform.localPosition = new Vector3(0f, 0f, 0f);
        mUiHelpPopup.transform.localScale = new Vector3(1f, 1f, 1f);

        mUiHelpPopupMng = mUiHelpPopup.GetComponent<UIHelpPopupMng>();
        mUiHelpPopupMng.mUiMng = this;
        mUiHelpPopup.SetActive(false);
    }

    void UICallRankPopup(){
        GameObject profabUI = Resources.Load("UIRankPopUp") as GameObject;
        mUiRankPopup = Instantiate(profabUI) as GameObject;
        mUiRankPopup.name = "UIRankPopUp";
        mUiRankPopup.transform.parent = gameObject.transform;
        mUiRankPopup.transform.localPosition = new Vector3(0f, 0f, 0f);
        mUiRankPopup.transform.localScale = new Vector3(1f, 1f, 1f);

        mUiRankPopupMng = mUiRankPopup.GetComponent<UIRankPopupMng>();
        mUiRankPopupMng.mUiMng = this;
        mUiRankPopup.SetActive(false);
    }

    void SetMetaData(){
        WWWForm dataBuilder = new WWWForm();
        NetworkMng.instance.OnServerRequest(Constant.ServerRequestType.GameMetaData, dataBuilder);
    }

    public void SetUserLogin(){
        WWWForm dataBuilder = new WWWForm();

        // The login form carries a single field, SystemInfo.deviceUniqueIdentifier, as user_id.
        dataBuilder.AddField("user_id", SystemInfo.deviceUniqueIdentifier);

        NetworkMng.instance.OnServerRequest(Constant.ServerRequestType.UserLogin, dataBuilder);
    }

    /// <summary>
    /// In the lobby, zooming in tweens the orthographic size from 5 to 3.5 and moves the camera to
    /// (-1.25, -1.2), both over 0.6 seconds. Zooming out tweens back to size 5 at (0, 0); z stays
    /// at -10 both ways. Other modes switch PlayCam between Inven and Move instead.
    /// </summary>
    public void CameraZome(bool IsZoom){
        mMainCameraPosition = mMainCamera.transform.localPosition;

        if(IsZoom){
            if(mUiMode == Constant.UiMode.MainLobby){
                mMainCamera.DOOrthoSize(3.5f, 0.6f);
                mMainCamera.transform.DOLocalMove(new Vector3(-1.25f, -1.2f, -10f), 0.6f);
            }
            else{
                mMainCamera.GetComponent<PlayCam>().ChangeMode(Constant.IngameCamMode.Inven);
            }
        }
        else{
            if(mUiMode == Constant.UiMode.MainLobby){
                mMainCamera.DOOrthoSize(5, 0.6f);
                mMainCamera.transform.DOLocalMove(new Vector3(0, 0, -10), 0.6f);
            }
            else{
                mMainCamera.GetComponent<PlayCam>().ChangeMode(Constant.IngameCamMode.Move);
            }
        }
    }
#endregion

#region Observer
    /// <summary>
    /// A negative mServerResult marks the last request as failed, whatever event is passed. The
    /// loading overlay is closed, results of -2 up to just below 0 show popup 90, and lower codes
    /// pick an event-specific popup. Results of zero or more dispatch on the event itself.
    /// </summary>
    public void OnNotify(Constant.DataEvent e){
        if(UserdataContainer.instance.mServerResult < 0){
            if(mUiLoading.activeSelf){
                OnLoading(Constant.LodingMode.Loding, false);
            }
            // Example: Shop_Purchase_Fail with -1 shows popup 90, while the same event with -3
            // falls through to the switch and shows popup 91.
            if(UserdataContainer.instance.mServerResult >= -2){
                OnPopUpOpen(90, Constant.DataEvent.None, Constant.MoneyType.None, 0);
            }
            else{
                switch(e){
                    case Constant.DataEvent.Shop_Purchase_Fail:
                        OnPopUpOpen(91, Constant.DataEvent.None, Constant.MoneyType.None, 0);
                        break;

                    case Constant.DataEvent.Ingame_Setting_Fail:
                        if(UserdataContainer.instance.mServerResult == -4){
                            OnPopUpOpen(5, Constant.DataEvent.None, Constant.MoneyType.None, 0);
                            // After the -4 popup, the lobby's input mask is released.
                            mMainLobbyMng.NotInputMaskControl(false);
                        }
                        break;

                    case Constant.DataEvent.Ingame_Revival_Fail:
                        if(UserdataContainer.instance.mServerResult == -3){
                            OnPopUpOpen(4, Constant.DataEvent.None, Constant.MoneyType.None, 0);
                            // After a -3 revival failure the retry countdown restarts and the fail
                            // screen's input mask is lifted; other codes leave both as they are.
                            mInGameMng.RetryCountStart();
                            mInGameMng.mUiPlayerGameFail.NotInputMaskCtrl(false);
                        }
                        break;

                    case Constant.DataEvent.User_Account_Link_Fail:
                        // Clears the id of the platform that was being linked, so a failed link
                        // does not keep it in DataMng. The type code then picks the popup.
                        if(mUserAccountLinkPlatformType == 1){
                            DataMng.instance.SetGoogleId(string.Empty);
                        }
                        else if(mUserAccountLinkPlatformType == 2){
                            DataMng.instance.SetFBId(string.Empty);
                        }

                        if(UserdataContainer.instance.mServerResult == -3){
                            OnPopUpOpen(24, Constant.DataEvent.None, Constant.MoneyType.None, 0);
                        }
                        else if(UserdataContainer.instance.mServerResult == -4){
                            OnPopUpOpen(23, Constant.DataEvent.None, Constant.MoneyType.None, 0);
                        }
                        break;

                    case Constant.DataEvent.User_Advert_Start_Fail:
                        if(UserdataContainer.instance.mServerResult == -3){
                            OnPopUpOpen(29, Constant.DataEvent.None, Constant.MoneyType.None, 0);
                            // Type 2 adverts also restart the retry countdown, as on the
                            // Ads_Show_Fail path.
                            if(mAdvertType == 2){
                                mInGameMng.RetryCountStart();
                            }
                        }
                        break;

                    case Constant.DataEvent.Ingame_Complete_Fail:
                        // Unlike the other cases, this accepts any code of -3 or lower and sends
                        // the player back through ComeBack.
                        if( UserdataContainer.instance.mServerResult <= -3){
                            OnPopUpOpen(33, Constant.DataEvent.None, Constant.MoneyType.None, 0);
                            mInGameMng.ComeBack();
                        }
                        break;

                    case Constant.DataEvent.User_NickName_Change_Fail:
                        if(UserdataContainer.instance.mServerResult == -3){
                            OnPopUpOpen(35, Constant.DataEvent.None, Constant.MoneyType.None, 0);
                        }
                        else if(UserdataContainer.instance.mServerResult == -4){
                            OnPopUpOpen(36, Constant.DataEvent.None, Constant.MoneyType.None, 0);
                        }
                        break;
                    case Constant.DataEvent.User_Coupon_Use_Fail:
                        if(UserdataContainer.instance.mServerResult == -3){
                            OnPopUpOpen(40, Constant.DataEvent.None, Constant.MoneyType.None, 0);
                        }
                        else if(UserdataContainer.instance.mServerResult == -4){
                            OnPopUpOpen(41, Constant.DataEvent.None, Constant.MoneyType.None, 0);
                        }
                        else if(UserdataContainer.instance.mServerResult == -5){
                            OnPopUpOpen(42, Constant.DataEvent.None, Constant.MoneyType.None, 0);
                        }
                        break;
                }
            }

            // On any failure, an active shop input mask is released; the check on mShopMng covers
            // modes that have no shop.
            if(mShopMng && (mShopMng.mNotInputMask.activeSelf)){
                mShopMng.NotInputMaskCtrl(false);
            }
        }
        else{
            switch(e){
                case Constant.DataEvent.Version_Check_Finish:
                    if(mUiLoading.activeSelf){
                        OnLoading(Constant.LodingMode.Loding, false);
                    }
                    // A result of 1 stores the server URL from the metadata and continues to user
                    // login through the title manager. Results 2 and 3 show popups 201 and 202,
                    // and any other value stops here.
                    if(MetadataContainer.instance.mServerResult == 1){
                        NetworkMng.instance.SetServerUrl(MetadataContainer.instance.mVersionInfo.server_url);
                        mUiMainMng.OnUserLoginProc();
                    }
                    else if(MetadataContainer.instance.mServerResult == 2){
                        OnPopUpOpen(201, Constant.DataEvent.None, Constant.MoneyType.None, 0);
                    }
                    else if(MetadataContainer.instance.mServerResult == 3){
                        OnPopUpOpen(202, Constant.DataEvent.None, Constant.MoneyType.None, 0);
                    }
                    break;

                case Constant.DataEvent.Loading_Meta_Fail:
                case Constant.DataEvent.Loading_User_Fail:
                    OnPopUpOpen(90, Constant.DataEvent.None, Constant.MoneyType.None, 0);
                    break;

                case Constant.DataEvent.None:
                    // On the title screen a named player starts the game and an empty name opens
                    // the nickname popup. Other modes refresh the top info and lobby texts when
                    // present.
                    if(mUiMode == Constant.UiMode.Main){
                        // Compared with string.Empty, so only an empty string opens the nickname
                        // popup; a null name also goes to OnGameStart.
                        if(UserdataContainer.instance.PlayerInfo.name != string.Empty){
                            mUiMainMng.OnGameStart();
                        }
                        else{
                            mUiNicknamePopup.SetActive(true);
                        }
                    }
                    else{
                        if(mTopInfoMng){
                            PlayerInfoInit();
                            mTopInfoMng.PlayerLevelInfoRefresh();
                        }
                        if(mMainLobbyMng){
                            mMainLobbyMng.TextSetting();
                        }
                        if(mUiLoading.activeSelf){
                            OnLoading(Constant.LodingMode.Loding, false);
                        }
                    }

                    // The guest id is saved in every mode once this event succeeds.
                    DataMng.instance.SetGuestId(UserdataContainer.instance.PlayerInfo.gid);
                    break;

                case Constant.DataEvent.User_NickName_Change_Finish:
                    mUiMainMng.OnGameStart();
                    break;

                case Constant.DataEvent.Ingame_Equip:
                    // The top info panel exists whenever either manager does, because both lobby
                    // and in-game modes create it.
                    if(mMainLobbyMng || mInGameMng){
                        mTopInfoMng.PlayerLevelInfoRefresh();
                    }
                    if(mInventoryMng){
                        mInventoryMng.StatusInfoRefresh();
                    }
                    if(mUiLoading.activeSelf){
                        OnLoading(Constant.LodingMode.Loding, false);
                    }
                    break;

                case Constant.DataEvent.Item_Equip_Finish:
                case Constant.DataEvent.Componunt_Equip_Finish:
                case Constant.DataEvent.Componunt_Remove_Finish:
                    if(mInventoryMng){
                        // Data is applied before the inventory refreshes, so the reload reads the
                        // updated equipment.
                        DataMng.instance.ApplyData(Constant.DataEvent.Loading_User_Finish);
                        mInventoryMng.InventoryReflash(true);
                        mInventoryMng.InventoryUIReload();
                        mInventoryMng.StatusInfoRefresh();
                    }

                    DataMng.instance.ApplyData(Constant.DataEvent.Loading_User_Finish);

                    // Only a component removal in the lobby refreshes both top info lines.
                    if(mMainLobbyMng && (e == Constant.DataEvent.Componunt_Remove_Finish)){
                        mTopInfoMng.PlayerLevelInfoRefresh();
                        mTopInfoMng.PlayerInfoRefresh();
                    }

                    if(mUiLoading.activeSelf){
                        OnLoading(Constant.LodingMode.Loding, false);
                    }
                    SoundMng.instance.PlayEfx(Constant.SoundType.UIEquip);
                    break;

                case Constant.DataEvent.Item_Equip_Skin_Finish:
                    if(mInventoryMng){
                        mInventoryMng.StatusInfoRefresh();
                    }
                    break;

                case Constant.DataEvent.Inventory_Extend_Finish:
                    if(mMainLobbyMng){
                        mTopInfoMng.PlayerLevelInfoRefresh();
                        mTopInfoMng.PlayerInfoRefresh();
                    }
                    if(mInventoryMng){
                        mInventoryMng.InventoryReflash(true);
                        mInventoryMng.InventoryUIReload();
                    }
                    if(mUiLoading.activeSelf){
                        OnLoading(Constant.LodingMode.Loding, false);
                    }
                    // Popup 2 follows every successful extension, after the overlay is closed.
                    OnPopUpOpen(2, Constant.DataEvent.None, Constant.MoneyType.None, 0);
                    break;

                case Constant.DataEvent.Ingame_Setting_Finish:
                    // A successful in-game setup loads the play scene through the loading manager.
                    InGameStart();
                    break;

                case Constant.DataEvent.Ingame_Complete_Finish:
                    break;

                case Constant.DataEvent.Item_Upgrade_Finish:
                    DataMng.instance.ApplyData(Constant.DataEvent.Loading_User_Finish);
                    if(mTopInfoMng){
                        PlayerInfoInit();
                    }
                    // mShopMng and mInventoryMng are used without a check here, so this event
                    // expects the lobby's shop and inventory panels to exist.
                    mShopMng.PlayerMoneyInfoRefresh();
                    mInventoryMng.MaterialSelectInfoRefresh();
                    mInventoryMng.InventoryReflash(true);
                    break;

                case Constant.DataEvent.Item_Option_Change_Finish:
                    DataMng.instance.ApplyData(Constant.DataEvent.Loading_User_Finish);
                    if(mTopInfoMng){
                        PlayerInfoInit();
                    }
                    mShopMng.PlayerMoneyInfoRefresh();
                    mInventoryMng.InventoryReflash(true);
                    break;

                case Constant.DataEvent.Item_Purification_Finish:
                case Constant.DataEvent.Item_Purification_Get_Finish:
                    if(mTopInfoMng){
                        PlayerInfoInit();
                    }
                    mShopMng.PlayerMoneyInfoRefresh();
                    mInventoryMng.InventoryDBRefresh();
                    break;

                case Constant.DataEvent.Shop_Info_Load_Finish:
                    mShopMng.OnShopListRefresh();
                    // The package list is shown after the shop list is rebuilt.
                    mShopMng.mUiShopItemMng.ShowPackageItem();

                    if(mUiLoading.activeSelf){
                        OnLoading(Constant.LodingMode.Loding, false);
                    }                    
                    break;

                case Constant.DataEvent.Shop_Purchase_Finish:
                    if(mMainLobbyMng){
                        mTopInfoMng.PlayerInfoRefresh();
                    }
                    mShopMng.PlayerMoneyInfoRefresh();
                    if(mInventoryMng){
                        mInventoryMng.InventoryReflash(true);
                    }
                    if(mUiLoading.activeSelf){
                        OnLoading(Constant.LodingMode.Loding, false);
                    }

                    // Shop numbers are one-based: GetShopNo() of 1 reads mShopInfo[0]. Categories
                    // 4 and 5 open the random box view, category 1 refreshes the mailbox and shows
                    // popup 32, and every other category shows popup 89.
                    if((UserdataContainer.instance.mShopInfo[mShopMng.mUiShopItemMng.GetShopNo() - 1].shop_category == 5) ||
                       (UserdataContainer.instance.mShopInfo[mShopMng.mUiShopItemMng.GetShopNo() - 1].shop_category == 4)){
                        mShopMng.mUiShopItemMng.OnShowOpenRandombox();
                    }
                    else if(UserdataContainer.instance.mShopInfo[mShopMng.mUiShopItemMng.GetShopNo() - 1].shop_category == 1){
                        mMainLobbyMng.mUiMailPopUpMng.MailListRefresh();
                        OnPopUpOpen(32, Constant.DataEvent.None, Constant.MoneyType.None, 0);
                    }
                    else{
                        OnPopUpOpen(89, Constant.DataEvent.None, Constant.MoneyType.None, 0);
                    }
                    // Both lists refresh after the result, whatever the category.
                    mShopMng.mUiShopItemMng.ShowPackageItem();
                    SoundMng.instance.PlayEfx(Constant.SoundType.UIBuy);
                    mShopMng.OnShopListRefresh();
                    break;

                case Constant.DataEvent.Shop_Refresh_Finish:
                    if(mMainLobbyMng){
                        mTopInfoMng.PlayerInfoRefresh();
                    }
                    if(mShopMng){
                        mShopMng.PlayerMoneyInfoRefresh();
                    }
                    mShopMng.OnShopListRefresh();
                    if(mUiLoading.activeSelf){
                        OnLoading(Constant.LodingMode.Loding, false);
                    }
                    break;

                case Constant.DataEvent.User_Message_Get_Finish:
                    if(mMainLobbyMng){
                        mTopInfoMng.PlayerInfoRefresh();
                    }
                    mInventoryMng.InventoryReflash(true);
                    mMainLobbyMng.mUiMailPopUpMng.OnMessageGetComplete();
                    if(mUiLoading.activeSelf){
                        OnLoading(Constant.LodingMode.Loding, false);
                    }
                    SoundMng.instance.PlayEfx(Constant.SoundType.UIEmpty);
                    break;

                case Constant.DataEvent.User_Quest_Complete_Finish:
                    if(mMainLobbyMng){
                        mTopInfoMng.PlayerInfoRefresh();
                    }
                    mMainLobbyMng.mUiQuestPopUpMng.QuestListRefresh();
                    if(mUiLoading.activeSelf){
                        OnLoading(Constant.LodingMode.Loding, false);
                    }
                    SoundMng.instance.PlayEfx(Constant.SoundType.UIEmpty);
                    break;

                case Constant.DataEvent.Ingame_Revival_Finish:
                    // Takes 50 gems off the cached player info before the top bar refresh, so 120
                    // gems show as 70.
                    UserdataContainer.instance.PlayerInfo.gem = UserdataContainer.instance.PlayerInfo.gem - 50;
                    if(mTopInfoMng){
                        mTopInfoMng.PlayerInfoRefresh();
                    }
                    if(mUiLoading.activeSelf){
                        OnLoading(Constant.LodingMode.Loding, false);
                    }
                    mInGameMng.mUiPlayerGameFail.NotInputMaskCtrl(false);
                    mInGameMng.mUiPlayerGameFail.SetRevivalCouont();
                    // Revives the player and hides the fail panel after the revival counter is
                    // updated.
                    PlayerRevival();
                    break;

                case Constant.DataEvent.Item_Sell_Finish:
                    if(mMainLobbyMng){
                        mTopInfoMng.PlayerInfoRefresh();
                    }
                    if(mShopMng){
                        mShopMng.PlayerMoneyInfoRefresh();
                    }
                    if(mUiLoading.activeSelf){
                        OnLoading(Constant.LodingMode.Loding, false);
                    }
                    // Shows the decomposition result panel, removes the item from the inventory,
                    // then refreshes the result info.
                    mShopMng.mUiShopDecomposition.mItemCompletePanel.SetActive(true);
                    mInventoryMng.RemoveInventoryItem();
                    mShopMng.mUiShopDecomposition.mUiItemCompleteMng.OnRefreshItemInfo();
                    break;

                case Constant.DataEvent.Social_Google_Success:
                case Constant.DataEvent.Social_FB_Success:
                    // Account linking starts only from the lobby; on other screens a social login
                    // success is ignored here.
                    if(mUiMode == Constant.UiMode.MainLobby){
                        if(e == Constant.DataEvent.Social_Google_Success){
                            mUserAccountLinkPlatformType = 1;
                        }
                        else{
                            mUserAccountLinkPlatformType = 2;
                        }
                        AccountLinkProc(mUserAccountLinkPlatformType);
                    }
                    break;

                case Constant.DataEvent.User_Account_Link_Finish:
                    if(mUiLoading.activeSelf){
                        OnLoading(Constant.LodingMode.Loding, false);
                    }
                    OnPopUpOpen(20, Constant.DataEvent.None, Constant.MoneyType.None, 0);
                    break;

                case Constant.DataEvent.Ads_Show_Reward:
                    // Reports the finished view to the server through AdvertComplete.
                    AdvertComplete();
                    break;

                case Constant.DataEvent.Ads_Show_Fail:
                    OnPopUpOpen(29, Constant.DataEvent.None, Constant.MoneyType.None, 0);
                    if(mAdvertType == 2){
                        mInGameMng.RetryCountStart();
                    }
                    break;

                case Constant.DataEvent.User_Advert_Start_Finish:
                    if(mUiLoading.activeSelf){
                        OnLoading(Constant.LodingMode.Loding, false);
                    }
                    // The ad plays only after the server accepts the start. The callback sends
                    // Ads_Show_Reward through DataMng.Notify when the result is Finished, and
                    // Ads_Show_Fail when it is Skipped or Failed.
                    Advertisement.Show("rewardedVideo", new ShowOptions{ resultCallback = result => DataMng.instance.Notify(result == ShowResult.Finished ? Constant.DataEvent.Ads_Show_Reward : Constant.DataEvent.Ads_Show_Fail) });
                    break;

                case Constant.DataEvent.User_Advert_Complete_Finish:
                    if(mUiLoading.activeSelf){
                        OnLoading(Constant.LodingMode.Loding, false);
                    }
                    // Type 1 refreshes the lobby and shows popup 30 with the advert's gem amount
                    // and reward info 1. Type 2 revives the player, and any other type completes
                    // and applies the advert potion.
                    if(mAdvertType == 1){
                        mTopInfoMng.PlayerInfoRefresh();
                        mMainLobbyMng.AdvertShowFlag();
                        OnPopUpOpen(30, Constant.DataEvent.None, Constant.MoneyType.Gem, UserdataContainer.instance.AdvertInfo.goods_coount, 1);
                    }
                    else if( mAdvertType == 2){
                        mInGameMng.AdvertPotionActiveProc();
                        mInGameMng.mUiPlayerGameFail.SetRevivalCouont();
                        PlayerRevival();
                    }
                    else{
                        mInGameMng.OnAdvertPotionProcComplete();
                        mInGameMng.AdvertPotionActiveProc();
                    }
                    break;

                case Constant.DataEvent.Cash_Purchase_Finish:
                    // Starts the in-app purchase for CashPurchaseInfo.product_id, using the IAPMng
                    // found among the parent's children.
                    transform.parent.GetComponentInChildren<IAPMng>().BuyProductID(UserdataContainer.instance.CashPurchaseInfo.product_id);
                    break;

                case Constant.DataEvent.User_Rank_Search_Finish:
                    if(mUiLoading.activeSelf){
                        OnLoading(Constant.LodingMode.Loding, false);
                    }
                    mUiRankPopupMng.SetRankData();
                    break;

                case Constant.DataEvent.User_Coupon_Use_Finish:
                    if(mUiLoading.activeSelf){
                        OnLoading(Constant.LodingMode.Loding, false);
                    }
                    mMainLobbyMng.mCouponUsePopup.SetActive(false);
                    mMainLobbyMng.mUiMailPopUpMng.MailListRefresh();
                    OnPopUpOpen(43, Constant.DataEvent.None, Constant.MoneyType.None, 0);
                    break;

                case Constant.DataEvent.User_Rank_Equip_Info_Finish:
                    if(mUiLoading.activeSelf){
                        OnLoading(Constant.LodingMode.Loding, false);
                    }
                    mUiRankPopupMng.ShowTargetUserEquipInfo();
                    break;

                case Constant.DataEvent.Daily_Dungeon_Reset_Finish:
                    if(mUiLoading.activeSelf){
                        OnLoading(Constant.LodingMode.Loding, false);
                    }
                    mMainLobbyMng.OoDailyDungeonGameSetting();
                    break;

                case Constant.DataEvent.Stage_Reward_Get_Finish:
                    if(mInventoryMng){
                        mInventoryMng.InventoryReflash(true);
                    }
                    if(mUiLoading.activeSelf){
                        OnLoading(Constant.LodingMode.Loding, false);
                    }
                    mMainLobbyMng.mUiStageClearRewardPopupMng.OnShowGetReward();
                    break;
            }

            // After any successful event in the lobby, the mail and quest alarms are checked
            // again.
            if(mUiMode == Constant.UiMode.MainLobby){
                mMainLobbyMng.MailAlaramCheck();
                mMainLobbyMng.QuestAlarmCheck();
            }
        }
    }
    #endregion

    /// <summary>
    /// Sends the stored id for type 1 or 2 together with the type code; any other type sends an
    /// empty id with that code.
    /// </summary>
    void AccountLinkProc(int platformType){
        WWWForm dataBuilder = new WWWForm();
        string platform = string.Empty;

        switch(platformType){
            case 1:
                platform = DataMng.instance.GetGoogleId();
                break;

            case 2:
                platform = DataMng.instance.GetFBId();
                break;
        }
        dataBuilder.AddField("platform_id", platform);
        dataBuilder.AddField("platform_type", platformType);

        NetworkMng.instance.OnServerRequest(Constant.ServerRequestType.UserAccountLink, dataBuilder);
    }

    #region UI Active Methd
    /// <summary>
    /// Every show or hide of the loading overlay in this class goes through here.
    /// </summary>
    public void OnLoading(Constant.LodingMode setMode, bool activeFlag){
        mLodingMng.SetLoading(activeFlag, setMode);
    }

    /// <summary>
    /// The index picks the popup content. The reward info and float amount default to 0, and in
    /// this class only the advert reward sets reward info.
    /// </summary>
    public void OnPopUpOpen(int popUpIndex, Constant.DataEvent dataEvent, Constant.MoneyType setMoneyType, int setMoneyAmount, int setRewardInfo = 0, float setMoneyAmontFloat = 0){
        mPopupMng.PopupBoxSetting(popUpIndex, dataEvent, setMoneyType, setMoneyAmount, setRewardInfo, setMoneyAmontFloat);
    }

    public void UIModeChange(Constant.UiMode setUiMode){
        mUiMode = setUiMode;

        ChangeUiMode();
    }

    /// <summary>
    /// Only MainLobby and InGame swap panels; switching to Main changes mUiMode but shows and hides
    /// nothing.
    /// </summary>
    void ChangeUiMode(){
        //로비와 인게임 UI 만 바꿈.
        switch(mUiMode){
            case Constant.UiMode.MainLobby:
                mUiMainLobby.SetActive(true);
                mUiInGame.SetActive(false);
                break;

            case Constant.UiMode.InGame:
                mUiMainLobby.SetActive(false);
                mUiInGame.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Refreshes both top bar lines. Callers that may lack the top panel check mTopInfoMng first.
    /// </summary>
    public void PlayerInfoInit(){
        mTopInfoMng.PlayerInfoRefresh();
        mTopInfoMng.PlayerLevelInfoRefresh();
    }

    public void PlayerInfoRefresh(){
        mTopInfoMng.PlayerStatusUpdate();
    }

    public void PlayerBuffRefresh(){
        mInGameMng.BuffUpdate();
    }
    #endregion

    #region UI Funtional Method
    /*
     * 공용 팝업 결과.
     * popUpIndex = 특정 팝업이 결과를 요구할 경우 사용됨.
     * selectYnFlag = 선택값 true 가 Yes
     */
    public void ReturnPopupResult(int popUpIndex,bool selectYnFlag){
        // Only a Yes answer acts; No is ignored for every index, and unlisted indices do nothing.
        if(selectYnFlag){
            switch(popUpIndex){
                case 1:     //리로드
                    break;

                case 7:     //급속 정화 진행
                    QuickPurificationProc();
                    break;

                case 10:
                    // The player becomes damage-immune before the return to camp. The null checks
                    // let this run when no stage or player exists.
                    if(StageMng.instance != null && StageMng.instance.Player != null){
                        StageMng.instance.Player.SetIgnoreDmg(true);
                    }
                    InGameEnd();
                    break;

                case 11:    //상점 아이템 구매
                    ItemPurchase();
                    break;

                case 13:    //상점 목록 리프래시
                    ShopListRefresh();
                    break;

                case 16:    //보스 소환
                    mMainLobbyMng.BossSummonProc();
                    break;

                case 19:    //계정 연동하기
                    mMainLobbyMng.OnAccountLinkProc();
                    break;

                case 21:    //앱 종료
                    Application.Quit();
                    break;

                case 28:    // 인겜 임시 인벤토리 아이템 악세사리
                    mInGameMng.mUiInGameTempInventoryMng.OnItemSelectComplete();
                    break;

                case 34:    //강화 모두 칸 채우기
                    mShopMng.mUiShopEnchantMng.OnChangeAllStatus();
                    break;

                case 49:    //던전 초기화.
                    mMainLobbyMng.OnDailyDungeonReset();
                    break;

                case 50:    //컴포넌트의 장착 해제
                    mInventoryMng.mItemCompareMng.OnComponuntRemoveProc();
                    break;

                case 51:    //언어 선택후 적용
                    // The chosen language is stored before camp_new reloads, so the new scene
                    // reads it.
                    DataMng.instance.SetUseLanguage(mMainLobbyMng.mUiLanguageOptionMng.GetSelectLanguage());
                    mLodingMng.OnSceneLoad("camp_new");
                    break;

                case 100:   //인벤토리 확장
                    // Extension needs at least 200 gems: with 199, popup 4 appears and no request
                    // is sent; with 200 the request goes out.
                    if(UserdataContainer.instance.PlayerInfo.gem < 200){
                        OnPopUpOpen(4, Constant.DataEvent.None, Constant.MoneyType.None, 0);
                    }
                    else{
                        SrvInventoryExtendProc();
                    }
                    break;

                case 998:   //버전체크 경고. 
                    // Opens the link from the version metadata, then quits.
                    Application.OpenURL(MetadataContainer.instance.mVersionInfo.link);
                    Application.Quit();
                    break;

                case 999:   //버전체크 실패.
                    Application.Quit();
                    break;
            }
        }
    }

    void QuickPurificationProc(){
        mShopMng.OnQuickPurificationProc();
    }

    // 인벤토리 확장에 대한 서버 요청 프로세스
    void SrvInventoryExtendProc(){
        mInventoryMng.SrvInventoryExtendProc();          
    }
    #endregion

    #region Common Ui Call
    public Constant.UiMode GetUiMode(){
        return mUiMode;
    }

    /// <summary>
    /// Works only in game and only while HP is above 0. Index 1 of GetPlayerOptions serves as full
    /// HP: at full HP toast 22 appears. Otherwise a potion is used and heals that value times (0.2
    /// plus the passive potion extra), so 1000 with an extra of 0.1 heals 300.
    /// </summary>
    public void OnUsePotion(){
        if(mUiMode == Constant.UiMode.InGame){
            if(DataMng.instance.GetHp() == 0){
                return;
            }

            if(DataMng.instance.GetPlayerOptions()[1] == DataMng.instance.GetHp()){
                OnShowToastMessage(22);
            }
            else{
                if(DataMng.instance.GetHp() == 0){
                    return;
                }
                if(UserdataContainer.instance.UsePotion()){
                    StageMng.instance.Player.RecoverHp(DataMng.instance.GetPlayerOptions()[1] * (0.2f + DataMng.instance.GetPassiveSkillExtra(Constant.PassiveSkill.IncreasePotion)), true, false);
                    SoundMng.instance.PlayEfx(Constant.SoundType.PlayerPotion);
                    mTopInfoMng.PlayerInfoRefresh();
                }
                else{
                    // UsePotion returned false, so nothing is healed and toast 16 appears.
                    OnShowToastMessage(16);
                }
            }
        }
    }
    #endregion

    #region Inventory Ui Call
    /// <summary>
    /// Zooms the camera, sets the top menu to its inventory layout, resets the inventory to plain
    /// inventory mode, then hides the lobby or in-game panel underneath. In the lobby the user top
    /// info is also shown.
    /// </summary>
    public void OnOpenInventory(){
        SoundMng.instance.PlayEfx(Constant.SoundType.UIButton);
        CameraZome(true);
        mUiTopInfo.SetActive(true);
        mTopInfoMng.MenuPositionSetting(mUiMode, false);
        mInventoryMng.SetIventoryMode(Constant.InventoryMode.InventoryMode, Constant.EquipState.Inven);
        mUiInventory.SetActive(true);
        if(mUiMode == Constant.UiMode.MainLobby){
            mUiMainLobby.SetActive(false);
            mTopInfoMng.ShowUserTopInfo(true);
        }
        else{
            mUiInGame.SetActive(false);
        }
    }

    /// <summary>
    /// Undoes OnOpenInventory step for step, resetting the inventory mode again so the next open
    /// starts clean.
    /// </summary>
    public void OnCloseInventory(){
        SoundMng.instance.PlayEfx(Constant.SoundType.UIButton);
        CameraZome(false);
        mUiTopInfo.SetActive(true);
        mTopInfoMng.MenuPositionSetting(mUiMode, true);
        mInventoryMng.SetIventoryMode(Constant.InventoryMode.InventoryMode, Constant.EquipState.Inven);
        mUiInventory.SetActive(false);
        if(mUiMode == Constant.UiMode.MainLobby){
            mUiMainLobby.SetActive(true);
            mTopInfoMng.ShowUserTopInfo(false);
        }
        else{
            mUiInGame.SetActive(true);
        }
    }
    #endregion

    #region Shop Ui Call
    /// <summary>
    /// Hides the top info and lobby panels, so it assumes lobby mode. Material selection info is
    /// refreshed on every open.
    /// </summary>
    public void OpenShop(Constant.ShopMode setShopMode){
        SoundMng.instance.PlayEfx(Constant.SoundType.UIButton);
        mUiTopInfo.SetActive(false);
        mUiMainLobby.SetActive(false);
        mUiShop.SetActive(true);
        mShopMng.OnOpenShop(setShopMode);
        mInventoryMng.MaterialSelectInfoRefresh();
    }

    /// <summary>
    /// Also hides the inventory and dialogue, which can be opened over the shop.
    /// </summary>
    public void CloseShop(){
        SoundMng.instance.PlayEfx(Constant.SoundType.UIButton);
        mUiTopInfo.SetActive(true);
        mUiMainLobby.SetActive(true);
        mUiShop.SetActive(false);
        if(mUiInventory != null && (mUiInventory.activeSelf)){
            mUiInventory.SetActive(false);
        }

        if(mUiDialogue != null && mUiDialogue.activeSelf){
            mUiDialogue.SetActive(false);
        }
    }

    /// <summary>
    /// Opens the inventory in shop mode and remembers the slot for OnShopItemSelect.
    /// </summary>
    public void ShopSelectItemMode(Constant.EquipState selectSlot){
        mInventoryMng.SetIventoryMode(Constant.InventoryMode.ShopMode, selectSlot);
        mUiInventory.SetActive(true);

        mSelectSlot = selectSlot;
    }

    public void ShopItemDecompositionMode(){
        mInventoryMng.SetIventoryMode(Constant.InventoryMode.DecompositionMode, Constant.EquipState.Temp);
        mUiInventory.SetActive(true);
    }

    /// <summary>
    /// Sends the picked inventory id to the shop section recorded by ShopSelectItemMode. All five
    /// purification slots share one handler, and any other slot only closes the inventory.
    /// </summary>
    public void OnShopItemSelect(int selectInvenId){
        switch(mSelectSlot){
            case Constant.EquipState.ShopEnchantSlot:
                mShopMng.OnEnchantItemSelect(selectInvenId);
                break;

            case Constant.EquipState.ShopSmithSlot:
                mShopMng.OnSmithItemSelect(selectInvenId);
                break;

            case Constant.EquipState.ShopPurificationSlot1:
            case Constant.EquipState.ShopPurificationSlot2:
            case Constant.EquipState.ShopPurificationSlot3:
            case Constant.EquipState.ShopPurificationSlot4:
            case Constant.EquipState.ShopPurificationSlot5:
                mShopMng.OnPurificationItemSelect(selectInvenId);
                break;
        }
        if(mUiInventory != null && mUiInventory.activeSelf){
            mUiInventory.SetActive(false);
        }
    }

    public void OnShopMaterialSelect(List<int> materialList){
        mShopMng.OnSmithMaterialSelect(materialList);
        if(mUiInventory != null && mUiInventory.activeSelf){
            mUiInventory.SetActive(false);
        }
    }
    #endregion

    #region InGame Ui Call
    /// <summary>
    /// The scene names passed here must match scenes in the build.
    /// </summary>
    public void InGameStart(){
        mLodingMng.OnSceneLoad("play");
    }

    /// <summary>
    /// Sound effects are paused before the camp scene loads.
    /// </summary>
    public void InGameEnd(){
        SoundMng.instance.PauseEfx();
        mLodingMng.OnSceneLoad("camp_new");
    }
    #endregion

    public void ItemPurchase(){
        mShopMng.OnItemPurchase();
    }

    public void ShopListRefresh(){
        mShopMng.OnShopRefresh();
    }

    #region Dialogue UI
    /// <summary>
    /// Locks movement when a stage manager exists. eventStuff replaces the stored source only when
    /// non-null.
    /// </summary>
    public void ShowDialogue(int dialogueId, StuffCtrl eventStuff = null){
        if(StageMng.instance != null){
            StageMng.instance.Player.SetMoveLock(true);
        }

        if(eventStuff != null){
            mEventStuffCtrl = eventStuff;
        }
        mDialogueMng.OnDialogueOpen(dialogueId);
    }

    /// <summary>
    /// Unlocks movement, passes the answer to the stored source once, then clears it.
    /// </summary>
    public void CloseDialogue(Constant.DialogueAnswer answer){
        if(StageMng.instance != null){
            StageMng.instance.Player.SetMoveLock(false);
        }

        if(mEventStuffCtrl != null){
            mEventStuffCtrl.CallEvent(answer);
            mEventStuffCtrl = null;
        }
        SoundMng.instance.PlayEfx(Constant.SoundType.UIButton);
        mUiDialogue.SetActive(false);
    }
    #endregion

    #region InGame UI
    public void OnShowToastMessage(int messageId){
        mInGameMng.ShowToastMessage(messageId);
    }

    public void OnActiveBuff(Constant.BuffInfo buffId, float leftTime){
        mInGameMng.mUiBuffMng.SetUserBuff(buffId, leftTime);
    }

    public void OnActiveSkillBtn(int idx, bool activate){
        mInGameMng.OnActiveBattleSkill(idx, activate);
    }

    /// <summary>
    /// Damage is ignored only around DoRevival and turned back on right after. timeScale is set to
    /// 1 before the revival.
    /// </summary>
    void PlayerRevival(){
        StageMng.instance.Player.SetIgnoreDmg(true);
        Time.timeScale = 1;
        StageMng.instance.Player.DoRevival();
        StageMng.instance.Player.SetIgnoreDmg(false);
        mInGameMng.mFailPanel.SetActive(false);
    }
    #endregion

    #region 상점
    public void DecompositionSelectItem(int selectCount){
        mShopMng.mUiShopDecomposition.SelectCountUpdate(selectCount);
    }
    #endregion

    #region 광고
    public void AdvertStart(int advertType){
        // Tries an advert only when advert_flag is 1, and stores the type before the request so
        // later events can branch on it. Otherwise it shows popup 29, the same popup used for
        // advert failures.
        if(UserdataContainer.instance.PlayerInfo.advert_flag == 1){
            WWWForm dataBuilder = new WWWForm();
            mAdvertType = advertType;
            OnLoading(Constant.LodingMode.ServerConnect, true);
            NetworkMng.instance.OnServerRequest(Constant.ServerRequestType.UserAdvertStart, dataBuilder);
        }
        else{
            OnPopUpOpen(29, Constant.DataEvent.None, Constant.MoneyType.None, 0);
        }
    }

    public void AdvertComplete(){
        // Needs a positive advert_no from the start step; with 0 or less nothing is sent and no
        // overlay is shown.
        if(UserdataContainer.instance.AdvertInfo.advert_no > 0){
            WWWForm dataBuilder = new WWWForm();

            dataBuilder.AddField("advert_no", UserdataContainer.instance.AdvertInfo.advert_no);
            dataBuilder.AddField("advert_type", mAdvertType);

            OnLoading(Constant.LodingMode.ServerConnect, true);
            NetworkMng.instance.OnServerRequest(Constant.ServerRequestType.UserAdvertComplete, dataBuilder);
        }
    }
    #endregion

    public void ActivateBackskill(bool flag){
    }

    public void RefreshTempInvenInfo(){
        mInGameMng.RefreshTempInvenInfo();
    }

    public void OpenHelpPopup(int helpIndex){
        mUiHelpPopupMng.SetHelpPopupContents(helpIndex);
    }

    /// <summary>
    /// Only shows the panel; SetRankData fills it when User_Rank_Search_Finish arrives.
    /// </summary>
    public void OnRankPopupOpen(){
        mUiRankPopup.SetActive(true);
    }
}
