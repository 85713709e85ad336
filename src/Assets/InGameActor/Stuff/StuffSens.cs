/*
 * Turns a one-shot trigger into a spawn. The first contact while active with a Tile-tagged
 * collider takes an object from a pool, places it at that collider's centre, parents it to the
 * tile and then switches this sensor off. SetIsMonster, called beforehand, picks between a random
 * Stand-type monster and a Trap stuff.
 */
using UnityEngine;

public class StuffSens : MonoBehaviour
{
	private bool mIsMonster;
	private static Quaternion mZeroQuar = new Quaternion ();

	public void SetIsMonster(bool isMonster)
	{
		mIsMonster = isMonster;
	}

	private void OnTriggerEnter2D(Collider2D col)
	{
		// The tag is parsed case-insensitively into Constant.Tags. Enum.Parse throws on a tag with
		// no matching member, so any collider this can touch needs a tag listed there.
		if (!gameObject.activeSelf || (Constant.Tags)System.Enum.Parse (typeof(Constant.Tags), col.tag, true) != Constant.Tags.Tile)
			return;

		GameObject obj;
		Vector2 pos = (Vector2)col.transform.position + col.offset;

		if (mIsMonster)
		{
			int monId = StageMng.instance.GetRandomMonId ();
			// Rows are indexed by monster type minus one and columns by the id's offset from
			// MonsterMinId; for example, monId 105 with MonsterMinId 100 takes entry 5.
			StageMng.instance.MonsterPools [(int)Constant.MonsterType.Stand - 1] [monId - StageMng.instance.MonsterMinId].TryGetNextObject (pos, mZeroQuar, out obj);
			obj.transform.parent = col.transform;

			MonCtrl monCtrl = obj.GetComponent<MonCtrl> ();
			monCtrl.Init (monId, Constant.MonsterType.Stand, false, false);
			// Passes 1 when the spawn point lies right of the owning StuffCtrl, else 0.
			monCtrl.SummonFromTrap (pos.x > GetComponentInParent<StuffCtrl> ().transform.position.x ? 1 : 0);
		}
		else
		{
			StageMng.instance.StuffPools [(int)Constant.StuffType.Trap].TryGetNextObject (pos, mZeroQuar, out obj);
			obj.transform.parent = col.transform;
			obj.GetComponent<StuffCtrl> ().Init ((int)Constant.StuffType.Trap);
		}

		gameObject.SetActive (false);
	}
}
