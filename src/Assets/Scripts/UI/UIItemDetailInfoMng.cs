/*
 * Fills an equipment detail panel for one item: its slot label, localized name, grade and type
 * line tinted by grade, upgrade level, up to nine option rows, socket component and a battle point
 * total. SetItemDetailInfo stores the item, an optional comparison target, a slot type and a
 * button flag, then calls ItemInfoUpdate, which rewrites the panel from those fields; Start runs
 * the same refresh once. When a target is given, SetArrow marks each option row by comparing it
 * with the target option of the same id. BattlePointCalculator turns each option, and the socketed
 * component's first option, into points that are summed. With no item set, the panel shows a
 * no-item message chosen by slot type and hides the details and all buttons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Advertisements;

/// <summary>
/// UI 장비 상세 보기
/// </summary>
public class UIItemDetailInfoMng : MonoBehaviour
{
    /// <summary>
    /// Replaced by the parent's UIItemCompareMng each time ItemInfoUpdate finds one on the parent;
    /// otherwise the inspector value stays.
    /// </summary>
    public UIItemCompareMng mUiItemCompareMng;

    public GameObject mItemDeatilInfo;
    public UILabel mSlotName;
    public UIItemCardMng mItemCardMng;
    public UILabel mItemName;
    public UILabel mItemLevel;

    public GameObject mSetInfo;

    public UILabel mItemGradeText;
    public UILabel mItemBattlePointText;
    public UILabel mItemBattlePoint;

    public UISprite mItemComponent;
    public UILabel mItemComponentValue;
    public UILabel mItemNoComponentText;

    /// <summary>
    /// Each option row is a text label, a value label and a comparison arrow; ItemInfoUpdate fills
    /// rows 1 to 9 from option_id1..9 and option_val1..9 of the shown item.
    /// </summary>
    public UILabel mItemOption1;
    public UILabel mItemOption1Value;
    public UISprite mItemOption1Arrow;

    public UILabel mItemOption2;
    public UILabel mItemOption2Value;
    public UISprite mItemOption2Arrow;

    public UILabel mItemOption3;
    public UILabel mItemOption3Value;
    public UISprite mItemOption3Arrow;

    public UILabel mItemOption4;
    public UILabel mItemOption4Value;
    public UISprite mItemOption4Arrow;

    public UILabel mItemOption5;
    public UILabel mItemOption5Value;
    public UISprite mItemOption5Arrow;

    public UILabel mItemOption6;
    public UILabel mItemOption6Value;
    public UISprite mItemOption6Arrow;

    public UILabel mItemOption7;
    public UILabel mItemOption7Value;
    public UISprite mItemOption7Arrow;

    public UILabel mItemOption8;
    public UILabel mItemOption8Value;
    public UISprite mItemOption8Arrow;

    public UILabel mItemOption9;
    public UILabel mItemOption9Value;
    public UISprite mItemOption9Arrow;

    public UILabel mItemOption10;
    public UILabel mItemOption10Value;
    public UISprite mItemOption10Arrow;

    public GameObject mCloseBtn;

    public GameObject UICompateBtn;
    public UILabel UICompateBtnLabel;

    public GameObject UIQuickChangeBtn;
    public UILabel UIQuickChangeLabel;

    public GameObject UIComponuntBtn;
    public UILabel UIComponuntLabel;

    public UILabel mNoItemSelectText;

    /// <summary>
    /// The component button is moved under this grid when it is shown, and Reposition runs at the
    /// end of every refresh with an item.
    /// </summary>
    public UIGrid mButtonGrid;

    //base info
    Equipment mItemInfo;
    /// <summary>
    /// Item the shown item is compared against; when null the option list stays empty, so SetArrow
    /// hides every arrow.
    /// </summary>
    Equipment mTargetItemInfo;
    /// <summary>
    /// Read only when no item is set: below 100 picks one no-item message, otherwise the other.
    /// </summary>
    Constant.EquipState mSlotType;
    /// <summary>
    /// Shows or hides the quick change, compare, close and component buttons together.
    /// </summary>
    bool mBntView;

    /// <summary>
    /// One option id with its value; the target's nine options are collected as these for SetArrow.
    /// </summary>
    struct ItemOptionInfo
    {
        public int option_id;
        public float option_value;
    }

    /// <summary>
    /// Needs a parent transform, because ItemInfoUpdate reads transform.parent before anything
    /// else.
    /// </summary>
    void Start()
    {
        ItemInfoUpdate();
    }

    /// <summary>
    /// All four fields are stored before the refresh, since ItemInfoUpdate and SetArrow read them;
    /// setSlotType only matters when setItemInfo is null.
    /// </summary>
    public void SetItemDetailInfo(Equipment setItemInfo, Equipment setTargetItemInfo, Constant.EquipState setSlotType, bool setBtnView)
    {
        mItemInfo = setItemInfo;
        mTargetItemInfo = setTargetItemInfo;
        mSlotType = setSlotType;
        mBntView = setBtnView;
        ItemInfoUpdate();
    }

    /// <summary>
    /// Rebuilds the whole panel from the stored fields each call, so it can run again whenever the
    /// item or target changes.
    /// </summary>
    void ItemInfoUpdate()
    {
        // Sums the points of all filled option rows plus the socketed component's first option.
        int battlePoint = 0;

        Color gradeColor = new Color();

        ItemOptionInfo targetItemValue;
        List<ItemOptionInfo> targetOption = new List<ItemOptionInfo>();

        // Each button label's current text is used as the language key, and the looked-up text
        // replaces it.
        UIQuickChangeLabel.text = Constant.LoadLanguageText(UIQuickChangeLabel.text);
        UICompateBtnLabel.text = Constant.LoadLanguageText(UICompateBtnLabel.text);

        mNoItemSelectText.text = string.Empty;

        string myItemPowerLevel = string.Empty;

        // transform.parent must not be null here, or this line throws.
        if (transform.parent.GetComponent<UIItemCompareMng>() != null)
        {
            mUiItemCompareMng = transform.parent.GetComponent<UIItemCompareMng>();
        }

        if (mItemInfo != null)
        {
            mItemDeatilInfo.SetActive(true);
            // The target's nine options go into the list in order 1 to 9, including empty ones
            // with id 0; the struct is copied on each Add, so reusing one local is fine.
            if (mTargetItemInfo != null)
            {
                targetItemValue.option_id = mTargetItemInfo.option_id1;
                targetItemValue.option_value = mTargetItemInfo.option_val1;
                targetOption.Add(targetItemValue);
                targetItemValue.option_id = mTargetItemInfo.option_id2;
                targetItemValue.option_value = mTargetItemInfo.option_val2;
                targetOption.Add(targetItemValue);
                targetItemValue.option_id = mTargetItemInfo.option_id3;
                targetItemValue.option_value = mTargetItemInfo.option_val3;
                targetOption.Add(targetItemValue);
                targetItemValue.option_id = mTargetItemInfo.option_id4;
                targetItemValue.option_value = mTargetItemInfo.option_val4;
                targetOption.Add(targetItemValue);
                targetItemValue.option_id = mTargetItemInfo.option_id5;
                targetItemValue.option_value = mTargetItemInfo.option_val5;
                targetOption.Add(targetItemValue);
                targetItemValue.option_id = mTargetItemInfo.option_id6;
                targetItemValue.option_value = mTargetItemInfo.option_val6;
                targetOption.Add(targetItemValue);
                targetItemValue.option_id = mTargetItemInfo.option_id7;
                targetItemValue.option_value = mTargetItemInfo.option_val7;
                targetOption.Add(targetItemValue);
                targetItemValue.option_id = mTargetItemInfo.option_id8;
                targetItemValue.option_value = mTargetItemInfo.option_val8;
                targetOption.Add(targetItemValue);
                targetItemValue.option_id = mTargetItemInfo.option_id9;
                targetItemValue.option_value = mTargetItemInfo.option_val9;
                targetOption.Add(targetItemValue);
            }

            mItemCardMng.SetItemCardInfo(mItemInfo, Constant.EquipState.Temp);
            // State below 100 selects UI_Inventory_11 for the slot label, 100 or more selects
            // UI_Inventory_12.
            if (mItemInfo.state < 100)
            {
                mSlotName.text = Constant.LoadLanguageText("UI_Inventory_11");
            }
            else
            {
                mSlotName.text = Constant.LoadLanguageText("UI_Inventory_12");
            }
            // The name key is built from the id, e.g. id 3001 gives the key item_3001.
            mItemName.text = Constant.LoadLanguageText("item_" + mItemInfo.id.ToString());

            // The power prefix is only set for a positive power level, e.g. 3 gives "3" followed
            // by the UI_Inventory_29 text.
            if(mItemInfo.power_level > 0)
            {
                myItemPowerLevel = mItemInfo.power_level.ToString() + Constant.LoadLanguageText("UI_Inventory_29");
            }
            

            //소지품 기준, 드랍아이템인 경우 출처
            if (mItemInfo.item_type == 8){
                // For item type 8 a third word sits between grade and type: UI_Inventory_27 when
                // the metadata type is 1, UI_Inventory_28 for any other type.
                if(MetadataContainer.instance.EquipMetas[mItemInfo.id].type == 1)
                {
                    mItemGradeText.text = Constant.LoadLanguageText("UI_Item_Grade_" + mItemInfo.grade.ToString())
                        + " " + Constant.LoadLanguageText("UI_Inventory_27") + " " + Constant.LoadLanguageText("UI_Equipment_" + mItemInfo.item_type.ToString());
                }
                else
                {
                    mItemGradeText.text = Constant.LoadLanguageText("UI_Item_Grade_" + mItemInfo.grade.ToString())
                        + " " + Constant.LoadLanguageText("UI_Inventory_28") + " " + Constant.LoadLanguageText("UI_Equipment_" + mItemInfo.item_type.ToString());
                }
            }
            else
            {
                // Grade text, a space, then type text, e.g. grade 2 and type 3 use keys
                // UI_Item_Grade_2 and UI_Equipment_3.
                mItemGradeText.text = Constant.LoadLanguageText("UI_Item_Grade_" + mItemInfo.grade.ToString())
                        + " " + Constant.LoadLanguageText("UI_Equipment_" + mItemInfo.item_type.ToString());
            }

            // The power prefix is always joined with a space, so with no power level the line
            // starts with a single space.
            mItemGradeText.text = myItemPowerLevel + " " + mItemGradeText.text;

            // Grades 0 to 4 get a color; any other grade keeps new Color(), which is all zeros and
            // so fully transparent.
            switch (mItemInfo.grade)
            {
                case 0:
                    gradeColor = new Color(1f, 1f, 1f);
                    break;
                case 1:
                    gradeColor = new Color(0.78f, 0.78f, 0f);
                    break;
                case 2:
                    gradeColor = new Color(0.78f, 0f, 0.78f);
                    break;
                case 3:
                    gradeColor = new Color(0.78f, 0.3f, 0f);
                    break;
                case 4:
                    gradeColor = new Color(0f, 0.78f, 0.05f);
                    break;
            }
            mItemGradeText.color = gradeColor;

            mItemName.color = gradeColor;

            // The level shows as "+N" only when it is positive and the item type is below 10, e.g.
            // level 7 gives "+7".
            if (mItemInfo.level > 0 && mItemInfo.item_type < 10)
            {
                mItemLevel.text = "+" + mItemInfo.level.ToString();
            }
            else
            {
                mItemLevel.text = string.Empty;
            }

            // Option id 0 marks an empty row, which is blanked and its arrow hidden. Otherwise the
            // {v1} placeholder in the language text becomes the formatted value wrapped in the
            // [789AFFFF]...[-] color tag, the plain value goes to the value label, the arrow is
            // set and the points are added. Rows 2 to 9 below repeat this with their own index.
            if (mItemInfo.option_id1 != 0)
            {
                mItemOption1.text = Constant.LoadLanguageText("UI_Inventory_Status_" + mItemInfo.option_id1.ToString()).Replace("{v1}", "[789AFFFF]" + Constant.ConvertOptionValue(mItemInfo.option_id1, mItemInfo.option_val1) + "[-]");
                mItemOption1Value.text = Constant.ConvertOptionValue(mItemInfo.option_id1, mItemInfo.option_val1);

                SetArrow(mItemOption1Arrow, mItemInfo.option_id1, mItemInfo.option_val1, targetOption);
                battlePoint += BattlePointCalculator(mItemInfo.option_id1, mItemInfo.option_val1);
            }
            else
            {
                mItemOption1.text = string.Empty;
                mItemOption1Value.text = string.Empty;
                mItemOption1Arrow.enabled = false;
            }
            if (mItemInfo.option_id2 != 0)
            {
                mItemOption2.text = Constant.LoadLanguageText("UI_Inventory_Status_" + mItemInfo.option_id2.ToString()).Replace("{v1}", "[789AFFFF]" + Constant.ConvertOptionValue(mItemInfo.option_id2, mItemInfo.option_val2) + "[-]");
                mItemOption2Value.text = Constant.ConvertOptionValue(mItemInfo.option_id2, mItemInfo.option_val2);

                SetArrow(mItemOption2Arrow, mItemInfo.option_id2, mItemInfo.option_val2, targetOption);
                battlePoint += BattlePointCalculator(mItemInfo.option_id2, mItemInfo.option_val2);
            }
            else
            {
                mItemOption2.text = string.Empty;
                mItemOption2Value.text = string.Empty;
                mItemOption2Arrow.enabled = false;
            }
            if (mItemInfo.option_id3 != 0)
            {
                mItemOption3.text = Constant.LoadLanguageText("UI_Inventory_Status_" + mItemInfo.option_id3.ToString()).Replace("{v1}", "[789AFFFF]" + Constant.ConvertOptionValue(mItemInfo.option_id3, mItemInfo.option_val3) + "[-]");
                mItemOption3Value.text = Constant.ConvertOptionValue(mItemInfo.option_id3, mItemInfo.option_val3);

                SetArrow(mItemOption3Arrow, mItemInfo.option_id3, mItemInfo.option_val3, targetOption);
                battlePoint += BattlePointCalculator(mItemInfo.option_id3, mItemInfo.option_val3);
            }
            else
            {
                mItemOption3.text = string.Empty;
                mItemOption3Value.text = string.Empty;
                mItemOption3Arrow.enabled = false;
            }
            if (mItemInfo.option_id4 != 0)
            {
                mItemOption4.text = Constant.LoadLanguageText("UI_Inventory_Status_" + mItemInfo.option_id4.ToString()).Replace("{v1}", "[789AFFFF]" + Constant.ConvertOptionValue(mItemInfo.option_id4, mItemInfo.option_val4) + "[-]");
                mItemOption4Value.text = Constant.ConvertOptionValue(mItemInfo.option_id4, mItemInfo.option_val4);

                SetArrow(mItemOption4Arrow, mItemInfo.option_id4, mItemInfo.option_val4, targetOption);
                battlePoint += BattlePointCalculator(mItemInfo.option_id4, mItemInfo.option_val4);
            }
            else
            {
                mItemOption4.text = string.Empty;
                mItemOption4Value.text = string.Empty;
                mItemOption4Arrow.enabled = false;
            }
            if (mItemInfo.option_id5 != 0)
            {
                mItemOption5.text = Constant.LoadLanguageText("UI_Inventory_Status_" + mItemInfo.option_id5.ToString()).Replace("{v1}", "[789AFFFF]" + Constant.ConvertOptionValue(mItemInfo.option_id5, mItemInfo.option_val5) + "[-]");
                mItemOption5Value.text = Constant.ConvertOptionValue(mItemInfo.option_id5, mItemInfo.option_val5);

                SetArrow(mItemOption5Arrow, mItemInfo.option_id5, mItemInfo.option_val5, targetOption);
                battlePoint += BattlePointCalculator(mItemInfo.option_id5, mItemInfo.option_val5);
            }
            else
            {
                mItemOption5.text = string.Empty;
                mItemOption5Value.text = string.Empty;
                mItemOption5Arrow.enabled = false;
            }
            if (mItemInfo.option_id6 != 0)
            {
                mItemOption6.text = Constant.LoadLanguageText("UI_Inventory_Status_" + mItemInfo.option_id6.ToString()).Replace("{v1}", "[789AFFFF]" + Constant.ConvertOptionValue(mItemInfo.option_id6,mItemInfo.option_val6) + "[-]");
                mItemOption6Value.text = Constant.ConvertOptionValue(mItemInfo.option_id6, mItemInfo.option_val6);

                SetArrow(mItemOption6Arrow, mItemInfo.option_id6, mItemInfo.option_val6, targetOption);
                battlePoint += BattlePointCalculator(mItemInfo.option_id6, mItemInfo.option_val6);
            }
            else
            {
                mItemOption6.text = string.Empty;
                mItemOption6Value.text = string.Empty;
                mItemOption6Arrow.enabled = false;
            }
            if (mItemInfo.option_id7 != 0)
            {
                mItemOption7.text = Constant.LoadLanguageText("UI_Inventory_Status_" + mItemInfo.option_id7.ToString()).Replace("{v1}", "[789AFFFF]" + Constant.ConvertOptionValue(mItemInfo.option_id7, mItemInfo.option_val7) + "[-]");
                mItemOption7Value.text = Constant.ConvertOptionValue(mItemInfo.option_id7, mItemInfo.option_val7);

                SetArrow(mItemOption7Arrow, mItemInfo.option_id7, mItemInfo.option_val7, targetOption);
                battlePoint += BattlePointCalculator(mItemInfo.option_id7, mItemInfo.option_val7);   
            }
            else
            {
                mItemOption7.text = string.Empty;
                mItemOption7Value.text = string.Empty;
                mItemOption7Arrow.enabled = false;
            }
            if (mItemInfo.option_id8 != 0)
            {
                mItemOption8.text = Constant.LoadLanguageText("UI_Inventory_Status_" + mItemInfo.option_id8.ToString()).Replace("{v1}", "[789AFFFF]" + Constant.ConvertOptionValue(mItemInfo.option_id8, mItemInfo.option_val8) + "[-]");
                mItemOption8Value.text = Constant.ConvertOptionValue(mItemInfo.option_id8, mItemInfo.option_val8);

                SetArrow(mItemOption8Arrow, mItemInfo.option_id8, mItemInfo.option_val8, targetOption);
                battlePoint += BattlePointCalculator(mItemInfo.option_id8, mItemInfo.option_val8);
            }
            else
            {
                mItemOption8.text = string.Empty;
                mItemOption8Value.text = string.Empty;
                mItemOption8Arrow.enabled = false;
            }
            if (mItemInfo.option_id9 != 0)
            {
                mItemOption9.text = Constant.LoadLanguageText("UI_Inventory_Status_" + mItemInfo.option_id9.ToString()).Replace("{v1}", "[789AFFFF]" + Constant.ConvertOptionValue(mItemInfo.option_id9, mItemInfo.option_val9) + "[-]");
                mItemOption9Value.text = Constant.ConvertOptionValue(mItemInfo.option_id9, mItemInfo.option_val9);

                SetArrow(mItemOption9Arrow, mItemInfo.option_id9, mItemInfo.option_val9, targetOption);
                battlePoint += BattlePointCalculator(mItemInfo.option_id9, mItemInfo.option_val9);
            }
            else
            {
                mItemOption9.text = string.Empty;
                mItemOption9Value.text = string.Empty;
                mItemOption9Arrow.enabled = false;
            }
            // With no sockets the no-component text shows, the icon and value hide, and the
            // component button is hidden and detached from the grid so it takes no place there.
            if (mItemInfo.hole_cnt == 0)
            {
                mItemNoComponentText.text = Constant.LoadLanguageText("UI_Inventory_18");

                mItemNoComponentText.gameObject.SetActive(true);
                mItemComponent.gameObject.SetActive(false);
                mItemComponentValue.gameObject.SetActive(false);

                UIComponuntBtn.SetActive(false);
                UIComponuntBtn.transform.parent = null;

                mItemComponent.spriteName = "socket_empty";
            }
            else
            {
                mItemNoComponentText.gameObject.SetActive(false);
                mItemComponent.gameObject.SetActive(true);
                mItemComponentValue.gameObject.SetActive(true);
                // Socket 1 empty shows the empty socket sprite and texts. Otherwise the component
                // is read from PlayerEquipment by component_id1; its image comes from its
                // metadata, and its first option supplies the text and adds to the points, e.g.
                // option 7 with value 2 adds 10.
                if (mItemInfo.component_id1 == 0)
                {
                    mItemComponent.spriteName = "socket_empty";
                    mItemNoComponentText.text = Constant.LoadLanguageText("UI_Inventory_18");
                    UIComponuntLabel.text = Constant.LoadLanguageText("UI_Inventory_30");
                    mItemComponentValue.text = Constant.LoadLanguageText("UI_Inventory_19");
                }
                else
                {
                    Equipment Itemtemp = UserdataContainer.instance.PlayerEquipment[mItemInfo.component_id1];
                    mItemComponent.spriteName = MetadataContainer.instance.EquipMetas[Itemtemp.id].img_name;
                    mItemComponentValue.text = Constant.LoadLanguageText("UI_Inventory_Status_" + Itemtemp.option_id1.ToString()).Replace("{v1}", "[789AFFFF]" + Constant.ConvertOptionValue(Itemtemp.option_id1, Itemtemp.option_val1) + "[-]");
                    UIComponuntLabel.text = Constant.LoadLanguageText("UI_Inventory_31");
                    battlePoint += BattlePointCalculator(Itemtemp.option_id1, Itemtemp.option_val1);
                }
                // Re-parenting to the grid restores the button after a previous item with no
                // sockets set its parent to null.
                if (mBntView)
                {
                    UIComponuntBtn.transform.parent = mButtonGrid.gameObject.transform;
                    UIComponuntBtn.SetActive(true);
                }
                else
                {
                    UIComponuntBtn.SetActive(false);
                }
            }
            // Points are shown only when identify is 0 and the item type is below 10; otherwise
            // both labels are blanked.
            if (mItemInfo.identify == 0 && mItemInfo.item_type < 10)
            {
                mItemBattlePointText.text = Constant.LoadLanguageText("UI_Inventory_17");
                mItemBattlePoint.text = battlePoint.ToString();
            }
            else
            {
                mItemBattlePointText.text = string.Empty;
                mItemBattlePoint.text = string.Empty;
            }

            UIQuickChangeBtn.SetActive(mBntView);
            UICompateBtn.SetActive(mBntView);
            mCloseBtn.SetActive(mBntView);
            // Runs after every button's visibility and the component button's parent are set, so
            // the grid lays out their final state.
            mButtonGrid.Reposition();
        }
        else
        {
            // The enum is compared as an int: below 100 shows UI_Inventory_20, otherwise
            // UI_Inventory_21.
            if ((int)mSlotType < 100)
            {
                mNoItemSelectText.text = Constant.LoadLanguageText("UI_Inventory_20");
            }
            else
            {
                mNoItemSelectText.text = Constant.LoadLanguageText("UI_Inventory_21");
            }

            // Only the header labels and the grade line's battle point caption are cleared here;
            // the details object and all four buttons are then hidden.
            mSlotName.text = string.Empty;
            mItemName.text = string.Empty;
            mItemLevel.text = string.Empty;

            mItemBattlePointText.text = string.Empty;

            mItemDeatilInfo.SetActive(false);

            UIQuickChangeBtn.SetActive(false);
            UICompateBtn.SetActive(false);
            mCloseBtn.SetActive(false);
            UIComponuntBtn.SetActive(false);
        }
    }

    /// <summary>
    /// Only hides the panel; the stored item and target are kept.
    /// </summary>
    public void OnCloseItemDetailInfo()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Scans every target option whose id matches mBaseOpt, and a match overwrites chk only when
    /// the base value is lower (1) or equal (2), so chk stays 0 when no id matches or every match
    /// is lower than the base. Example: base (4, 0.10) against target (4, 0.15) gives 1, a red
    /// arrow that is not flipped; base (4, 0.20) gives 0, a green arrow flipped vertically; equal
    /// values hide it.
    /// </summary>
    void SetArrow(UISprite mBaseImg, int mBaseOpt, float mBaseOptVal, List<ItemOptionInfo> mTargetOptList)
    {
        int chk = 0;
        // Enabled first because the row may have been hidden by an earlier refresh; later steps
        // disable it again where needed.
        mBaseImg.enabled = true;
        for (int j = 0; j < mTargetOptList.Count; j++)
        {
            if (mBaseOpt == mTargetOptList[j].option_id)
            {
                if (mBaseOptVal < mTargetOptList[j].option_value)
                {
                    chk = 1;
                }
                if (mBaseOptVal == mTargetOptList[j].option_value)
                {
                    chk = 2;
                }
            }
        }
        // An empty list, which happens when there is no target item, hides the arrow.
        if (mTargetOptList.Count > 0)
        {
            if (chk == 0)
            {
                mBaseImg.color = new Color(0.3f, 1f, 0.5f, 1f);
                mBaseImg.flip = UIBasicSprite.Flip.Vertically;
            }
            else if (chk == 1)
            {
                mBaseImg.color = new Color(1f, 0.3f, 0.3f, 1f);
                mBaseImg.flip = UIBasicSprite.Flip.Nothing;
            }
            else
            {                
                mBaseImg.enabled = false;
            }
        }
        else
        {
            mBaseImg.enabled = false;
        }
        // If either item has type 10, the arrow is hidden whatever the comparison gave.
        if(mItemInfo != null && mTargetItemInfo != null)
        {
            if (mItemInfo.item_type == 10 || mTargetItemInfo.item_type == 10)
            {
                mBaseImg.enabled = false;
            }
        }
    }

    /// <summary>
    /// Returns the currently shown item, which is null when no item is set.
    /// </summary>
    public Equipment GetEquipItemInfo()
    {
        return mItemInfo;
    }

    /// <summary>
    /// Looks up a weight by option id: ids outside 1 to 24 fall to the default and stay at 0, and
    /// ids 8, 21 and 22 are also 0, so these add no points. The listed ids are multiplied by 100
    /// before weighting, and the product is rounded with Mathf.Round, which rounds exact halves to
    /// the even integer. Example: id 4 with 0.15 gives 15 × 0.8 = 12; id 1 with 53 gives 0.2 × 53 =
    /// 10.6, rounded to 11; id 7 with 2 is not scaled and gives 10.
    /// </summary>
    int BattlePointCalculator(int optNumber, float optValue)
    {
        float bpWeight = 0;
        int resultBp = 0;
        switch (optNumber)
        {
            case 1:
                bpWeight = 0.2f;
                break;
            case 2:
                bpWeight = 0.1f;
                break;
            case 3:
                bpWeight = 1.0f;
                break;
            case 4:
                bpWeight = 0.8f;
                break;
            case 5:
                bpWeight = 0.8f;
                break;
            case 6:
                bpWeight = 0.6f;
                break;
            case 7:
                bpWeight = 5.0f;
                break;
            case 8:
                bpWeight = 0f;
                break;
            case 9:
                bpWeight = 3.0f;
                break;
            case 10:
                bpWeight = 2.0f;
                break;
            case 11:
                bpWeight = 1.5f;
                break;
            case 12:
                bpWeight = 1.5f;
                break;
            case 13:
                bpWeight = 1.0f;
                break;
            case 14:
                bpWeight = 1.0f;
                break;
            case 15:
                bpWeight = 5.0f;
                break;
            case 16:
                bpWeight = 2.0f;
                break;
            case 17:
                bpWeight = 2.0f;
                break;
            case 18:
                bpWeight = 5.0f;
                break;
            case 19:
                bpWeight = 1.0f;
                break;
            case 20:
                bpWeight = 0.5f;
                break;
            case 21:
                bpWeight = 0.0f;
                break;
            case 22:
                bpWeight = 0.0f;
                break;
            case 23:
                bpWeight = 10.0f;
                break;
            case 24:
                bpWeight = 10.0f;
                break;
            default:
                break;
        }
        // Only these ids are scaled by 100; every other id is weighted by its raw value.
        switch (optNumber)
        {
            case 3:
            case 4:
            case 5:
            case 6:
            case 9:
            case 10:
            case 11:
            case 13:
            case 14:
            case 16:
            case 17:
            case 19:
            case 20:
            case 23:
            case 24:
                optValue *= 100f;
                break;
            default:
                break;
        }

        resultBp = (int)Mathf.Round(bpWeight * optValue);
        return resultBp;
    }
}
