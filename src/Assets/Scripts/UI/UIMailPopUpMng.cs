/*
 * Runs the mail popup list. It copies the values of UserdataContainer.instance.UserMessageInfo
 * into a list, builds a pool of row objects under a UIWrapContent, and assigns messages to rows by
 * index. Start runs refresh, build and fill in that order, so the pool exists before
 * MailListRefresh walks it. Claiming mail goes through OnGetMessage, which sends a server request.
 * OnMessageGetComplete then removes the claimed entries from the shared dictionary and redraws.
 * mGetMessageNo carries which message was claimed, or 0 for claim-all, between those two calls.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UIMailPopUpMng : MonoBehaviour {
    
    public UIMainLobbyMng mUiMainLobbyMng;

    public GameObject mMailItem;
    public UIScrollView mMailScrollView;
    public UIWrapContent mMailWarpContent;
    public GameObject mEmptyImg;
    

    /// <summary>
    /// Row pool filled by MailListInit; each call adds mItemDefaultRowCount more rows.
    /// </summary>
    private List<GameObject> mMailItemList = new List<GameObject>();

    /// <summary>
    /// A copy of the dictionary's values, rebuilt on every MailDBRefresh; its order follows the
    /// dictionary's enumeration.
    /// </summary>
    private List<MessageListInfo> mPlayerMailDB = new List<MessageListInfo>();
    
    private int mItemDefaultRowCount = 5;
    private int mItemNowRowCount = 0;

    /// <summary>
    /// 0 means claim-all. Written by OnGetMessage and read by OnMessageGetComplete, so it must
    /// survive until the server reply is handled.
    /// </summary>
    private int mGetMessageNo =0;

    /// <summary>
    /// Cached count read by EmptyImgAppear and returned by GetMailCount.
    /// </summary>
    private int mMailCount = 0;

    void Start()
    {

        // MailDBRefresh runs before MailListInit so minIndex is computed from real data.
        // MailListInit must precede MailListRefresh, or the pool is empty and the refresh does
        // nothing.
        MailDBRefresh();

        MailListInit();

        MailListRefresh();
        
        EmptyImgAppear();

    }

    /// <summary>
    /// Replaces the list with a fresh copy of the shared dictionary and updates the empty image to
    /// match the new count.
    /// </summary>
    private void MailDBRefresh()
    {
        if(mPlayerMailDB.Count > 0)
        {
            mPlayerMailDB.Clear();
        }

        mPlayerMailDB = UserdataContainer.instance.UserMessageInfo.Values.ToList();
        mMailCount = mPlayerMailDB.Count();
        EmptyImgAppear();
    }

    /// <summary>
    /// Rows past the message count are cleared and hidden. When there are more messages than rows,
    /// the later ones are reached through SetMailItems as the wrap content recycles rows.
    /// </summary>
    public void MailListRefresh()
    {
        MailDBRefresh();

        if (mMailItemList != null && mMailItemList.Count > 0)
        {
            for (int i = 0; i < mMailItemList.Count; i++)
            {
                UIMailItemMng itemMng = mMailItemList[i].GetComponent<UIMailItemMng>();

                if (i < mPlayerMailDB.Count)
                {
                    itemMng.SetMailInfo(mPlayerMailDB[i]);
                    itemMng.gameObject.SetActive(true);
                }
                else
                {
                    itemMng.SetMailInfo(null);
                    itemMng.gameObject.SetActive(false);
                }                
            }

            // minIndex is negative: with 7 messages it becomes -6 while maxIndex stays 0, so real
            // indices run from 0 down to -6.
            mMailWarpContent.minIndex = (mPlayerMailDB.Count - 1) * -1;

            // Stacks the rows 150 units apart downward, e.g. child 2 goes to y = -300, before the
            // scroll view resets and the wrap content repositions them.
            for (int i = 0; i < mMailWarpContent.transform.childCount; i++)
            {
                mMailWarpContent.transform.GetChild(i).transform.localPosition = new Vector3(0, 0 - i * 150, 0);
            }

            mMailScrollView.ResetPosition(); 
            mMailWarpContent.WrapContent(true);
        }
    }

    /// <summary>
    /// Builds the row pool and hooks the wrap content's item callback.
    /// </summary>
    public void MailListInit()
    {
        GameObject temp_go = null;
        Transform temp_tr = mMailWarpContent.transform;
        GameObject temp_rowGo = null;
        Transform temp_rowTr1 = null;

        int tempRowCount = mItemDefaultRowCount;
        
        // Registered before the rows exist, so every wrap update from here on goes through
        // SetMailItems.
        mMailWarpContent.onInitializeItem = SetMailItems;
        mItemNowRowCount = tempRowCount;
       
        for (int j = 0; j < tempRowCount; ++j)
        {
            temp_rowGo = Instantiate(mMailItem) as GameObject;
            temp_rowGo.name = string.Format("{0}_{1}", temp_rowGo.name, j);
            // Back reference that GetMessage on each row uses to reach this popup.
            temp_rowGo.GetComponent<UIMailItemMng>().mUiMailPopUpMng = this;
            temp_rowTr1 = temp_rowGo.transform;
            // Parenting under the wrap content lets it position and recycle these rows.
            temp_rowTr1.parent = mMailWarpContent.transform;
            temp_rowTr1.localPosition = Vector3.zero;
            temp_rowTr1.localRotation = Quaternion.identity;
            temp_rowTr1.localScale = Vector3.one;
            // Each new row starts empty and hidden until MailListRefresh assigns data.
            temp_rowGo.GetComponent<UIMailItemMng>().SetMailInfo(null);

            temp_rowGo.SetActive(false);

            mMailItemList.Add(temp_rowGo);

        }

        mMailWarpContent.minIndex = (mPlayerMailDB.Count - 1) * -1;
        mMailWarpContent.maxIndex = 0;

        // Sorting by name keeps creation order because the suffixes are "_0" to "_4".
        mMailWarpContent.SortAlphabetically();
        mMailWarpContent.WrapContent(false);
    }

    //물건 정보 갱신.
    private void SetMailItems(GameObject itemObj, int wrapIndex, int realIndex)
    {
        // realIndex arrives as 0 or negative because of the minIndex/maxIndex range set above, so
        // Abs maps -3 to list position 3.
        int tempRealIndex = Mathf.Abs(realIndex);

        Debug.Log(itemObj.name + " " + wrapIndex + " " + realIndex);
        // With no messages the callback changes nothing.
        if (mPlayerMailDB.Count > 0)
        {
            UIMailItemMng tempItem = itemObj.GetComponent<UIMailItemMng>();

            if (tempRealIndex < mPlayerMailDB.Count)
            {
                // The row is looked up in the pool by wrapIndex.
                mMailItemList[wrapIndex].GetComponent<UIMailItemMng>().SetMailInfo(mPlayerMailDB[tempRealIndex]);
            }
            else
            {
                mMailItemList[wrapIndex].GetComponent<UIMailItemMng>().SetMailInfo(null);
            }

        }
    }

    /// <summary>
    /// Sends one claim-all request, and only when at least one message has quick_get_flag 1;
    /// otherwise nothing is sent.
    /// </summary>
    public void OnGetAllMessage()
    {
        bool temp_Check_Flag = false;

        if (mPlayerMailDB.Count > 0)
        {
            for (int i = 0; i < mPlayerMailDB.Count; i ++)
            {
                if (mPlayerMailDB[i].quick_get_flag == 1)
                {
                    temp_Check_Flag = true;
                    break;
                }
            }

            if (temp_Check_Flag)
            {
                OnGetMessage(0);
            }
            
        }        
    }

    /// <summary>
    /// messageNo 0 is sent with quick_get_flag 1 to claim all; any other number claims that single
    /// message with flag 0. The loading screen is shown before the request goes out.
    /// </summary>
    public void OnGetMessage(int messageNo)
    {
        WWWForm GetMessage = new WWWForm();
        mGetMessageNo = messageNo;

        GetMessage.AddField("message_no", mGetMessageNo);

        if (mGetMessageNo == 0)
        {
            GetMessage.AddField("quick_get_flag", 1);
        }
        else
        {
            GetMessage.AddField("quick_get_flag", 0);
        }
        
        mUiMainLobbyMng.mUiMng.OnLoading(Constant.LodingMode.ServerConnect , true);

        NetworkMng.instance.OnServerRequest(Constant.ServerRequestType.UserMessageGet, GetMessage);
    }
    
    /// <summary>
    /// Claim-all removes every entry whose quick_get_flag is 1, the same test OnGetAllMessage used,
    /// so item mails with flag 0 stay. Otherwise only the stored message number is removed. Removal
    /// walks the copied list, not the dictionary being changed.
    /// </summary>
    public void OnMessageGetComplete()
    {
        if (mGetMessageNo == 0)
        {
            for (int i = 0; i < mPlayerMailDB.Count; i ++)
            {
                if (mPlayerMailDB[i].quick_get_flag == 1)
                {
                    UserdataContainer.instance.UserMessageInfo.Remove(mPlayerMailDB[i].message_no);
                }
            }            
        }
        else
        {
            UserdataContainer.instance.UserMessageInfo.Remove(mGetMessageNo);
        }

        // Rebuilds the list and rows from the dictionary after removal.
        MailListRefresh();
    }



    /// <summary>
    /// Refreshes from the shared dictionary first, so the count is current even if this popup has
    /// never been opened.
    /// </summary>
    public int GetMailCount()
    {
        MailDBRefresh();
        return mMailCount;
    }

    /// <summary>
    /// A count of 0 shows the empty image; any positive count hides it.
    /// </summary>
    public void EmptyImgAppear()
    {
        if (mMailCount < 1)
        {
            mEmptyImg.SetActive(true);
        }
        else
        {
            mEmptyImg.SetActive(false);
        }
    }

}
