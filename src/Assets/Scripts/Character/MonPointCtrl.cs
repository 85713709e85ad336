/*
 * Spawns one pooled monster at this spawn point once the player is near. Init resets the flags and
 * starts ActivateMonsterPoint. That coroutine checks the distance, briefly enables the child
 * MonPointSens to learn whether the tiles around allow a big monster, and then calls spawnMonster.
 * spawnMonster picks the type and pool, places and initialises the monster, attaches an effect to
 * big ones, and deactivates the point.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class MonPointCtrl : MonoBehaviour 
{
	public Constant.MonsterType MonsterType;

	private Constant.MonsterType mSpawnMonsterType;
	private bool mAbleBig;
	private bool mIsSpawn;
	private bool mIsStageBoss;
	private bool mIsStageLastMap;
	private MonPointSens mMonPointSens;
	private GameObject mResultObj;
	private float mBigPoten = 0.2f;
	private static Quaternion mZeroQuar = new Quaternion ();
	private void Start()
	{
	}

	public void Init()
	{
		GetComponentInChildren<SpriteRenderer>().enabled = false;
		// Passing true finds the sensor even while its object is inactive, which it stays until
		// ActivateMonsterPoint enables it.
		mMonPointSens = GetComponentInChildren<MonPointSens> (true);
		mAbleBig = false;
		mIsSpawn = false;
		mIsStageBoss = false;
		mIsStageLastMap = false;
		mIsSpawn = false;
		StartCoroutine (ActivateMonsterPoint());

	}

	public IEnumerator ActivateMonsterPoint()
	{
		//last map
		if (!DataMng.instance.GetTutorial ())
		{
			// Outside the tutorial, the point counts as on the last map when character 6 of its
			// grandparent's name is '3'. There, a StandBig point becomes the stage boss.
			if (this.transform.parent.parent.gameObject.name [6] == '3')
			{
				mIsStageLastMap = true;
				if (MonsterType.Equals(Constant.MonsterType.StandBig))
					mIsStageBoss = true;
				else
					mIsStageBoss = false;
			}
		}

		// A point more than 3.7 units away horizontally or 7 units vertically from the player ends
		// this call without spawning.
		if (Mathf.Abs (this.transform.parent.transform.position.x - StageMng.instance.Player.transform.position.x) > 3.7f)
			yield break;
		else if (Mathf.Abs (this.transform.parent.transform.position.y - StageMng.instance.Player.transform.position.y) > 7.0f)
			yield break;
		mMonPointSens.gameObject.SetActive (true);
	
		// The random wait of 0.2 to 0.6 seconds lets the sensor collect trigger contacts before
		// IsAbleBig is read.
		float waitSec = Random.Range (0.2f, 0.6f);
		yield return new WaitForSeconds (waitSec);

		// Guards against a second spawn if the coroutine was started again during the wait.
		if (mIsSpawn)
			yield break;
		mIsSpawn = true;

		if (mMonPointSens.IsAbleBig())
			mAbleBig = true;
		else
			mAbleBig = false;
		mMonPointSens.gameObject.SetActive (false);
		spawnMonster ();
	}
	private void spawnMonster()
	{
		//wordmap TYPE is deprecated
		if (MonsterType == Constant.MonsterType.PetAttack || MonsterType == Constant.MonsterType.PetHeal || MonsterType == Constant.MonsterType.Escape) {
			MonsterType = Constant.MonsterType.Stand;
		}
		// Pool entries are indexed by monId minus MonsterMinId; for example, monId 12 with a
		// minimum of 10 uses entry 2.
		int monId = StageMng.instance.GetRandomMonId ();
		int order = monId - StageMng.instance.MonsterMinId;
		mSpawnMonsterType = Constant.MonsterType.None;
		if (MonsterType == Constant.MonsterType.Stand) {
			// A big monster needs all three: the sensor's four tiles, a random roll below the
			// stage's big chance, and a stage that is not a dungeon.
			if (mAbleBig && (Random.Range (0.0f, 1.0f) < StageMng.instance.GetBigMonPoten ()) && ! StageMng.instance.IsDungeonStage ())
				mSpawnMonsterType = Constant.MonsterType.StandBig;
			else
				mSpawnMonsterType = Constant.MonsterType.Stand;
		} 
		else if (MonsterType == Constant.MonsterType.StandBig) {
			if (mAbleBig)
				mSpawnMonsterType = Constant.MonsterType.StandBig;
			else
				mSpawnMonsterType = Constant.MonsterType.Stand;
		}
		else if (MonsterType == Constant.MonsterType.Boss) {
			mSpawnMonsterType = Constant.MonsterType.Boss;
			// A boss uses the stage number as its id and the first pool entry.
			monId = StageMng.instance.GetStageNum ();
			order = 0;
		}

		// On the last map this overrides every earlier choice, including Boss: the stage boss
		// spawns big and all others normal.
		if (mIsStageLastMap) {
			if (mIsStageBoss) {
				mSpawnMonsterType = Constant.MonsterType.StandBig;

			} else {
				mSpawnMonsterType = Constant.MonsterType.Stand;
			}
		}

		// The spawn position is the parent's position plus its Collider2D offset.
		Vector2 monsterPos = (Vector2)this.transform.parent.transform.position +
			this.transform.parent.GetComponent<Collider2D> ().offset;

		// Pool lists are indexed by the spawn type's enum value minus one.
		StageMng.instance.MonsterPools [((int)mSpawnMonsterType) - 1] [order].TryGetNextObject
			(monsterPos, mZeroQuar, out mResultObj);
		
		mResultObj.transform.parent = this.transform.parent;
		mResultObj.GetComponent<MonCtrl> ().Init (monId, mSpawnMonsterType, true, mIsStageBoss);
		if (mSpawnMonsterType.Equals (Constant.MonsterType.StandBig)) {
			GameObject resultObj;
			if (mIsStageBoss)
				StageMng.instance.EffectPools [(int)Constant.EffectType.BigMonsterBoss].TryGetNextObject
			(monsterPos, mZeroQuar, out resultObj);
			else
				StageMng.instance.EffectPools [(int)Constant.EffectType.BigMonster].TryGetNextObject
				(monsterPos, mZeroQuar, out resultObj);
			// The effect is parented to the monster so it moves with it.
			resultObj.transform.parent = mResultObj.transform;
			ParticleSystem[] ps = resultObj.GetComponentsInChildren<ParticleSystem> (true);
			foreach (ParticleSystem p in ps)
				p.gameObject.SetActive (true);

		}
			
		// Deactivating the point stops it from spawning again until it is re-enabled.
		this.gameObject.SetActive (false);
	}
}
