/*
 * Shows one mail row: SetMailInfo stores a MessageListInfo and redraws the row, and null shows the
 * empty placeholder instead. A message with quick_get_flag 0 is drawn as a single item card. Any
 * other value draws a set of currency counts. Update rewrites the remaining-time label every frame
 * from message_left_time. GetMessage passes the stored message_no back to the owning
 * UIMailPopUpMng, which sets mUiMailPopUpMng when it creates the row.
 */
using UnityEngine;

public class UIMailItemMng : MonoBehaviour 
{
    public UIMailPopUpMng mUiMailPopUpMng;

    /// <summary>
    /// These two objects are always switched opposite each other: mExists for a row holding a
    /// message, mNotExists for an empty row.
    /// </summary>
    public GameObject mExists;
    public GameObject mNotExists;

    public UILabel mMailTitle;
    
    /// <summary>
    /// Only one of these two groups is active at a time, chosen by the message's quick_get_flag in
    /// RefreshMessageInfo.
    /// </summary>
    public GameObject mMailItemType;
    public GameObject mMailMoneyType;

    public UILabel mMailLeftTime;

    public UIItemCardMng mItemInfo;

    public UILabel mGemCount;
    public UILabel mGoldCount;
    public UILabel mKeyCount;
    public UILabel mPotionCount;
    public UILabel mSealStoneCount;
    public UILabel mMailItemTypeName;

    public UILabel mReceiveBtn;

    /// <summary>
    /// Null marks an empty row; UpdateLeftTime and RefreshMessageInfo both branch on it.
    /// </summary>
    private MessageListInfo mMessageInfo;
    /// <summary>
    /// A single Equipment instance is reused for every refresh, so RefreshMessageInfo must
    /// overwrite every field it relies on.
    /// </summary>
    private Equipment mItemEquipmentInfo = new Equipment();
    
    /// <summary>
    /// Called by the popup for each row it fills or clears; the row redraws immediately from the
    /// new data.
    /// </summary>
    public void SetMailInfo(MessageListInfo messageInfo)
    {
        mMessageInfo = messageInfo;
        RefreshMessageInfo();
    }

    /// <summary>
    /// This class never changes message_left_time itself, so the label only changes when the stored
    /// value changes elsewhere.
    /// </summary>
    void Update()
    {
        UpdateLeftTime();
    }
    
    /// <summary>
    /// Picks the largest unit that fits, using integer division, so the value is truncated. For
    /// example, 90000 s gives 90000/86400 = 1 with the day text, 7200 gives 2 with the hour text,
    /// and 59 gives the fixed under-a-minute text. With no message, or a value of zero or less, the
    /// label keeps its previous text.
    /// </summary>
    private void UpdateLeftTime()
    {
        if(mMessageInfo != null && mMessageInfo.message_left_time > 0)
        {
            if(mMessageInfo.message_left_time >= 86400)
            {
                mMailLeftTime.text= (mMessageInfo.message_left_time / 86400).ToString() + Constant.LoadLanguageText("UI_MessagePopUp_2");
            }
            else if (mMessageInfo.message_left_time < 86400 && mMessageInfo.message_left_time >= 3600)
            {
                mMailLeftTime.text = (mMessageInfo.message_left_time / 3600).ToString() + Constant.LoadLanguageText("UI_MessagePopUp_3");
            }
            else if (mMessageInfo.message_left_time < 3600 && mMessageInfo.message_left_time >= 60)
            {
                mMailLeftTime.text = (mMessageInfo.message_left_time / 60).ToString() + Constant.LoadLanguageText("UI_MessagePopUp_4");
            }
            else
            {
                mMailLeftTime.text = Constant.LoadLanguageText("UI_MessagePopUp_5");
            }
        }
    }

    /// <summary>
    /// Switches the filled and empty groups first; the rest only runs when a message is present.
    /// </summary>
    private void RefreshMessageInfo()
    {
        if(mMessageInfo == null)
        {
            mExists.SetActive(false);
            mNotExists.SetActive(true);
        }
        else
        {
            mExists.SetActive(true);
            mNotExists.SetActive(false);

            // The title key is built from the type number, e.g. message_type 3 looks up
            // "UI_Message_Type_3".
            mMailTitle.text = Constant.LoadLanguageText("UI_Message_Type_" + mMessageInfo.message_type.ToString());
            mReceiveBtn.text = Constant.LoadLanguageText("UI_MessagePopUp_1");

            // quick_get_flag 0 takes the item-card branch; any other value takes the currency
            // branch.
            if (mMessageInfo.quick_get_flag == 0)
            {
                // Only the item code and count come from the message. Every other field is reset
                // so values from a previously shown message cannot carry over through the reused
                // object. item_type 100 and state 200 are passed to the card as they stand.
                mItemEquipmentInfo.array_id = 0;
                mItemEquipmentInfo.inven_id = 0;
                mItemEquipmentInfo.id = mMessageInfo.item_code; // id 설정
                mItemEquipmentInfo.grade = 0;
                mItemEquipmentInfo.level = 0;
                mItemEquipmentInfo.max_level = 0;
                mItemEquipmentInfo.item_type = 100;
                mItemEquipmentInfo.hole_cnt = 0;
                mItemEquipmentInfo.item_count = mMessageInfo.item_count;
                mItemEquipmentInfo.state = 200;
                mItemEquipmentInfo.option_id1 = 0;
                mItemEquipmentInfo.option_val1 = 0;
                mItemEquipmentInfo.option_id2 = 0;
                mItemEquipmentInfo.option_val2 = 0;
                mItemEquipmentInfo.option_id3 = 0;
                mItemEquipmentInfo.option_val3 = 0;
                mItemEquipmentInfo.option_id4 = 0;
                mItemEquipmentInfo.option_val4 = 0;
                mItemEquipmentInfo.option_id5 = 0;
                mItemEquipmentInfo.option_val5 = 0;
                mItemEquipmentInfo.option_id6 = 0;
                mItemEquipmentInfo.option_val6 = 0;
                mItemEquipmentInfo.option_id7 = 0;
                mItemEquipmentInfo.option_val7 = 0;
                mItemEquipmentInfo.change_option = 0;
                mItemEquipmentInfo.identify = 0;
                mItemEquipmentInfo.identify_time = 0;
                mItemEquipmentInfo.component_id1 = 0;
                mItemEquipmentInfo.component_id2 = 0;
                mItemEquipmentInfo.component_id3 = 0;

                // The card is drawn in the Temp equip state.
                mItemInfo.SetItemCardInfo(mItemEquipmentInfo, Constant.EquipState.Temp);

                // The item name key is "item_" plus the item code, e.g. code 1201 gives
                // "item_1201".
                mMailItemTypeName.text = Constant.LoadLanguageText("item_" + mMessageInfo.item_code.ToString());
                mMailItemType.SetActive(true);
                mMailMoneyType.SetActive(false);

            }
            else
            {
                // Each count is written with the same prefix, e.g. gem_count 50 shows "   x 50".
                mGemCount.text = "   x " + mMessageInfo.gem_count.ToString();
                mGoldCount.text = "   x " + mMessageInfo.gold_count.ToString();
                mKeyCount.text = "   x " + mMessageInfo.key_count.ToString();
                mPotionCount.text = "   x " + mMessageInfo.potion_count.ToString();
                mSealStoneCount.text = "   x " + mMessageInfo.sealstone_count.ToString();

                // A count's parent object is hidden when it is zero, so only rewards the mail
                // actually contains appear.
                mGemCount.gameObject.transform.parent.gameObject.SetActive(mMessageInfo.gem_count != 0);
                mGoldCount.gameObject.transform.parent.gameObject.SetActive(mMessageInfo.gold_count != 0);
                mKeyCount.gameObject.transform.parent.gameObject.SetActive(mMessageInfo.key_count != 0);
                mPotionCount.gameObject.transform.parent.gameObject.SetActive(mMessageInfo.potion_count != 0);
                mSealStoneCount.gameObject.transform.parent.gameObject.SetActive(mMessageInfo.sealstone_count != 0);


                mMailItemType.SetActive(false);
                mMailMoneyType.SetActive(true);

            }
        }
        
    }

    /// <summary>
    /// Only forwards the number; the popup sends the claim request and later removes the message.
    /// </summary>
    public void GetMessage()
    {
        mUiMailPopUpMng.OnGetMessage(mMessageInfo.message_no);
    }
    
        
}
