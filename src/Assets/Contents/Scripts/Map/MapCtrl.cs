/*
 * Drives the map's tiles as the player advances. InitMap collects the child Rigidbody2D
 * components, tags those whose object name contains "World" as tiles, and resets monster points,
 * obstacles and stuff points. After Awake registers with DataMng, each Ingame_Step notification
 * runs checkTiles. That method drops each unprocessed World tile lying more than 1.5 units above
 * the player, and otherwise asks the tile's monster and stuff points to spawn. InitMap must run
 * before steps arrive, since checkTiles returns early while the arrays are null.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Plugins.Options;

public class MapCtrl : MonoBehaviour, IObserver
{
	/// <summary>
	/// White with zero alpha, so DOColor fades sprites out without tinting them.
	/// </summary>
	public static Color HideColor = new Color (1f, 1f, 1f, 0f);
	public static Color ShowColor = new Color (1f, 1f, 1f, 1f);

	private Rigidbody2D[] mRigidbodyArr;
	private float[] mTilesPosY;
	/// <summary>
	/// Parallel to mRigidbodyArr by index; a true entry marks a tile already dropped, so its drop
	/// effects are not started again.
	/// </summary>
	private bool[]	mIsDropTileIdx;

	private void Awake()
	{
		DataMng.instance.AddObserver (this);
	}

	private void OnDestroy()
	{
		DataMng.instance.RemoveObserver (this);
	}

	public void InitMap()
	{
		mRigidbodyArr = gameObject.GetComponentsInChildren<Rigidbody2D>();
		mIsDropTileIdx = new bool[mRigidbodyArr.Length];
		for(int i = 0; i < mRigidbodyArr.Length; ++i)
		{
			if(mRigidbodyArr[i] != null)
				if (mRigidbodyArr [i].gameObject.name.Contains ("World"))
					mRigidbodyArr [i].gameObject.tag = Constant.Tags.Tile.ToString ();
		}

		MonPointCtrl[] lMonsterPointArr = gameObject.GetComponentsInChildren<MonPointCtrl> (true);
		foreach (MonPointCtrl iMon in lMonsterPointArr)
			iMon.Init ();

		StuffCtrl[] lStuffArr = gameObject.GetComponentsInChildren<StuffCtrl> ();
		foreach (StuffCtrl iStuff in lStuffArr)
			iStuff.InitObstacle ();

		StuffPointCtrl[] lStuffPointArr = gameObject.GetComponentsInChildren<StuffPointCtrl> (true);
		foreach (StuffPointCtrl iStufPoint in lStuffPointArr)
			iStufPoint.Reset ();
	}

	public void OnNotify(Constant.DataEvent e)
	{
		switch (e)
		{
		case Constant.DataEvent.Ingame_Step :
			checkTiles ();
			break;
		}
	}

	private void checkTiles ()
	{
		if (!gameObject.activeSelf)
			return;

		if (mRigidbodyArr == null)
			return;

		LightLoopCtrl lightCtrl;
		MonPointCtrl monPoint;
		StuffPointCtrl stuffPoint;

		for(int i = 0; i < mRigidbodyArr.Length; ++i)
		{
			if (mRigidbodyArr [i] != null)
			{
				if (!mIsDropTileIdx [i] && mRigidbodyArr [i].gameObject.name.Contains ("World"))
				{
					// Example: with the player at y = 3, a tile at y = 4.6 drops, while one at y =
					// 4.4 takes the spawn branch.
					if (mRigidbodyArr [i].transform.position.y > StageMng.instance.Player.transform.position.y + 1.5f)
					{
						// Set before the effects start so later steps skip this tile while its
						// tweens are still running.
						mIsDropTileIdx [i] = true;

						lightCtrl = mRigidbodyArr [i].GetComponentInChildren<LightLoopCtrl> ();
						if (lightCtrl != null)
							lightCtrl.TurnOff (true);

						ParticleSystem[] fxArr = mRigidbodyArr [i].GetComponentsInChildren<ParticleSystem> ();
						foreach (ParticleSystem iFx in fxArr)
							iFx.gameObject.SetActive (false);

						SpriteRenderer[] spRendArr = mRigidbodyArr [i].GetComponentsInChildren<SpriteRenderer> ();
						foreach (SpriteRenderer iSprite in spRendArr) {
							// A very low sorting order draws the fading tile behind other sprites.
							iSprite.sortingOrder = -1000000;
							if (iSprite.gameObject.name.Contains ("Ground"))
								iSprite.DOColor (HideColor, 2f);
							else
								iSprite.DOColor (HideColor, 0.5f);
						}

						Sequence seq = DOTween.Sequence ();
						seq.Append (mRigidbodyArr[i].transform.DOShakePosition (0.5f, new Vector3 (0.05f, 0.05f, 0f), 10, 90, false, true));
						// The target y is read when this line runs, before the shake plays, so the
						// tile sinks 0.8 units from its pre-shake height over 0.8 s.
						seq.Append (mRigidbodyArr [i].transform.DOMoveY (mRigidbodyArr [i].transform.position.y - 0.8f, 0.8f));

						MonCtrl[] monCtrlArr = mRigidbodyArr [i].GetComponentsInChildren<MonCtrl> ();
						foreach (MonCtrl iMon in monCtrlArr)
						{
							if (iMon != null)
								iMon.Fade (-1, 5);
						}

						StuffCtrl[] stuffCtrlArr = mRigidbodyArr [i].GetComponentsInChildren<StuffCtrl> ();
						foreach (StuffCtrl iStuff in stuffCtrlArr)
						{
							if (iStuff != null)
								iStuff.Fade (-1, 5);
						}
					}
					else
					{
						// A tile that has not dropped is revisited on every step, so these spawn
						// calls can repeat for the same tile.
						monPoint = mRigidbodyArr [i].GetComponentInChildren<MonPointCtrl> (true);
						if (monPoint != null)
							StartCoroutine (monPoint.ActivateMonsterPoint ());

						stuffPoint = mRigidbodyArr [i].GetComponentInChildren<StuffPointCtrl> (true);
						if (stuffPoint != null)
							stuffPoint.SpawnStuff ();
					}
				}
			}
		}
	}
}
