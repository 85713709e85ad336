/*
 * Runs the blacksmith upgrade screen: the player picks one equipment item, may add up to five
 * material items, sees the gold cost, and sends an upgrade request to the server. The target comes
 * in through OnSmithItemShowAbility and the materials through MaterialSelect. The cost is level
 * times 100, or 100 at level 0, plus the same amount again per material. OnItemUpgradeProc checks
 * gold, registers with DataMng, shows loading and sends the form. When OnNotify gets
 * Item_Upgrade_Finish, it ends the loading and starts the effect. Update waits for the effect to
 * finish and then reloads the item, showing each option's change against the values remembered
 * from the previous display.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIShopSmithMng : MonoBehaviour, IObserver
{
    public UIShopMng mUiShopMng;                                    // Shop Manager
    public GameObject mUpgradeSlot;                                 // 강화 슬롯
    public UILabel mItemName;                                       // 아이템명
    public UILabel mItemLevel;                                      // 아이템 레벨
    public UILabel mItemOption1;                                    // 아이템 옵션 1명
    public UILabel mItemOption1Value;                               // 아이템 옵션 1 수치
    public UILabel mItemOption1AddValue;                            // 아이템 옵션 1 강화 수치
    public GameObject mItemOption1Arrow;                            // 아이템 옵션 1 화살표
    public UILabel mItemOption2;                                    // 아이템 옵션 2명
    public UILabel mItemOption2Value;                               // 아이템 옵션 2 수치
    public UILabel mItemOption2AddValue;                            // 아이템 옵션 2 강화 수치
    public GameObject mItemOption2Arrow;                            // 아이템 옵션 2 화살표
    public UILabel mItemOption3;                                    // 아이템 옵션 3명
    public UILabel mItemOption3Value;                               // 아이템 옵션 3 수치
    public UILabel mItemOption3AddValue;                            // 아이템 옵션 3 강화 수치    
    public GameObject mItemOption3Arrow;                            // 아이템 옵션 3 화살표
    public UILabel mItemOption4;                                    // 아이템 옵션 4명
    public UILabel mItemOption4Value;                               // 아이템 옵션 4 수치
    public UILabel mItemOption4AddValue;                            // 아이템 옵션 4 강화 수치    
    public GameObject mItemOption4Arrow;                            // 아이템 옵션 4 화살표
    public UILabel mItemOption5;                                    // 아이템 옵션 5명
    public UILabel mItemOption5Value;                               // 아이템 옵션 5 수치
    public UILabel mItemOption5AddValue;                            // 아이템 옵션 5 강화 수치
    public GameObject mItemOption5Arrow;                            // 아이템 옵션 5 화살표
    public UILabel mItemOption6;                                    // 아이템 옵션 6명
    public UILabel mItemOption6Value;                               // 아이템 옵션 6 수치
    public UILabel mItemOption6AddValue;                            // 아이템 옵션 6 강화 수치
    public GameObject mItemOption6Arrow;                            // 아이템 옵션 6 화살표
    public UILabel mItemOption7;                                    // 아이템 옵션 7명
    public UILabel mItemOption7Value;                               // 아이템 옵션 7 수치
    public UILabel mItemOption7AddValue;                            // 아이템 옵션 7 강화 수치
    public GameObject mItemOption7Arrow;                            // 아이템 옵션 7 화살표
    public UILabel mBtnTitle;                                       // 버튼 타이틀
    public UILabel mUpgradeAmount;                                  // 강화 필요 골드량
    public UILabel mTextItemSelect;                                 // 강화할 아이템 선택
    public UILabel mTextBtn1;                                       // 강화 버튼 텍스트
    public UIItemCardMng mMaterialSlot1;                            // 재료 슬롯 1번
    public UIItemCardMng mMaterialSlot2;                            // 재료 슬롯 2번
    public UIItemCardMng mMaterialSlot3;                            // 재료 슬롯 3번
    public UIItemCardMng mMaterialSlot4;                            // 재료 슬롯 4번
    public UIItemCardMng mMaterialSlot5;                            // 재료 슬롯 5번
    public GameObject mSmithEffect;                                 // 강화 성공시 이펙트

    /// <summary>
    /// Kept across ShopSmithInit, which clears only the display, so the finish handler can reload
    /// the same item.
    /// </summary>
    private Equipment mSelectitemInfo;                              // 선택된 아이템의 정보
    /// <summary>
    /// Compared against the player's gold before sending; it includes the material surcharge only
    /// after MaterialSelect has run.
    /// </summary>
    private int mItemUpgradeAmount;                                 // 강화 비용
    private Animator mEffceAnimator;                                // 강화 성공시 이펙트 애니메이션
    /// <summary>
    /// Option values from the previous display of the same item, one per option slot; 0 means
    /// nothing is remembered, so no change arrow is shown.
    /// </summary>
    private float option1BeforValue = 0;
    private float option2BeforValue = 0;
    private float option3BeforValue = 0;
    private float option4BeforValue = 0;
    private float option5BeforValue = 0;
    private float option6BeforValue = 0;
    private float option7BeforValue = 0;

    // Use this for initialization
    void Start()
    {
        ShopSmithInit();
        // Fetched here because Update reads it every frame.
        mEffceAnimator = mSmithEffect.GetComponent<Animator>();
    }

    void OnEnable()
    {
        ShopSmithInit();
    }
    // Update is called once per frame
    void Update()
    {
        // A normalizedTime of 1 or more on layer 0 means the effect clip has played through once,
        // and then the finish handler hides the effect and reloads the item.
        if (mEffceAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
        {
            OnUpgradeEffectFinish();                                // 강화 이펙트 애니메이션이 끝나면 강화 종료
        }
    }

    /// <summary>
    /// Other events are ignored, and the observer stays registered until the finish event arrives.
    /// </summary>
    public void OnNotify(Constant.DataEvent e)
    {
        if (e.Equals(Constant.DataEvent.Item_Upgrade_Finish))
        {
            mUiShopMng.mUiMng.OnLoading(Constant.LodingMode.ServerConnect, false);      // 로딩 종료
            OnUpgradeEffectStart();                                                 // 강화 성공 이펙트 재생      
            // Unregistering here means later data events reach this screen only after the next
            // upgrade request registers it again.
            DataMng.instance.RemoveObserver(this);
        }
    }

    /// <summary>
    /// Clears labels and all five material slots but keeps the selected item and the remembered
    /// option values.
    /// </summary>
    private void ShopSmithInit()
    {
        ItemStatusRefresh();
        mMaterialSlot1.SetItemCardInfo(null, Constant.EquipState.ShopMaterialSlot);
        mMaterialSlot2.SetItemCardInfo(null, Constant.EquipState.ShopMaterialSlot);
        mMaterialSlot3.SetItemCardInfo(null, Constant.EquipState.ShopMaterialSlot);
        mMaterialSlot4.SetItemCardInfo(null, Constant.EquipState.ShopMaterialSlot);
        mMaterialSlot5.SetItemCardInfo(null, Constant.EquipState.ShopMaterialSlot);
        // The label's current text is used as the language key for the translated text.
        mTextItemSelect.text = Constant.LoadLanguageText(mTextItemSelect.text);
        mTextBtn1.text = Constant.LoadLanguageText(mTextBtn1.text);
    }
    private void ItemStatusRefresh()
    {
        mUpgradeAmount.text = "0";
        mItemUpgradeAmount = 0;
        mItemName.text = string.Empty;
        mItemLevel.text = string.Empty;
        mItemOption1.text = string.Empty;
        mItemOption1Value.text = string.Empty;
        mItemOption1AddValue.text = string.Empty;
        mItemOption1Arrow.SetActive(false);
        mItemOption2.text = string.Empty;
        mItemOption2Value.text = string.Empty;
        mItemOption2AddValue.text = string.Empty;
        mItemOption2Arrow.SetActive(false);
        mItemOption3.text = string.Empty;
        mItemOption3Value.text = string.Empty;
        mItemOption3AddValue.text = string.Empty;
        mItemOption3Arrow.SetActive(false);
        mItemOption4.text = string.Empty;
        mItemOption4Value.text = string.Empty;
        mItemOption4AddValue.text = string.Empty;
        mItemOption4Arrow.SetActive(false);
        mItemOption5.text = string.Empty;
        mItemOption5Value.text = string.Empty;
        mItemOption5AddValue.text = string.Empty;
        mItemOption5Arrow.SetActive(false);
        mItemOption6.text = string.Empty;
        mItemOption6Value.text = string.Empty;
        mItemOption6AddValue.text = string.Empty;
        mItemOption6Arrow.SetActive(false);
        mItemOption7.text = string.Empty;
        mItemOption7Value.text = string.Empty;
        mItemOption7AddValue.text = string.Empty;
        mItemOption7Arrow.SetActive(false);
        // Empties the upgrade slot card in ShopSmithSlot state, while a loaded item is shown in
        // ShopEnchantSlot state.
        mUpgradeSlot.GetComponent<UIItemCardMng>().SetItemCardInfo(null, Constant.EquipState.ShopSmithSlot);
    }

    private void OnUpgradeEffectStart()
    {
        SoundMng.instance.PlayEfx(Constant.SoundType.BlackSmith);                             // 강화이펙트 사운드 재생
        // Activating the object plays the animation that Update watches for its end.
        mSmithEffect.SetActive(true);                                                       // 강화 애니메이션 재생
    }

    private void OnUpgradeEffectFinish()
    {
        mSmithEffect.SetActive(false);
        // Reloading the same inventory id lets the option blocks compare new values against the
        // remembered ones and show the gains.
        OnSmithItemShowAbility(mSelectitemInfo.inven_id);
    }

    /// <summary>
    /// An id of -1 only clears the screen and leaves the selection unchanged.
    /// </summary>
    public void OnSmithItemShowAbility(int targetInvenId)
    {
        // Clearing first hides every arrow and blanks absent options, so only the blocks below
        // that apply will fill them.
        ShopSmithInit();
        if (targetInvenId != (-1))
        {
            for (int i = 0; i < UserdataContainer.instance.Equip.Count; i++)
            {
                if (UserdataContainer.instance.Equip[i].inven_id == targetInvenId)
                {
                    if (mSelectitemInfo != null)
                    {
                        // Switching to a different item resets the remembered values so no change
                        // is computed across two items.
                        if (UserdataContainer.instance.Equip[i].inven_id != mSelectitemInfo.inven_id)
                        {
                            option1BeforValue = 0;
                            option2BeforValue = 0;
                            option3BeforValue = 0;
                            option4BeforValue = 0;
                            option5BeforValue = 0;
                            option6BeforValue = 0;
                            option7BeforValue = 0;
                        }
                    }
                    mSelectitemInfo = UserdataContainer.instance.Equip[i];
                    break;
                }
            }
            mItemName.text = MetadataContainer.instance.EquipMetas[mSelectitemInfo.id].name;
            // Base cost: level 0 gives 100, level 3 gives 300.
            if (mSelectitemInfo.level == 0)
            {
                mItemLevel.text = "Lv -";
                mUpgradeAmount.text = "100";
                mItemUpgradeAmount = 100;
            }
            else
            {
                mItemLevel.text = "Lv " + mSelectitemInfo.level.ToString();
                mUpgradeAmount.text = (mSelectitemInfo.level * 100).ToString();
                mItemUpgradeAmount = mSelectitemInfo.level * 100;
            }

            // A positive option id means this option slot is in use; otherwise its labels stay
            // blank.
            if (mSelectitemInfo.option_id1 > 0)
            {
                mItemOption1.text = Constant.LoadLanguageText("UI_Status_" + mSelectitemInfo.option_id1.ToString());
                mItemOption1Value.text = Constant.ConvertOptionValue(mSelectitemInfo.option_id1, mSelectitemInfo.option_val1);
                // With a remembered 12 and a new 15, the arrow shows with a gain of 3; on a first
                // display, or with an unchanged value, no arrow appears.
                if (option1BeforValue != 0 && option1BeforValue != mSelectitemInfo.option_val1)
                {
                    mItemOption1Arrow.SetActive(true);
                    mItemOption1AddValue.text = Constant.ConvertOptionValue(mSelectitemInfo.option_id1, (mSelectitemInfo.option_val1 - option1BeforValue));
                }
                // Stored for comparison with the next reload of this item.
                option1BeforValue = mSelectitemInfo.option_val1;
            }
            // Options 2 to 7 repeat the same steps with their own labels and remembered value.
            if (mSelectitemInfo.option_id2 > 0)
            {
                mItemOption2.text = Constant.LoadLanguageText("UI_Status_" + mSelectitemInfo.option_id2.ToString());
                mItemOption2Value.text = Constant.ConvertOptionValue(mSelectitemInfo.option_id2, mSelectitemInfo.option_val2);
                if (option2BeforValue != 0 && option2BeforValue != mSelectitemInfo.option_val2)
                {
                    mItemOption2Arrow.SetActive(true);
                    mItemOption2AddValue.text = Constant.ConvertOptionValue(mSelectitemInfo.option_id2, (mSelectitemInfo.option_val2 - option2BeforValue));
                }
                option2BeforValue = mSelectitemInfo.option_val2;
            }
            if (mSelectitemInfo.option_id3 > 0)
            {
                mItemOption3.text = Constant.LoadLanguageText("UI_Status_" + mSelectitemInfo.option_id3.ToString());
                mItemOption3Value.text = Constant.ConvertOptionValue(mSelectitemInfo.option_id3, mSelectitemInfo.option_val3);
                if (option3BeforValue != 0 && option3BeforValue != mSelectitemInfo.option_val3)
                {
                    mItemOption3Arrow.SetActive(true);
                    mItemOption3AddValue.text = Constant.ConvertOptionValue(mSelectitemInfo.option_id3, (mSelectitemInfo.option_val3 - option3BeforValue));
                }
                option3BeforValue = mSelectitemInfo.option_val3;
            }
            if (mSelectitemInfo.option_id4 > 0)
            {
                mItemOption4.text = Constant.LoadLanguageText("UI_Status_" + mSelectitemInfo.option_id4.ToString());
                mItemOption4Value.text = Constant.ConvertOptionValue(mSelectitemInfo.option_id4, mSelectitemInfo.option_val4);
                if (option4BeforValue != 0 && option4BeforValue != mSelectitemInfo.option_val4)
                {
                    mItemOption4Arrow.SetActive(true);
                    mItemOption4AddValue.text = Constant.ConvertOptionValue(mSelectitemInfo.option_id4, (mSelectitemInfo.option_val4 - option4BeforValue));
                }
                option4BeforValue = mSelectitemInfo.option_val4;
            }
            if (mSelectitemInfo.option_id5 > 0)
            {
                mItemOption5.text = Constant.LoadLanguageText("UI_Status_" + mSelectitemInfo.option_id5.ToString());
                mItemOption5Value.text = Constant.ConvertOptionValue(mSelectitemInfo.option_id5, mSelectitemInfo.option_val5);
                if (option5BeforValue != 0 && option5BeforValue != mSelectitemInfo.option_val5)
                {
                    mItemOption5Arrow.SetActive(true);
                    mItemOption5AddValue.text = Constant.ConvertOptionValue(mSelectitemInfo.option_id5, (mSelectitemInfo.option_val5 - option5BeforValue));
                }
                option5BeforValue = mSelectitemInfo.option_val5;
            }
            if (mSelectitemInfo.option_id6 > 0)
            {
                mItemOption6.text = Constant.LoadLanguageText("UI_Status_" + mSelectitemInfo.option_id6.ToString());
                mItemOption6Value.text = Constant.ConvertOptionValue(mSelectitemInfo.option_id6, mSelectitemInfo.option_val6);
                if (option6BeforValue != 0 && option6BeforValue != mSelectitemInfo.option_val6)
                {
                    mItemOption6Arrow.SetActive(true);
                    mItemOption6AddValue.text = Constant.ConvertOptionValue(mSelectitemInfo.option_id6, (mSelectitemInfo.option_val6 - option6BeforValue));
                }
                option6BeforValue = mSelectitemInfo.option_val6; ;
            }
            if (mSelectitemInfo.option_id7 > 0)
            {
                mItemOption7.text = Constant.LoadLanguageText("UI_Status_" + mSelectitemInfo.option_id7.ToString());
                mItemOption7Value.text = Constant.ConvertOptionValue(mSelectitemInfo.option_id7, mSelectitemInfo.option_val7);
                if (option7BeforValue != 0 && option7BeforValue != mSelectitemInfo.option_val7)
                {
                    mItemOption7Arrow.SetActive(true);
                    mItemOption7AddValue.text = Constant.ConvertOptionValue(mSelectitemInfo.option_id7, (mSelectitemInfo.option_val7 - option7BeforValue));
                }
                option7BeforValue = mSelectitemInfo.option_val7;
            }
            // Places the chosen item's card in the upgrade slot after all labels are filled.
            mUpgradeSlot.GetComponent<UIItemCardMng>().SetItemCardInfo(mSelectitemInfo, Constant.EquipState.ShopEnchantSlot);
        }
    }

    public void OnItemUpgradeProc()
    {
        if (mSelectitemInfo == null)
        {
            // Pressing upgrade with no item chosen opens a generic error popup.
            mUiShopMng.mUiMng.OnPopUpOpen(Constant.PopUpMode.Common_Error, Constant.DataEvent.None, Constant.MoneyType.None, 0, 0, 0);
        }
        else
        {
            int materialCount = 0;
            WWWForm fm = new WWWForm();
            // Stops before any request when gold is short, for example 250 gold against a cost of
            // 300.
            if (UserdataContainer.instance.PlayerInfo.gold < mItemUpgradeAmount)
            {
                mUiShopMng.mUiMng.OnPopUpOpen(Constant.PopUpMode.Cost_Error, Constant.DataEvent.None, Constant.MoneyType.None, 0, 0, 0);
                return;
            }
            if (mSelectitemInfo != null)
            {
                // Material fields are added only for filled slots, so an empty slot's numbered
                // field is left out of the form.
                fm.AddField("inven_no", mSelectitemInfo.inven_id);
                if (mMaterialSlot1.GetItemCardInfo() != null)
                {
                    fm.AddField("m_inven_no_1", mMaterialSlot1.GetInvenId());
                    materialCount++;
                }
                if (mMaterialSlot2.GetItemCardInfo() != null)
                {
                    fm.AddField("m_inven_no_2", mMaterialSlot2.GetInvenId());
                    materialCount++;
                }
                if (mMaterialSlot3.GetItemCardInfo() != null)
                {
                    fm.AddField("m_inven_no_3", mMaterialSlot3.GetInvenId());
                    materialCount++;
                }
                if (mMaterialSlot4.GetItemCardInfo() != null)
                {
                    fm.AddField("m_inven_no_4", mMaterialSlot4.GetInvenId());
                    materialCount++;
                }
                if (mMaterialSlot5.GetItemCardInfo() != null)
                {
                    fm.AddField("m_inven_no_5", mMaterialSlot5.GetInvenId());
                    materialCount++;
                }
                // The observer is registered before the request goes out so the finish
                // notification can reach OnNotify, and the loading shown next is closed there.
                DataMng.instance.AddObserver(this);
                mUiShopMng.mUiMng.OnLoading(Constant.LodingMode.ServerConnect, true);
                NetworkMng.instance.OnServerRequest(Constant.ServerRequestType.ItemUpgrade, fm);
            }
        }
    }

    /// <summary>
    /// 강화할 아이템 선택 이벤트 함수
    /// </summary>
    public void ShopSmithSlotSelect()
    {
        // Asks the shop manager to open item selection for the upgrade target.
        mUiShopMng.OnItemSelect(Constant.EquipState.ShopSmithSlot);
    }

    /// <summary>
    /// 강화 재료 아이템 선택 이벤트 함수
    /// </summary>
    public void AddMaterial()
    {
        // Materials can be chosen only after a target item is selected.
        if (mSelectitemInfo != null)
            mUiShopMng.OnItemSelect(Constant.EquipState.ShopMaterialSlot);
    }

    /// <summary>
    /// 강화 재료 아이템 선택 리스트
    /// 아이템 리스트에서 체크 된 아이템은 int형으로 변환되어 저장됨 같은 아이템을 강화할 재료로 선택 할 수 없기 때문에
    /// mSelectitemInfo의 inven_id로는 구별하기 어려워 사용 아이템 갯수를 표시 하기 위한 용도로 사용함, 체크 된 아이템의 배열 번호만 0부터 리스트에 저장됨
    /// </summary>
    public void MaterialSelect(List<int> materialList)
    {
        // Each position i in the list fills slot i+1, and negative entries leave their slot empty,
        // for example 4, -1, 7 puts Equip[4] in slot 1 and Equip[7] in slot 3 with a count of 2.
        // Entries past the fifth fill no slot but are still counted.
        int materialCount = 0;
        // All slots are emptied first so materials dropped from the new list no longer show.
        mMaterialSlot1.SetItemCardInfo(null, Constant.EquipState.ShopMaterialSlot);
        mMaterialSlot2.SetItemCardInfo(null, Constant.EquipState.ShopMaterialSlot);
        mMaterialSlot3.SetItemCardInfo(null, Constant.EquipState.ShopMaterialSlot);
        mMaterialSlot4.SetItemCardInfo(null, Constant.EquipState.ShopMaterialSlot);
        mMaterialSlot5.SetItemCardInfo(null, Constant.EquipState.ShopMaterialSlot);

        for (int i = 0; i < materialList.Count; i++)
        {
            if (materialList[i] >= 0)
            {
                switch (i)
                {
                    case 0:
                        mMaterialSlot1.SetItemCardInfo(UserdataContainer.instance.Equip[materialList[i]], Constant.EquipState.ShopMaterialSlot);
                        break;
                    case 1:
                        mMaterialSlot2.SetItemCardInfo(UserdataContainer.instance.Equip[materialList[i]], Constant.EquipState.ShopMaterialSlot);
                        break;
                    case 2:
                        mMaterialSlot3.SetItemCardInfo(UserdataContainer.instance.Equip[materialList[i]], Constant.EquipState.ShopMaterialSlot);
                        break;
                    case 3:
                        mMaterialSlot4.SetItemCardInfo(UserdataContainer.instance.Equip[materialList[i]], Constant.EquipState.ShopMaterialSlot);
                        break;
                    case 4:
                        mMaterialSlot5.SetItemCardInfo(UserdataContainer.instance.Equip[materialList[i]], Constant.EquipState.ShopMaterialSlot);
                        break;
                }
                materialCount++;
            }
        }
        // Level 2 with 3 materials costs 200 + 600 = 800, and level 0 with 2 materials costs 100 +
        // 200 = 300.
        if (mSelectitemInfo != null)
        {
            if (mSelectitemInfo.level == 0)
            {
                mUpgradeAmount.text = (100 + (100 * materialCount)).ToString();
                mItemUpgradeAmount = 100 + (100 * materialCount);
            }
            else
            {
                mUpgradeAmount.text = ((mSelectitemInfo.level * 100) + (mSelectitemInfo.level * 100 * materialCount)).ToString();
                mItemUpgradeAmount = (mSelectitemInfo.level * 100) + (mSelectitemInfo.level * 100 * materialCount);
            }
        }
    }
}
