/*
 * Fills the item-completion result: a gold label and ten material slots, where slot i is child i
 * of mItemTable. A slot shows the matching player equipment with the result's count, or is hidden
 * when empty.
 */
using UnityEngine;

public class UIInGameItemCompleteMng : MonoBehaviour
{
	public UILabel mGetGoldText;
	public Transform mItemTable;

	public void OnRefreshItemInfo()
	{
		GameItemCompleteResult info = UserdataContainer.instance.GameCompleteItemInfo;
		// The ten numbered fields become arrays so slot i pairs with child i; mItemTable needs at
		// least ten children.
		int[] invenNo = { info.material_inven_no_1, info.material_inven_no_2, info.material_inven_no_3, info.material_inven_no_4, info.material_inven_no_5,
			info.material_inven_no_6, info.material_inven_no_7, info.material_inven_no_8, info.material_inven_no_9, info.material_inven_no_10 };
		int[] itemCount = { info.material_item_count_1, info.material_item_count_2, info.material_item_count_3, info.material_item_count_4, info.material_item_count_5,
			info.material_item_count_6, info.material_item_count_7, info.material_item_count_8, info.material_item_count_9, info.material_item_count_10 };

		mGetGoldText.text = info.get_gold.ToString();
		for (int i = 0; i < invenNo.Length; i++)
		{
			UIItemCardMng itemCard = mItemTable.GetChild(i).GetComponent<UIItemCardMng>();
			if (invenNo[i] > 0)
			{
				// An inventory number of zero or less marks an empty slot. The shown count is set
				// on the object DeepCopy returns, not on the PlayerEquipment entry.
				Equipment itemInfo = UserdataContainer.instance.PlayerEquipment[invenNo[i]].DeepCopy();
				itemInfo.item_count = itemCount[i];
				itemCard.SetItemCardInfo(itemInfo, Constant.EquipState.Temp);
				itemCard.gameObject.SetActive(true);
			}
			else
			{
				itemCard.gameObject.SetActive(false);
			}
		}
	}
}
