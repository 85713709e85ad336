/*
 * Fills a character stat panel. On Start it first translates each caption label in place. It then
 * reads the player's option array from DataMng and writes each formatted value into the value
 * label paired with that caption. StatusInfoInit uses each caption's current text as the lookup
 * key for Constant.LoadLanguageText, so calling it a second time would feed the already-translated
 * text back in as the key. RefreshStatus only touches value labels and can be called again
 * whenever the player's options change.
 */
using UnityEngine;

public class UIInventoryStatusMng : MonoBehaviour
{
	public UILabel mAttack_name;

	public UILabel mAttack;

	public UILabel mDefence_name;

	public UILabel mDefence;

	public UILabel mStatus_1;

	public UILabel mStatus_val_1;

	public UILabel mStatus_2;

	public UILabel mStatus_val_2;

	public UILabel mStatus_3;

	public UILabel mStatus_val_3;

	public UILabel mStatus_4;

	public UILabel mStatus_val_4;

	public UILabel mStatus_5;

	public UILabel mStatus_val_5;

	public UILabel mStatus_6;

	public UILabel mStatus_val_6;

	public UILabel mStatus_7;

	public UILabel mStatus_val_7;

	public UILabel mStatus_8;

	public UILabel mStatus_val_8;

	public UILabel mStatus_9;

	public UILabel mStatus_val_9;

	public UILabel mStatus_10;

	public UILabel mStatus_val_10;

	public UILabel mStatus_11;

	public UILabel mStatus_val_11;

	public UILabel mStatus_12;

	public UILabel mStatus_val_12;

	public UILabel mStatus_13;

	public UILabel mStatus_val_13;

	public UILabel mStatus_14;

	public UILabel mStatus_val_14;

	public UILabel mStatus_15;

	public UILabel mStatus_val_15;

	public UILabel mStatus_16;

	public UILabel mStatus_val_16;

	public UILabel mStatus_17;

	public UILabel mStatus_val_17;

	public UILabel mStatus_18;

	public UILabel mStatus_val_18;

	public UILabel mStatus_19;

	public UILabel mStatus_val_19;

	public UILabel mStatus_20;

	public UILabel mStatus_val_20;

	/// <summary>
	/// Option values indexed by option id. Every read passes the same number as both the
	/// ConvertOptionValue id and the array index.
	/// </summary>
	private float[] mPlayerStatus;

	/// <summary>
	/// Releases every serialized label reference when the component is destroyed. mPlayerStatus is
	/// left as is.
	/// </summary>
	private void OnDestroy()
	{
		mAttack_name = null;
		mAttack = null;
		mDefence_name = null;
		mDefence = null;
		mStatus_1 = null;
		mStatus_val_1 = null;
		mStatus_2 = null;
		mStatus_val_2 = null;
		mStatus_3 = null;
		mStatus_val_3 = null;
		mStatus_4 = null;
		mStatus_val_4 = null;
		mStatus_5 = null;
		mStatus_val_5 = null;
		mStatus_6 = null;
		mStatus_val_6 = null;
		mStatus_7 = null;
		mStatus_val_7 = null;
		mStatus_8 = null;
		mStatus_val_8 = null;
		mStatus_9 = null;
		mStatus_val_9 = null;
		mStatus_10 = null;
		mStatus_val_10 = null;
		mStatus_11 = null;
		mStatus_val_11 = null;
		mStatus_12 = null;
		mStatus_val_12 = null;
		mStatus_13 = null;
		mStatus_val_13 = null;
		mStatus_14 = null;
		mStatus_val_14 = null;
		mStatus_15 = null;
		mStatus_val_15 = null;
		mStatus_16 = null;
		mStatus_val_16 = null;
		mStatus_17 = null;
		mStatus_val_17 = null;
		mStatus_18 = null;
		mStatus_val_18 = null;
		mStatus_19 = null;
		mStatus_val_19 = null;
		mStatus_20 = null;
		mStatus_val_20 = null;
	}

	/// <summary>
	/// Captions and values live in separate labels, so the two calls do not overwrite each other's
	/// text.
	/// </summary>
	private void Start()
	{
		StatusInfoInit();
		RefreshStatus();
	}

	/// <summary>
	/// Replaces each caption's text with the language text found for it. Value labels are not
	/// touched here.
	/// </summary>
	public void StatusInfoInit()
	{
		mAttack_name.text = Constant.LoadLanguageText(mAttack_name.text);
		mDefence_name.text = Constant.LoadLanguageText(mDefence_name.text);
		mStatus_1.text = Constant.LoadLanguageText(mStatus_1.text);
		mStatus_2.text = Constant.LoadLanguageText(mStatus_2.text);
		mStatus_3.text = Constant.LoadLanguageText(mStatus_3.text);
		mStatus_4.text = Constant.LoadLanguageText(mStatus_4.text);
		mStatus_5.text = Constant.LoadLanguageText(mStatus_5.text);
		mStatus_6.text = Constant.LoadLanguageText(mStatus_6.text);
		mStatus_7.text = Constant.LoadLanguageText(mStatus_7.text);
		mStatus_8.text = Constant.LoadLanguageText(mStatus_8.text);
		mStatus_9.text = Constant.LoadLanguageText(mStatus_9.text);
		mStatus_10.text = Constant.LoadLanguageText(mStatus_10.text);
		mStatus_11.text = Constant.LoadLanguageText(mStatus_11.text);
		mStatus_12.text = Constant.LoadLanguageText(mStatus_12.text);
		mStatus_13.text = Constant.LoadLanguageText(mStatus_13.text);
		mStatus_14.text = Constant.LoadLanguageText(mStatus_14.text);
		mStatus_15.text = Constant.LoadLanguageText(mStatus_15.text);
		mStatus_16.text = Constant.LoadLanguageText(mStatus_16.text);
		mStatus_17.text = Constant.LoadLanguageText(mStatus_17.text);
		mStatus_18.text = Constant.LoadLanguageText(mStatus_18.text);
		mStatus_19.text = Constant.LoadLanguageText(mStatus_19.text);
		mStatus_20.text = Constant.LoadLanguageText(mStatus_20.text);
	}

	/// <summary>
	/// Rebuilds every value label from a fresh copy of the options array. Label slots are not in
	/// index order: for example, slot 11 shows index 3 and slot 18 shows index 21. The highest
	/// index read is 22, so the array must hold at least 23 entries.
	/// </summary>
	public void RefreshStatus()
	{
		mPlayerStatus = DataMng.instance.GetPlayerOptions();
		mAttack.text = Constant.ConvertOptionValue(7, mPlayerStatus[7]);
		mDefence.text = Constant.ConvertOptionValue(15, mPlayerStatus[15]);
		// When both hands are in use, index 8 is doubled before formatting. A stored 5 is
		// formatted as 10.
		if (DataMng.instance.IsBothhand())
		{
			mStatus_val_1.text = Constant.ConvertOptionValue(8, mPlayerStatus[8] * 2f);
		}
		else
		{
			mStatus_val_1.text = Constant.ConvertOptionValue(8, mPlayerStatus[8]);
		}
		mStatus_val_2.text = Constant.ConvertOptionValue(9, mPlayerStatus[9]);
		mStatus_val_3.text = Constant.ConvertOptionValue(10, mPlayerStatus[10]);
		mStatus_val_4.text = Constant.ConvertOptionValue(11, mPlayerStatus[11]);
		mStatus_val_5.text = Constant.ConvertOptionValue(12, mPlayerStatus[12]);
		mStatus_val_6.text = Constant.ConvertOptionValue(13, mPlayerStatus[13]);
		mStatus_val_7.text = Constant.ConvertOptionValue(14, mPlayerStatus[14]);
		mStatus_val_9.text = Constant.ConvertOptionValue(16, mPlayerStatus[16]);
		mStatus_val_10.text = Constant.ConvertOptionValue(17, mPlayerStatus[17]);
		mStatus_val_11.text = Constant.ConvertOptionValue(3, mPlayerStatus[3]);
		mStatus_val_12.text = Constant.ConvertOptionValue(4, mPlayerStatus[4]);
		mStatus_val_13.text = Constant.ConvertOptionValue(18, mPlayerStatus[18]);
		mStatus_val_14.text = Constant.ConvertOptionValue(19, mPlayerStatus[19]);
		// Slots 15 and 20 are blanked instead of being bound to an option.
		mStatus_val_15.text = string.Empty;
		mStatus_val_16.text = Constant.ConvertOptionValue(5, mPlayerStatus[5]);
		mStatus_val_17.text = Constant.ConvertOptionValue(6, mPlayerStatus[6]);
		mStatus_val_18.text = Constant.ConvertOptionValue(21, mPlayerStatus[21]);
		mStatus_val_19.text = Constant.ConvertOptionValue(22, mPlayerStatus[22]);
		mStatus_val_20.text = string.Empty;
	}
}
