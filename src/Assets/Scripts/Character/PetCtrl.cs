/*
 * Manages two pet objects, an attacker and a healer, that act in a repeating loop while a battle
 * with one monster lasts. ActivatePet and DeactivatePet show or hide a pet, and the Random
 * variants choose which one. BattleStart records the monster and starts a coroutine loop for each
 * active pet. BattleFinish stops the loops and tweens the attack pet back to its origin. Each loop
 * restarts itself and stores the newest handle, so the finish methods can stop it.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Spine;
using Spine.Unity;

public class PetCtrl : MonoBehaviour 
{
	public static string IDLE_ANIMATION = "Idle";
	public static string DIE_ANIMATION = "Die";
	public static string HEAL_ANIMATION = "Heal";
	public static string ATTACK_ANIMATION = "Attack1";

	public GameObject PetAttack;
	public GameObject PetHeal;
	public Transform PetAttackOriginPos;
	private SkeletonAnimation skeletonAnimationPA;
	private SkeletonAnimation skeletonAnimationPH;
	private bool mIsHealing;
	private bool mIsAttacking;
	private Coroutine mHealCoroutine;
	private Coroutine mAttackCoroutine;
	/// <summary>
	/// Instance id of the monster in the current battle; 0 means no battle.
	/// </summary>
	private int mMonInstanceId;
	private Vector3 mMonPos;
	private Vector3 mOffsetPos = new Vector3 (0f, 0.05f, 0f);
	private void OnEnable()
	{
		// Passing true finds the SkeletonAnimation even while the pet object is inactive.
		skeletonAnimationPA = PetAttack.GetComponentInChildren<SkeletonAnimation> (true);
		skeletonAnimationPH = PetHeal.GetComponentInChildren<SkeletonAnimation> (true);
		mMonInstanceId = 0;
	}

	private void Update () 
	{
		
	}

	public void ActivatePet(Constant.MonsterType monType)
	{
		if (monType == Constant.MonsterType.PetAttack) {
			// The activeSelf check avoids restarting the idle animation on a pet already shown.
			if (!PetAttack.activeSelf) {
				PetAttack.SetActive (true);
				skeletonAnimationPA.AnimationState.SetAnimation (0, IDLE_ANIMATION, true);
			}
		}
		if (monType == Constant.MonsterType.PetHeal) {
			if (!PetHeal.activeSelf) {
				PetHeal.SetActive (true);
				skeletonAnimationPH.AnimationState.SetAnimation (0, IDLE_ANIMATION, true);
			}
		}
	}
	public void DeactivatePet(Constant.MonsterType monType)
	{
		if (monType == Constant.MonsterType.PetAttack) {
			if (PetAttack.activeSelf) {
				PetAttack.SetActive (false);
			}
		}
		if (monType == Constant.MonsterType.PetHeal) {
			if (PetHeal.activeSelf) {
				PetHeal.SetActive (false);
			}
		}
	}

	public void ActivatePetRandom()
	{
		// With exactly one pet active, the other one is activated. With none, Random.Range(0, 2)
		// returns 0 or 1 to pick one. With both active, nothing changes.
		if (!PetAttack.activeSelf && PetHeal.activeSelf) {
			ActivatePet (Constant.MonsterType.PetAttack);
		}else if (PetAttack.activeSelf && !PetHeal.activeSelf) {
			ActivatePet (Constant.MonsterType.PetHeal);
		}else if (!PetAttack.activeSelf && !PetHeal.activeSelf) {
			int monType = Random.Range (0, 2);
			if (monType == 0)
				ActivatePet (Constant.MonsterType.PetHeal);
			else
				ActivatePet (Constant.MonsterType.PetAttack);
		}
	}
	public void DeactivatePetRandom()
	{
		// Mirrors ActivatePetRandom: it hides the only active pet, or a random one when both are
		// active.
		if (!PetAttack.activeSelf && PetHeal.activeSelf) {
			DeactivatePet (Constant.MonsterType.PetHeal);
		}else if (PetAttack.activeSelf && !PetHeal.activeSelf) {
			DeactivatePet (Constant.MonsterType.PetAttack);
		}else if (PetAttack.activeSelf && PetHeal.activeSelf) {
			int monType = Random.Range (0, 2);
			if (monType == 0)
				DeactivatePet (Constant.MonsterType.PetHeal);
			else
				DeactivatePet (Constant.MonsterType.PetAttack);
		}
	}

	public void BattleStart(int monInstanceId, Vector3 monsterPosition)
	{
		// Repeated calls for the same monster are ignored, so the loops are not restarted
		// mid-cycle.
		if (mMonInstanceId != monInstanceId) {

			mMonInstanceId = monInstanceId;
			mMonPos = monsterPosition;
			if (PetAttack.activeSelf) {
				mIsAttacking = true;
				attackStart ();
			}
			if (PetHeal.activeSelf) {
				mIsHealing = true;
				healStart ();
			}
		}
	}
	public void BattleFinish(int monInstanceId, bool force = false)
	{
		// force ends the battle whatever monster id is passed.
		if (mMonInstanceId == monInstanceId || force) {
			mMonInstanceId = 0;
			if (PetAttack.activeSelf) {
				PetAttack.transform.DOMove (this.PetAttackOriginPos.position, 0.5f);
				attackFinish ();
			}
			if (PetHeal.activeSelf) {
				healFinish ();
			}
		}
	}
	private void healStart()
	{
		// Stopping the previous loop first keeps only one heal loop running.
		if (mHealCoroutine != null)
			StopCoroutine (mHealCoroutine);
		mHealCoroutine = StartCoroutine (healing ());
	}
	private void healFinish()
	{
		mIsHealing = false;
		if (mHealCoroutine != null)
			StopCoroutine (mHealCoroutine);
		skeletonAnimationPH.AnimationState.SetAnimation (0, IDLE_ANIMATION, true);
	}
	private IEnumerator healing()
	{
		// Each cycle waits one second, heals the player, plays Heal once and returns to Idle when
		// that animation completes.
		yield return new WaitForSeconds (1.0f);
		StageMng.instance.Player.ActionByPet (Constant.MonsterType.PetHeal);
		var trackEntry = skeletonAnimationPH.AnimationState.SetAnimation (0, HEAL_ANIMATION, false);
		trackEntry.Complete +=  delegate {
			skeletonAnimationPH.AnimationState.SetAnimation (0, IDLE_ANIMATION, true);
		};
		// The next cycle runs as a new coroutine, and its handle is stored so healFinish stops the
		// current one.
		if (mIsHealing) {
			mHealCoroutine = StartCoroutine (healing ());
		}
	}

	private void attackStart()
	{
		if (mAttackCoroutine != null)
			StopCoroutine (mAttackCoroutine);
		mIsAttacking = true;
		mAttackCoroutine = StartCoroutine (attacking ());
	}
	private void attackFinish()
	{
		mIsAttacking = false;
		if (mAttackCoroutine != null)
			StopCoroutine (mAttackCoroutine);
		skeletonAnimationPA.AnimationState.SetAnimation (0, IDLE_ANIMATION, true);

	}
	/// <summary>
	/// One cycle waits 0.5 s, tweens to 0.05 above the monster over 0.5 s, waits 0.5 s, then
	/// attacks. mIsAttacking is checked after each wait, so a finish mid-cycle skips the rest.
	/// </summary>
	private IEnumerator attacking()
	{
		yield return new WaitForSeconds (0.5f);
		if (mIsAttacking) {
			PetAttack.transform.DOMove (mMonPos + mOffsetPos, 0.5f);
		}
		yield return new WaitForSeconds (0.5f);
		if (mIsAttacking) {
			StageMng.instance.Player.ActionByPet (Constant.MonsterType.PetAttack);

			var trackEntry = skeletonAnimationPA.AnimationState.SetAnimation (0, ATTACK_ANIMATION, false);
			trackEntry.Complete +=  delegate {
				skeletonAnimationPA.AnimationState.SetAnimation (0, IDLE_ANIMATION, true);
			};
			// The handle of the new cycle replaces the old one so attackFinish stops the running
			// loop.
			mAttackCoroutine = StartCoroutine (attacking ());
		}
	}
}
