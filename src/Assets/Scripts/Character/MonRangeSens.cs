using UnityEngine;
using System.Collections;

public class MonRangeSens : MonoBehaviour 
{
	private bool mIsDetect;
	private void OnTriggerEnter2D(Collider2D col)
	{
		// Parsing ignores case and throws for a tag that isn't a Constant.Tags name.
		Constant.Tags tagValue = (Constant.Tags)System.Enum.Parse (typeof(Constant.Tags), col.tag, true);
		switch (tagValue)
		{
		case Constant.Tags.Player:

			StopCoroutine (WaitingTrigger ());
			mIsDetect = true;
			GetComponentInParent<MonCtrl> ().UpdateAggro (true);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// bug fix. 캐릭터가 돌을 집어버리면 범위에서 벗어나도 트리거가 안옴; 그레서 성능이슈로 돌말고는 쓰면 안되겠다.
	/// </summary>
	/// <returns>The trigger.</returns>
	public IEnumerator WaitingTrigger(){
		// Clears the flag and waits 0.01 s. If no Player trigger arrives in that time, aggro is
		// dropped.
		mIsDetect = false;
		yield return new WaitForSeconds (0.01f);
		if (mIsDetect == false) {
			GetComponentInParent<MonCtrl> ().UpdateAggro (false);
		}
	}
}
