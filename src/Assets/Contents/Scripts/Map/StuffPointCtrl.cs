/*
 * Spawns one pooled stuff object at its parent when the player comes within 3.7 units across and 7
 * units up or down, then hides itself until Reset re-arms it.
 */
using UnityEngine;

public class StuffPointCtrl : MonoBehaviour
{
	public Constant.StuffType StuffType;

	private bool mIsSpawn;
	private static Quaternion mZeroQuar = new Quaternion ();
	private static Constant.StuffEx[] mChests = { Constant.StuffEx.ChestWood, Constant.StuffEx.ChestStone, Constant.StuffEx.ChestGold };

	public void Reset()
	{
		mIsSpawn = false;
		gameObject.SetActive (true);
	}

	public void SpawnStuff()
	{
		if (mIsSpawn)
			return;
		if (Mathf.Abs (transform.parent.position.x - StageMng.instance.Player.transform.position.x) > 3.7f)
			return;
		if (Mathf.Abs (transform.parent.position.y - StageMng.instance.Player.transform.position.y) > 7.0f)
			return;
		mIsSpawn = true;

		int stuffId = (int)StuffType;
		if (StuffType == Constant.StuffType.TreasureChest)
			stuffId = (int)mChests [Random.Range (0, mChests.Length)];

		GameObject obj;
		(StuffType < Constant.StuffType.MarbleHP ? StageMng.instance.StuffPools [(int)StuffType] : StageMng.instance.ExStuffPools [Mathf.Max (0, StuffType - Constant.StuffType.MarbleMP)]).TryGetNextObject ((Vector2)transform.parent.position + transform.parent.GetComponent<Collider2D> ().offset, mZeroQuar, out obj);
		obj.transform.parent = transform.parent;
		obj.GetComponent<StuffCtrl> ().Init (stuffId);

		gameObject.SetActive (false);
	}
}
