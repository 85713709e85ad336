/*
 * Shows a yes/no prompt with localised texts and rebinds each button on every enable; clearing
 * onClick before adding keeps handlers from stacking. Both answers hide the prompt and call
 * DataMng.SetIsReputation(true), and yes first opens a URL.
 */
using UnityEngine;

public class UIReputationMng : MonoBehaviour {
	public UIButton YesBtn;
	public UIButton NoBtn;
	public UILabel RepuTitle;
	public UILabel RepuContent;

	void OnEnable () {
		YesBtn.GetComponentInChildren<UILabel>().text = Constant.LoadLanguageText("Reputation_Yes");
		NoBtn.GetComponentInChildren<UILabel>().text = Constant.LoadLanguageText("Reputation_No");
		RepuTitle.text = Constant.LoadLanguageText("Reputation_Title");
		RepuContent.text = Constant.LoadLanguageText("Reputation_Content");

		YesBtn.onClick.Clear();
		YesBtn.onClick.Add(new EventDelegate(OnYesClick));
		NoBtn.onClick.Clear();
		NoBtn.onClick.Add(new EventDelegate(OnNoClick));
	}
	
    public void OnYesClick()
    {
        Application.OpenURL("market://details?id=com.example.dungeongame");
        gameObject.SetActive (false);
        DataMng.instance.SetIsReputation (true);
    }

	public void OnNoClick()
	{
		gameObject.SetActive (false);
		DataMng.instance.SetIsReputation (true);
	}
}
