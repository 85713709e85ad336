/*
 * Drives a single purification slot. SetSlotInfo stores the item and slot type and switches
 * between the filled and empty views. Update counts down to the item's completion time every
 * frame, and a collect tap hands the item, quick flag and current gem price to
 * UIShopPurificationMng.
 */
using UnityEngine;

public class UIShopPurificationSlotMng : MonoBehaviour {
	public UIShopPurificationMng mUiShopPurificationMng;
	public GameObject mSlotActive;
	public GameObject mSlotDeActive;
    public UIItemCardMng mItemCardInfoSlot;
    public UILabel mRemainTime;
    public UILabel mRemainTitle;
    public UILabel mRemainNeedGem;

	public UISprite mRemainIcon;
    
	#region Private Variable
	private Equipment mSlotItemInfo;
	private Constant.EquipState mSlotType;
	private System.DateTime mSlotCompleteTime;
    private int mNeedGem;
    private int mIsQuickComplete;
    /// <summary>
    /// Starts true so an empty slot does not count down; SlotRefresh sets it false when an item
    /// arrives.
    /// </summary>
    private bool mIsComplete = true;

    #endregion

	void Start () {
	}

    void Update()
    {
        SlotTimeCalculator();
    }

    private void SlotInit()
	{
		mSlotActive.SetActive(false);
		mSlotDeActive.SetActive(true);
	}

	/// <summary>
	/// Remaining time shows as hours:minutes:seconds using total hours, and the gem price is the
	/// whole minutes left plus one. For example, 1h 05m 20s left shows 01:05:20 and costs 60+5+1 =
	/// 66 gems. Once the time passes, the switch to the finished view happens only once and the
	/// price becomes 0.
	/// </summary>
	private void SlotTimeCalculator()
	{
		System.DateTime currentTime = System.DateTime.Now;
		if (mSlotCompleteTime > currentTime && !mIsComplete)
		{
			mRemainTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", 
            (int)(mSlotCompleteTime - currentTime).TotalHours, (mSlotCompleteTime - currentTime).Minutes, (mSlotCompleteTime - currentTime).Seconds);
			mNeedGem = ((int)(mSlotCompleteTime - currentTime).TotalHours * 60) + (mSlotCompleteTime - currentTime).Minutes + 1;
            mRemainNeedGem.text = mNeedGem.ToString();
		}else if (!mIsComplete)
		{
			mIsComplete = true;
            mRemainIcon.gameObject.SetActive(false);
			mRemainNeedGem.gameObject.SetActive(false);
			mNeedGem = 0;
			mRemainTime.text = "00:00:00";
			mRemainTitle.text = Constant.LoadLanguageText("UI_Shop_Purification_3");
			mRemainTitle.transform.localPosition = new Vector3(0.0f, -80.0f, 0.0f);
		}
	}

	public Equipment GetItemInfo()
	{
		return mSlotItemInfo;
	}

	public void SetSlotInfo(Equipment setItemInfo, Constant.EquipState setEquipState)
	{
		mSlotItemInfo = setItemInfo;
		mSlotType = setEquipState;

		SlotRefresh();
	}

	private void SlotRefresh()
	{
		if (mSlotItemInfo != null)
		{
			mSlotActive.SetActive(true);
			mSlotDeActive.SetActive(false);
			mItemCardInfoSlot.SetItemCardInfo(mSlotItemInfo, mSlotType);
			// Completion time is now_time plus identify_time seconds, e.g. 5400 gives 1h 30m
			// later.
			System.TimeSpan identifyTime = new System.TimeSpan(0, 0, 0, mSlotItemInfo.identify_time);
			mSlotCompleteTime = mSlotItemInfo.now_time.Add(identifyTime);
			mIsComplete = false;
            mRemainIcon.gameObject.SetActive(true);
			mRemainNeedGem.gameObject.SetActive(true);
			mRemainTitle.text = Constant.LoadLanguageText("UI_Shop_Purification_2");
			mRemainTitle.transform.localPosition = new Vector3(0.0f, -64.0f, 0.0f);
		}else
		{
			mSlotActive.SetActive(false);
			mSlotDeActive.SetActive(true);
		}
	}

	/// <summary>
	/// Collecting before the countdown ends is a quick collection, charged the price computed on
	/// the last frame.
	/// </summary>
	public void OnGetItem()
	{
        if (mSlotItemInfo != null)
        {
            if (mIsComplete)
            {
                mIsQuickComplete = 0;
            }
            else
            {
                mIsQuickComplete = 1;
            }
            GetItemProc();
        }
    }

	public void OnSelectItem()
	{
		mUiShopPurificationMng.OnSelectItem(mSlotType);
	}
    
    void GetItemProc()
    {
        mUiShopPurificationMng.GetItemProc(mSlotItemInfo, mIsQuickComplete, mSlotType, mNeedGem);
    }
}
