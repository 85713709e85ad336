/*
 * Fills and shows a dialogue from its numeric id and passes the chosen answer to
 * UIMng.CloseDialogue.
 */
using UnityEngine;

public class UIDialogueMng : MonoBehaviour
{
	public UIMng mUiMng;

	public UILabel mTalkText;
	public UILabel mBtnYesText;
	public UILabel mBtnNoText;
	public GameObject mBtnYes;
	public GameObject mBtnNo;

	public void OnDialogueOpen(int dialogueId)
	{
		// The id picks the text key: 20005 reads Talk_20005. The button captions use fixed keys.
		mTalkText.text = Constant.LoadLanguageText("Talk_" + dialogueId.ToString());
		mBtnYesText.text = Constant.LoadLanguageText("Talk_answer_0_2");
		mBtnNoText.text = Constant.LoadLanguageText("Talk_answer_0_3");
		// Yes and No appear only for ids of 20000 and up; lower ids hide both.
		mBtnYes.SetActive(dialogueId >= 20000);
		mBtnNo.SetActive(dialogueId >= 20000);
		gameObject.SetActive(true);
	}

	public void OnYes()
	{
		mUiMng.CloseDialogue(Constant.DialogueAnswer.Yes);
	}

	public void OnNo()
	{
		mUiMng.CloseDialogue(Constant.DialogueAnswer.No);
	}

	public void OnCancel()
	{
		mUiMng.CloseDialogue(Constant.DialogueAnswer.Cancel);
	}
}
