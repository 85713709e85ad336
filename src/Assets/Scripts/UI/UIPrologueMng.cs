/*
 * Plays a timed prologue: it types a localized text into a label one character at a time, then
 * hides itself and starts the tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI 인트로(테스트)
/// </summary>
public class UIPrologueMng : MonoBehaviour {
	public UIMng mUiMng;
	public GameObject mTextArea;
	public UILabel mPrologueText;
	private bool mIsText;
	private string mPrologueTextString;
	private int mTextSubStringIndex;

	/// <summary> 초기 설정 </summary>
	private void Start() {
		mPrologueText.text = string.Empty;
		mPrologueTextString = Constant.LoadLanguageText("Prologue_1");
		mTextSubStringIndex = 1;
		mIsText = true;
		// Typing starts at 3 s and the prologue closes at 16.2 s whether or not the text is
		// finished. That leaves 13.2 s, about 82 steps of 0.16 s.
		Invoke("ShowPrologue", 3f);
		Invoke("ClosePrologue", 16.2f);
	}

	/// <summary> 텍스트 타이핑 효과 </summary>
	private IEnumerator TypingText() {
		yield return new WaitForSeconds(0.16f);
		if(mIsText) {
			// Each step shows one more character. For a 3-character text the label shows 1, 2,
			// then 3 characters, and index 4 then exceeds the length and stops the loop.
			mPrologueText.text = mPrologueTextString.Substring(0, mTextSubStringIndex);
			mTextSubStringIndex++;
			if(mPrologueTextString.Length < mTextSubStringIndex) {
				mIsText = false;
			}

			StartCoroutine(TypingText());
		}
	}

	/// <summary> 프롤로그 보여주기 </summary>
	public void ShowPrologue() {
		StartCoroutine(TypingText());
	}

	/// <summary> 프롤로그 닫기 </summary>
	private void ClosePrologue() {
		this.gameObject.SetActive(false);
		StageMng.instance.TutorialStart();
	}
}
