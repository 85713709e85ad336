/*
 * Records up to four tile colliders that touch this sensor while it is enabled. Its spawn point
 * uses the count to decide whether there is room for a big monster.
 */
using UnityEngine;

public class MonPointSens : MonoBehaviour 
{
	private Collider2D[] mColliders;
	private int mIdx;
	private int mTileCount;

	private static string mTileName = "World";
	private void Awake()
	{
	}

	void OnEnable()
	{
		mTileCount = 0;
		mColliders = new Collider2D[4];
	}
	private void OnTriggerEnter2D(Collider2D col)
	{
		// Enum.Parse throws for a tag not in Constant.Tags, so any object whose name contains
		// "World" needs a tag that matches an enum name.
		if (mTileCount < 4 && col.gameObject.name.Contains (mTileName)) {
			switch ((Constant.Tags)System.Enum.Parse (typeof(Constant.Tags), col.tag, true)) {
			case Constant.Tags.Tile:
				mColliders [mTileCount] = col;
				mTileCount++;
				break;
			case Constant.Tags.Monster:
			case Constant.Tags.Stuff:
			case Constant.Tags.Block:
			case Constant.Tags.Unknown:
			case Constant.Tags.Map:
				break;
			}
		}
	}

	public bool IsAbleBig()
	{
		// The count is reset either way, but the colliders are kept on success so ResetTags can
		// still set their tags back to Tile.
		if (mTileCount == 4)
		{
			mTileCount = 0;
			return true;
		}
		else
		{
			mTileCount = 0;
			mColliders = new Collider2D[4];
			return false;
		}
	}

	public void ResetTags()
	{
		if (mColliders != null) {
			for (int i = 0; i < mColliders.Length; i++) {
				if (mColliders [i] != null)
					mColliders [i].gameObject.tag = Constant.Tags.Tile.ToString ();
			}
		}
	}
}
