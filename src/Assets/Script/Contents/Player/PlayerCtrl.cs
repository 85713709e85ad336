/*
 * Drives the player character on a stage where every move goes left or right onto a neighbouring
 * cell. Sensors fill the per-direction Situation slots with what lies in each cell. Key presses or
 * the autoplay coroutine call tryWalk, which walks, attacks, uses an item, requests an interaction
 * or just turns, depending on the tag in the chosen slot. Spine animation is driven through
 * changeState, and Spine events from those animations (Hit, backstepstart, ghost toggles) apply
 * skill and attack effects at the right frame. HP, MP and battle state live in DataMng and are
 * changed through hurtReaction and useMp. mMoveLock, mForceLock and mSkillLock together decide
 * when input is accepted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using Spine.Unity.Modules;
using Spine;
using DG.Tweening;

public class PlayerCtrl : MonoBehaviour, IObserver, IAction{
	public Transform VTrans;
	public float ReturnIdleSpeed;
	public Transform[] BuffTransArr;
	public GameObject HUDprefab;
	public Transform HUDtarget;
	public Transform EFtarget;
	private HUDText mText;
	private Color mHurtColor;
	private float mNuffDmg;
	private float mNuffSpeed;
	/// <summary>
	/// Current neighbour cells, indexed by (int)Constant.Direction; sensors fill them through
	/// UpdateSituation and they are cleared on every arrival.
	/// </summary>
	private Situation[] situArr = new Situation[2]{new Situation(), new Situation()};
	private Situation[] backSituArr = new Situation[2]{new Situation(), new Situation()};
	/// <summary>
	/// Indexed first by distance-2, so UpdateDistSituation only accepts distances 2 and 3, then by
	/// direction.
	/// </summary>
	private Situation[][] distSituArr = new Situation[2][]{new Situation[]{new Situation(), new Situation()}, new Situation[]{new Situation(), new Situation()}};
	private Color mNormalColor = new Color(1, 0, 0, 1);
	private Color mMagicColor = new Color(0, 0, 1, 1);
	private readonly Vector3 HPBAR_OFFSET = new Vector3(0, -0.2f, 0);
	private readonly Vector3 HEIGHT_OFFSET = new Vector3(0, -0.08f, 0);
	/// <summary>
	/// Only z is used; it is added to body move targets so the player stays at the depth of the
	/// current stage.
	/// </summary>
	private Vector3 currentZPos = new Vector3(0, 0, 0);
	private const float BATTLE_OFFSET = 0.15f;
	private const float DOUBLE_TAB_TIME = 0.18f;

	/// <summary>
	/// Tween durations in seconds. The sensor tweens are shorter than the body tweens, so the
	/// sensors reach the new cell and re-register before the body finishes moving.
	/// </summary>
	private const float WALK_SPEED = 0.45f;
	private const float WALK_SENSOR_SPEED = 0.35f;
	private const float DASH_SPEED = 0.30f;
	private const float DASH_SENSOR_SPEED = 0.20f;

	// CONSTANTS
	public const int SKILL_MANA = 50;
	public const float DEFALT_ATKANIM_SPEED = 1.4f;

	// CONDITIONS
	private bool mGameclear;
	/// <summary>
	/// Direction slot (index into situArr) of the current input; also read by DoLook and the walk
	/// tweens.
	/// </summary>
	private int mDirectIdx;
	/// <summary>
	/// Snapshot of mDirectIdx taken when an attack starts; sendAttack hits this side even if input
	/// changes mid-swing.
	/// </summary>
	private int mAttackDirectIdx;
	private bool mMoveLock;
	private bool mForceLock;

	private bool mIgnoreDmg;
	private bool mIsSkillEvade;
	/// <summary>
	/// One flag per toggle buff; a skill's enum value minus 6 is its slot, and values below 6 have
	/// no slot.
	/// </summary>
	private bool[] mIsSkillBuff;
	private Coroutine mBuffEffectCoroutine;
	private Coroutine mBleedCoroutine;
	/// <summary>
	/// Running drain timer per buff slot, kept so the buff can be stopped when the skill is pressed
	/// again.
	/// </summary>
	private Coroutine[] mSkillTimerCoroutine = new Coroutine[3];

	private bool mSkillLock;
	private int mInputSkillIdx;
	/// <summary>
	/// Equipped skills by slot, filled in Start from equip_slot 1 and 2; a null entry is an empty
	/// slot.
	/// </summary>
	private UserSkillnfo[] mEquipSkillInfo;
	/// <summary>
	/// Direction of the last key release; a second press in the same direction triggers
	/// Interaction/Unknown requests, then it is reset to -1.
	/// </summary>
	private int mPreviousDirecctIdx;

	/// <summary>
	/// Flips on each attack so Attack1 and Attack2 alternate.
	/// </summary>
	private bool mAttackToggle;
	/// <summary>
	/// Set by Escape/Kill so the attack loop leaves battle when the current swing completes.
	/// </summary>
	private bool mReadyToIdle;

	private UIProgressBar mHPProgressCtrl;
	/// <summary>
	/// Holds shallow copies of the last two cells walked onto; Peek gives the older one, which is
	/// the backstep target.
	/// </summary>
	private System.Collections.Queue  prevSituQueue;
	/// <summary>
	/// Time.time of the first press; 0 means no key held. checkInput keeps walking while it is
	/// above 0.
	/// </summary>
	private float mPressTime;
	private Vector2[][] mDashDestination;

	private int mDashDist;

	/// <summary>
	/// Gate for changeState. Die and Skill block all changes, so callers that must override set it
	/// to None first.
	/// </summary>
	private Constant.CharacterState mCurrentState;
	public const string IDLE = "Idle_";
	public const string WALK = "Walk_";
	public const string SKILL = "Skill";
	public const string ATTACK = "Attack";
	public const string READYTODIE = "ReadyToDie";
	public const string REVIVE = "Revive";
	public const string STUN = "Stun";
	private string mWeaponSkinName;
	private string mIdleAnim;
	private string mWalkAnim;
	private string mDashAnim;
	private string mBackSkillAnim;
	private string mAttack1Anim;
	private string mAttack2Anim;
	private string mStunAnim;
	private string mHurtStr;

	private string[] mSkillAnim = new string[2]{string.Empty, string.Empty};

	private SkeletonAnimation skeletonAnimation;
	public Spine.AnimationState spineAnimationState;	// Access to all API. e.g. e.Data.Name == EVENT_NAME_FOOTSTEP
	public Spine.Skeleton skeleton;						// Access to all API. e.g. Shoot();
	private MeshRenderer mMeshRenderer;
	private SkeletonGhost skeletonghost;

	private static Quaternion mZeroQuar = default(Quaternion);
	/// <summary>
	/// Counts consecutive tryWalk calls that found no known tag; forceRefreshTile resets sensors
	/// once it passes 15.
	/// </summary>
	private int mForceRefreshCnt;
	private float mSavePosY;

	void Awake() {
		// Registered in Awake and removed in OnDestroy, so OnNotify can fire before Start runs.
		DataMng.instance.AddObserver(this);
	}

	void OnDestroy() {
		DataMng.instance.RemoveObserver(this);
	}

	void Start() {
		// Movement stays locked (mMoveLock true) until startMove runs 4 s later, after the 3 s
		// spawn tweens have ended.
		mGameclear = false;
		mPreviousDirecctIdx = -1;
		mReadyToIdle = false;
		mMeshRenderer = GetComponentInChildren<MeshRenderer>();
		skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
		spineAnimationState = skeletonAnimation.AnimationState;
		skeleton = skeletonAnimation.Skeleton;
		skeletonghost = GetComponentInChildren<SkeletonGhost>();
		skeletonghost.ghostingEnabled = false;
		mAttackToggle = false;
		mPressTime = 0;
		mIgnoreDmg = false;
		mIsSkillEvade = false;
		mIsSkillBuff = new bool[3];
		mMoveLock = true;
		mForceLock = false;
		mSkillLock = false;
		mNuffDmg = 1;
		mNuffSpeed = 1;
		mHurtStr = string.Empty;
		mForceRefreshCnt = 0;

		// 처음 스폰
		transform.DOMove(transform.position + new Vector3(0.1f, -0.95f, 0), 3.0f, false).OnStepComplete( () => {
			// The body and the sensor both slide 0.95 down and 0.1 right over 3 s; the sensor
			// arrival passes 0 steps so spawning does not count as a step.
			arrivalEvent();
		} );
		departureSens();
		StageMng.instance.SensorTransform.DOMove(StageMng.instance.SensorTransform.position + new Vector3(0.1f, -0.95f, 0), 3.0f, false).OnStepComplete( () => {
			arrivalEventBySens(0,false);
		} );

		Invoke("startMove", 4.0f);
		prevSituQueue = new System.Collections.Queue ();
		mDashDestination = new Vector2[2][];
		mDashDestination[0] = new Vector2[2];
		mDashDestination[1] = new Vector2[2];
		mEquipSkillInfo = new UserSkillnfo[2];
		// equip_slot 0 means unequipped; slots 1 and 2 map to indices 0 and 1.
		foreach( UserSkillnfo info in UserdataContainer.instance.SkillInfo) {
			if (info.equip_slot != 0) {
				mEquipSkillInfo[info.equip_slot-1] = info;
			}
		}
		// Builds animation names from the current weapon and enters Idle; it needs mEquipSkillInfo
		// filled first for the skill names.
		ApplyAnimation();
		DataMng.instance.ClearBuffAttack();
		DataMng.instance.ClearBuffDefense();

		// The floating text and the HP bar are only created when an NGUI HUD root exists; both
		// follow HUDtarget.
		if (HUDRoot.go == null) return;

		GameObject go;
		go = NGUITools.AddChild(HUDRoot.go, HUDprefab);
		mText = go.GetComponentInChildren<HUDText>();
		go.AddComponent<UIFollowTarget>().target = HUDtarget;

		GameObject go2;
		go2 = NGUITools.AddChild(HUDRoot.go, StageMng.instance.HPprefab);
		mHPProgressCtrl = go2.GetComponentInChildren<UIProgressBar>();
		mHPProgressCtrl.gameObject.SetActive(false);
		go2.AddComponent<UIFollowTarget>().target = HUDtarget;
	}

	void Update() {
		// Polls every frame so a held key keeps trying to walk once each move unlocks.
		checkInput();
	}

	private void startMove() {
		mMoveLock = false;

		if (DataMng.instance.AutoPlayMode) {
			// AutoPlay reschedules itself every 0.4 s from here on.
			StartCoroutine( AutoPlay() );
		}
	}

	public void SetMoveLock(bool isLock) {
		mMoveLock = isLock;
	}

	public bool IsGameclear() {
		return mGameclear;
	}

	public void DoGameclear(int direction) {
		// Sets the exit direction before DoSlowWalk, which reads mDirectIdx to pick the target
		// cell; mGameclear is set afterwards so changeState still accepts SlowWalk.
		mDirectIdx = direction;
		DoSlowWalk();
		mGameclear = true;
		mMoveLock = true;
	}

	public void DoRevival() {
		// Stops pending bleed ticks and the scheduled death report before reviving.
		if (mBleedCoroutine != null) {
			StopCoroutine(mBleedCoroutine);
		}
		CancelInvoke("OnDying");
		// Holding the Die state blocks every changeState call until the Revive animation
		// completes; the completion handler then resets the flags, sets None and forces Idle.
		mCurrentState = Constant.CharacterState.Die;

		forceChangeAnim(REVIVE,false, 1).Complete += a => {

			mAttackToggle = false;
			mPressTime = 0;
			mMoveLock = false;
			mForceLock = false;
			mSkillLock = false;
			mNuffDmg = 1;
			mNuffSpeed = 1;
			mCurrentState = Constant.CharacterState.None;
			changeState(Constant.CharacterState.Idle);
		};

		// isRevival lets RecoverHp and hurtReaction run while HP is 0; the negative damage refills
		// to MaxHp.
		RecoverHp(DataMng.instance.GetPlayerOptions()[(int)Constant.Options.MaxHp], true, true);
	}

	/// <summary>
	/// Bypasses the changeState guards; used for revive, death, forced idle on clear and the
	/// Unknown request animation.
	/// </summary>
	private TrackEntry forceChangeAnim(string animName, bool loop, float timeScale) {
		TrackEntry entry = spineAnimationState.SetAnimation(0, animName, loop);
		print("start force animation ; " + animName);
		entry.TimeScale = timeScale;
		return entry;
	}

	// 참가한 스테이지의 Z값을 받아온다.
	public void UpdateZPos(float zPos) {
		currentZPos.z = zPos;
	} 

	/// <summary>
	/// Lower positions draw in front. For posY 0.5 the mesh gets -50+10=-40 and the buff particles
	/// -45, so the buffs sit just behind the body.
	/// </summary>
	private void adjustOrder(float posY) {
		mMeshRenderer.sortingOrder = (int) (posY*-100 + 10);

		for (int i=0; i<3; i++) {
			var childs = BuffTransArr[i].GetComponentsInChildren<ParticleSystemRenderer>();
			foreach (var child in childs) {
				child.sortingOrder = (int) (posY*-100 + 5);
			}
		}
	}

	public void ActionByPet(Constant.MonsterType mType) {
		if (mType == Constant.MonsterType.PetAttack) {
			// Pet attack damage is MinDmg/1.5 truncated, plus the Dmg_PlusP share truncated. For
			// MinDmg 30 and Dmg_PlusP 0.25: 20 + 5 = 25.
			float dmg = (int) (DataMng.instance.GetPlayerOptions()[(int)Constant.Options.MinDmg]/1.5f);
			dmg += (int) (dmg * DataMng.instance.GetPlayerOptions()[(int)Constant.Options.Dmg_PlusP]);
			sendAttack(Constant.ActionType.NormalAttack, dmg);
		}
		else if (mType == Constant.MonsterType.PetHeal) {
			// Pet heal is 3% of MaxHp truncated; MaxHp 500 gives 15, with no heal effect shown.
			float val = (int) (DataMng.instance.GetPlayerOptions()[(int)Constant.Options.MaxHp] * 0.03f);
			RecoverHp(val,false);
		}
	}

	/// <summary>
	/// Ignores the call when the state is unchanged, when dead, after game clear, or while a skill
	/// animation runs. Attack and Skill completion handlers re-enter through here after clearing
	/// the state.
	/// </summary>
	private void changeState(Constant.CharacterState state) {
		if (mCurrentState.Equals(state)) return;
		if (mCurrentState.Equals(Constant.CharacterState.Die)) return;
		if (mGameclear) return;
		if (mCurrentState.Equals(Constant.CharacterState.Skill)) {
			Debug.Log("DO NOT INTTERUPT SKILL ANIMATION");
			return;
		}

		mCurrentState = state;
		TrackEntry entry = null;
		switch( mCurrentState )
		{
		case Constant.CharacterState.Idle:
			spineAnimationState.SetAnimation(0,mIdleAnim,true);
			break;
		case Constant.CharacterState.Attack:
			// Alternates the two attack clips; the Hit event on either clip applies the damage
			// through HandleEvent.
			mAttackToggle = !mAttackToggle;
			if (mAttackToggle) 
				entry = spineAnimationState.SetAnimation(0,mAttack1Anim,false);
			else
				entry = spineAnimationState.SetAnimation(0,mAttack2Anim,false);
			
			entry.Event += HandleEvent;
			// The swing speed is AttackPeriod (0 becomes 1) × mNuffSpeed × 1.4. For example,
			// AttackPeriod 1 under Slow (0.5) gives 0.7, and Fury multiplies this by its skill
			// value.
			float duration = DataMng.instance.GetPlayerOptions()[(int)Constant.Options.AttackPeriod];
			if (duration == 0)
				duration = 1;
			duration = duration * mNuffSpeed * DEFALT_ATKANIM_SPEED;

			if (isBuffActivate(Constant.ActiveSkill.Fury)) {
				for (int i=0; i<2; i++) {
					if (mEquipSkillInfo[i] != null && mEquipSkillInfo[i].skill_no == (int)Constant.ActiveSkill.Fury) {
						duration *= Constant.ActiveSkillMetas[(int)Constant.ActiveSkill.Fury-1].GetVal(mEquipSkillInfo[i].skill_level);
					}
				}
			}
			entry.TimeScale = duration;
			// When a swing ends, the state returns to Idle unless stunned. Escape/Kill ends battle
			// here, and if battle continues the state is cleared so DoAttack starts the next
			// swing, which loops attacks without input.
			entry.Complete += O => { 
				if (!mCurrentState.Equals(Constant.CharacterState.Stuned))
					changeState(Constant.CharacterState.Idle); 
				if (mReadyToIdle) {
					mReadyToIdle = false;
					DataMng.instance.SetIsBattle(false);
				}

				if (DataMng.instance.IsBattle()) {
					mCurrentState = Constant.CharacterState.None;
					DoAttack();
				}
			};
			break;
		case Constant.CharacterState.Walk:
			entry = spineAnimationState.SetAnimation(0,mWalkAnim,true);
			entry.TimeScale = 1.5f;
			entry.Complete += O => { 
			};
			break;
		case Constant.CharacterState.SlowWalk:
			entry = spineAnimationState.SetAnimation(0,mWalkAnim,true);
			// Walking out of a cleared stage.
			entry.TimeScale = 0.6f;					// 스테이지 클리어
			break;
		case Constant.CharacterState.Stuned:
			entry = spineAnimationState.SetAnimation(0,mStunAnim,false);
			entry.TimeScale = 1.5f;
			break;
		// No animation is set; the state only changes.
		case Constant.CharacterState.Dash:
			break;

		case Constant.CharacterState.Skill:
			// Only the listed skill numbers start a clip. Its Hit/backstepstart events apply the
			// effect, and completion clears Skill back to Idle.
			switch( (Constant.ActiveSkill) mEquipSkillInfo[mInputSkillIdx].skill_no )
			{
			case Constant.ActiveSkill.Backstep:
			case Constant.ActiveSkill.Smash:
			case Constant.ActiveSkill.Thrust:
			case Constant.ActiveSkill.Heal:
			case Constant.ActiveSkill.Evade:
			case Constant.ActiveSkill.BlessedWeapon:
			case Constant.ActiveSkill.BlessedArmor:
			case Constant.ActiveSkill.Fury:
				entry = spineAnimationState.SetAnimation(0,mSkillAnim[mInputSkillIdx],false);
				entry.Event += HandleEvent;
				// Ghost trails turned on by the StartGhost event must be turned off if the clip is
				// cut short.
				entry.Interrupt += e => { skeletonghost.ghostingEnabled = false; };
				entry.Complete += e => {
					skeletonghost.ghostingEnabled = false;
					mCurrentState = Constant.CharacterState.None;
					changeState(Constant.CharacterState.Idle);
				};
				break;
			}
			break;
		}
	}

	/// <summary>
	/// Scheduled 2 s after each skill press, so mSkillLock cannot stay set if no Hit event arrives.
	/// </summary>
	private void releaseSkillLock() {
		if (mSkillLock) mSkillLock = false;
	}

	/// <summary>
	/// Spine event handler attached to attack and skill track entries. Effects happen on the
	/// animation's marked frame, not when the skill is pressed.
	/// </summary>
	private void HandleEvent (TrackEntry entry, Spine.Event e) {
		if (e.Data.Name.Equals("dashstart")) {
			// Clears the held-press time so the dash does not chain into walking.
			mPressTime = 0;
			DoDash();
		}
		else if (e.Data.Name.Equals("StartGhost")) {
			skeletonghost.ghostingEnabled = true;
		}
		else if (e.Data.Name.Equals("EndGhost")) {
			skeletonghost.ghostingEnabled = false;
		}
		else if (e.Data.Name.Equals("backstepstart")) {
			switch (mEquipSkillInfo[mInputSkillIdx].skill_no) {
			case (int)Constant.ActiveSkill.Backstep:
				mSkillLock = false;
				// Moves back only when two cells are recorded. It subtracts a step, records the
				// target as the newest entry, and tweens the body and sensor to the older cell.
				if (prevSituQueue.Count == 2) {
					DataMng.instance.AddSteps(-1);
					Situation situ = prevSituQueue.Dequeue() as Situation;
					recordSituation(situ);
					adjustOrder(situ.GetPosition().y);
					transform.DOMove(situ.GetPosition() + HEIGHT_OFFSET + currentZPos, WALK_SPEED, false).SetEase(Ease.Linear).OnStepComplete( () => {
						arrivalEvent();
					} );
					departureSens();
					StageMng.instance.SensorTransform.DOMove(situ.GetPosition() + HEIGHT_OFFSET, WALK_SENSOR_SPEED, false).OnStepComplete( () => {
						arrivalEventBySens(0,false);
					} );
				}
				break;
			case (int)Constant.ActiveSkill.Evade:
				mSkillLock = false;
				break;
			}
		}
		else if (e.Data.Name.Equals("Hit")) {
			// mSkillLock is still set from TrySkill(idx), so this Hit belongs to a skill. Clearing
			// it first means a later Hit in the same clip counts as a normal attack.
			if (mSkillLock) {
				mSkillLock = false;
				int idx;
				// Chooses the situation slot from the way the sprite faces: positive localScale.x
				// gives slot 1, otherwise slot 0.
				if (transform.localScale.x > 0) {
					idx = 1;
				}
				else {
					idx = 0;
				}

				// Skill metas are indexed by skill_no-1.
				int skillIdx = mEquipSkillInfo[mInputSkillIdx].skill_no-1;
				float val = Constant.ActiveSkillMetas[skillIdx].GetVal(mEquipSkillInfo[mInputSkillIdx].skill_level);
				int minDmg = (int)DataMng.instance.GetPlayerOptions()[(int)Constant.Options.MinDmg];

				switch (mEquipSkillInfo[mInputSkillIdx].skill_no) {
				case (int)Constant.ActiveSkill.Smash:
					// The BlessedWeapon multiplier takes its level from the other equip slot
					// (1-mInputSkillIdx).
					if (isBuffActivate(Constant.ActiveSkill.BlessedWeapon))
						situArr[idx].CallActions(Constant.ActionType.SkillSmash, minDmg*val*Constant.ActiveSkillMetas[(int)Constant.ActiveSkill.BlessedWeapon-1].GetVal(mEquipSkillInfo[1-mInputSkillIdx].skill_level));
					else
						situArr[idx].CallActions(Constant.ActionType.SkillSmash, minDmg*val);

					SoundMng.instance.PlayEfx(Constant.SoundType.PlayerHitHeavy);
					break;
				case (int)Constant.ActiveSkill.Thrust:
					// Thrust hits for minDmg without its own skill value, times BlessedWeapon when
					// active.
					if (isBuffActivate(Constant.ActiveSkill.BlessedWeapon))
						situArr[idx].CallActions(Constant.ActionType.SkillThrust, minDmg*Constant.ActiveSkillMetas[(int)Constant.ActiveSkill.BlessedWeapon-1].GetVal(mEquipSkillInfo[1-mInputSkillIdx].skill_level));
					else
						situArr[idx].CallActions(Constant.ActionType.SkillThrust, minDmg);
					break;
				case (int)Constant.ActiveSkill.Heal:
					RecoverHp((int)(DataMng.instance.GetPlayerOptions()[(int)Constant.Options.MaxHp]*val), true);
					break;
				case (int)Constant.ActiveSkill.BlessedWeapon:
					applyBuff(Constant.ActiveSkill.BlessedWeapon, true);
					// The buff skill's value is not used here; the timer charges mana at once and
					// then each second for as long as the buff stays on.
					mSkillTimerCoroutine[(int)Constant.ActiveSkill.BlessedWeapon-6] = StartCoroutine(SkillTimer(Constant.ActiveSkill.BlessedWeapon));
					break;
				case (int)Constant.ActiveSkill.BlessedArmor:
					applyBuff(Constant.ActiveSkill.BlessedArmor, true);
					mSkillTimerCoroutine[(int)Constant.ActiveSkill.BlessedArmor-6] = StartCoroutine(SkillTimer(Constant.ActiveSkill.BlessedArmor));
					break;
				case (int)Constant.ActiveSkill.Fury:
					applyBuff(Constant.ActiveSkill.Fury, true);
					mSkillTimerCoroutine[(int)Constant.ActiveSkill.Fury-6] = StartCoroutine(SkillTimer(Constant.ActiveSkill.Fury));
					break;
				}
			}
			else {
				// A Hit with no skill pending is a normal attack swing.
				if (DataMng.instance.IsTwohand()) {
					SoundMng.instance.PlayEfx(Constant.SoundType.PlayerHitHeavy);
				}
				else {
					SoundMng.instance.PlayEfx(Constant.SoundType.PlayerHitLight);
				}
				calcNormalAttack();
			}
		}
	}

	private void resetEvade() {
		mIsSkillEvade = false;
	}

	/// <summary>
	/// Charges 20 MP, or 30 for Fury, at start and then once a second. Each link starts the next
	/// and stores it so TrySkill can stop the current one. When the MP cannot be paid, the buff
	/// turns off and the button of the slot holding the skill resets.
	/// </summary>
	private IEnumerator SkillTimer(Constant.ActiveSkill skillType) {
		int secMp = 20;
		if (skillType.Equals(Constant.ActiveSkill.Fury)) {
			secMp = 30;
		}

		// A buff already turned off by the player also ends the chain here, through the same
		// turn-off path.
		if (useMp(false, secMp) && isBuffActivate(skillType)) {
			yield return new WaitForSeconds(1.0f);
			if (isBuffActivate(skillType)) {
				mSkillTimerCoroutine[(int)skillType-6] = StartCoroutine( SkillTimer(skillType) );
			}
		}
		else {
			applyBuff(skillType, false);
			// When the skill is not in slot 0, slot 1 is assumed.
			if ( mEquipSkillInfo[0] != null && mEquipSkillInfo[0].skill_no == (int)skillType ) {
				StageMng.instance.PlayerUI.OnActiveSkillBtn(0,false);
			}
			else {
				StageMng.instance.PlayerUI.OnActiveSkillBtn(1,false);
			}
		}
	}

	/// <summary>
	/// Called when tryWalk meets no known tag. On the 16th consecutive call the sensors are cycled
	/// off and on around clearing both slots, so they register their current cells again.
	/// </summary>
	private void forceRefreshTile() {
		mForceRefreshCnt++;
		if (mForceRefreshCnt > 15) {
			mForceRefreshCnt = 0;
			print("!safecode to refresh!");

			StageMng.instance.Sensors[0].gameObject.SetActive(false);
			StageMng.instance.Sensors[1].gameObject.SetActive(false);
			situArr[0].ForceClear();
			situArr[1].ForceClear();

			StageMng.instance.Sensors[0].gameObject.SetActive(true);
			StageMng.instance.Sensors[1].gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Sensors are switched off while moving so cells passed on the way do not register.
	/// </summary>
	private void departureSens() {
		StageMng.instance.Sensors[0].gameObject.SetActive(false);
		StageMng.instance.Sensors[1].gameObject.SetActive(false);
	}

	/// <summary>
	/// Called when the sensor tween ends. It clears old data before re-enabling the sensors so only
	/// the new surroundings are recorded, then adds the steps (1 per walk, 0 for spawn/backstep,
	/// which subtract separately) and unlocks movement.
	/// </summary>
	private void arrivalEventBySens(int steps, bool byWalk) {
		situArr[0].ForceClear();
		situArr[1].ForceClear();
		StageMng.instance.Sensors[0].gameObject.SetActive(true);
		StageMng.instance.Sensors[1].gameObject.SetActive(true);

		DataMng.instance.AddSteps(steps);

		if (byWalk) { // 이것을 하지 않으면 센서가 2개 동시에 빨간색으로 표시되어 지형이 propagation되어버린다.
			// The guide check waits 0.05 s so the re-enabled sensors have time to register.
			Invoke("arrivalWaitSensor", 0.05f);
		}

		mMoveLock = false;
	}

	private void arrivalWaitSensor() {
		// Shows the guide marker on each side whose cell holds something the player can act on or
		// walk to.
		if (situArr[0].GetTag().Equals(Constant.Tags.Tile.ToString()) ||
		    situArr[0].GetTag().Equals(Constant.Tags.Monster.ToString()) ||
		    situArr[0].GetTag().Equals(Constant.Tags.Stuff.ToString()) ||
		    situArr[0].GetTag().Equals(Constant.Tags.Interaction.ToString()) ||
		    situArr[0].GetTag().Equals(Constant.Tags.Unknown.ToString())) {
			showEffectGuide(situArr[0].GetPosition());
		}
		if (situArr[1].GetTag().Equals(Constant.Tags.Tile.ToString()) ||
		    situArr[1].GetTag().Equals(Constant.Tags.Monster.ToString()) ||
		    situArr[1].GetTag().Equals(Constant.Tags.Stuff.ToString()) ||
		    situArr[1].GetTag().Equals(Constant.Tags.Interaction.ToString()) ||
		    situArr[1].GetTag().Equals(Constant.Tags.Unknown.ToString())) {
			showEffectGuide(situArr[1].GetPosition());
		}
	}

	private void arrivalEvent() {
		// Goes idle only when no key is held, so continuous walking does not flash the idle clip
		// between cells.
		if (!mMoveLock && mPressTime.Equals(0)) {
			changeState(Constant.CharacterState.Idle);
		}

		// Restores the stage depth over 1 s after the move.
		transform.DOMoveZ(currentZPos.z, 1, false);
	}

	private void arrivalEventForEnd() {
		// changeState would refuse because mGameclear is already set, so idle is forced directly
		// before reporting the clear.
		forceChangeAnim(mIdleAnim,true,1);
		StageMng.instance.GameClear(0);
	}

	/// <summary>
	/// Sensor callback: stores what a sensor found in the slot of its direction.
	/// </summary>
	public void UpdateSituation(Vector3 parentPos, Constant.Direction direct, string tag, Vector2 pos, IAction[] scriptList) {		
		situArr[(int)direct].Regist(parentPos, tag, pos, scriptList);
	}

	public void UpdateSituation(float data) {
		// Refresh data arrives packed in one float; StageMng checks it and decodes the direction
		// and tag.
		if (StageMng.instance.GetValidRefreshData(data)) {
			situArr[StageMng.instance.GetDirectionRefreshData(data)].Update(StageMng.instance.GetTagRefreshData(data));
		}
	}

	public void UpdateBackSituation(Vector3 parentPos, Constant.Direction direct, string tag, Vector2 pos, IAction[] scriptList) {		
		backSituArr[(int)direct].Regist(parentPos, tag, pos, scriptList);
	}

	public void UpdateDistSituation(Vector3 parentPos, Constant.Direction direct, string tag, Vector2 pos, IAction[] scriptList, int distance) {		
		distSituArr[distance-2][(int)direct].Regist(parentPos, tag, pos, scriptList);
	}	

	/// <summary>
	/// Backstep is possible only with two recorded cells, and only when the older one is not lower
	/// (smaller y) than the current position.
	/// </summary>
	private bool tryBackstep() {
		if (prevSituQueue.Count == 2) {
			Situation situ = prevSituQueue.Peek() as Situation;
			if (situ.GetPosition().y < transform.position.y) {
				return false;
			}
			else {
				return true;
			} 
		}
		else {
			return false;
		}
	}

	private void doBackstep() {
		// Like walking, backstep ends battle and hides the HP bar after 3 s.
		Invoke("hideHPBar", 3.0f);
		DataMng.instance.SetIsBattle(false);
		ForceLockByTime(WALK_SPEED); // 백스탭이 구르는 중간에 캐릭터를 Refrsh하는 상황을 방지해준다.
		changeState(Constant.CharacterState.Skill);
	}

	/// <summary>
	/// Backstep with a fixed 50 MP cost, plus 0.5 s of damage immunity. Lack of room or lack of MP
	/// both show toast 21.
	/// </summary>
	public bool TrySkill() {
		if (!mMoveLock && ! mForceLock) {
			if (tryBackstep() && useMp(false, SKILL_MANA)) {
				StartCoroutine(onIgnoreDmg());
				doBackstep();
				return true;
			}
			else {
				StageMng.instance.PlayerUI.OnShowToastMessage(21);
				return false;
			}
		}
		else{ 
			return false;
		}
	}

	/// <summary>
	/// Returns false for skills whose value minus 6 is negative, so only toggle buffs can report
	/// active.
	/// </summary>
	private bool isBuffActivate(Constant.ActiveSkill buffSkill) {
		int idx = (int)buffSkill-6;

		if (idx >= 0) {
			return mIsSkillBuff[idx];
		}
		else {
			return false;
		}
	}

	/// <summary>
	/// Turning a buff on starts the showBuff loop only if no buff was on, so one loop runs at a
	/// time. Turning the last one off calls showBuffEffect, which hides every effect.
	/// </summary>
	private void applyBuff(Constant.ActiveSkill buffSkill, bool activate) {
		int idx = (int)buffSkill-6;

		if (idx >= 0) {
			if (activate) {
				bool bCon = false;
				for (int i=0; i<3; i++) {
					if (mIsSkillBuff[i]) {
						bCon = true;
					}
				}

				mIsSkillBuff[idx] = true;
				if (!bCon) {
					StartCoroutine( showBuff() );
				}
			}
			else {
				mIsSkillBuff[idx] = false;
				if (!mIsSkillBuff[0] && !mIsSkillBuff[1] && !mIsSkillBuff[2]) {
					showBuffEffect();
				}
			}
		}
	}
	/// <summary>
	/// Entry point for the two skill buttons. Runs per-skill checks, takes the skill lock, pays the
	/// mana, then enters the Skill state. The effect itself lands on the animation's Hit or
	/// backstepstart event.
	/// </summary>
	public bool TrySkill(int idx) {
		if (DataMng.instance.GetTutorial()) {
			return false;
		}

		if (mEquipSkillInfo[idx] == null) {
			Debug.Log("try use empty skill");
			return false;
		}

		if (mEquipSkillInfo[idx].skill_no == (int)Constant.ActiveSkill.Backstep) {
			// The backstep check runs only while movement is unlocked; when locked, the press
			// falls through to the general path.
			if (!mMoveLock && !mForceLock && !tryBackstep()) {
				StageMng.instance.PlayerUI.OnShowToastMessage(24);
				return false;
			}
		}
		else if (mEquipSkillInfo[idx].skill_no == (int)Constant.ActiveSkill.Heal) {
			// Heal is refused at full HP, comparing the truncated MaxHp with current HP.
			if ((int)DataMng.instance.GetPlayerOptions()[(int)Constant.Options.MaxHp] == DataMng.instance.GetHp()) {
				StageMng.instance.PlayerUI.OnShowToastMessage(22);
				return false;
			}
		}else if (mEquipSkillInfo[idx].skill_no == (int)Constant.ActiveSkill.Evade) {
			if (mIsSkillEvade) {
				return false;
			}
		}else if ( mEquipSkillInfo[idx].skill_no == (int)Constant.ActiveSkill.BlessedWeapon ||
		          mEquipSkillInfo[idx].skill_no == (int)Constant.ActiveSkill.BlessedArmor ||
		          mEquipSkillInfo[idx].skill_no == (int)Constant.ActiveSkill.Fury)	 {
			// Pressing an active buff turns it off without animation or mana, and this still
			// returns true.
			if (isBuffActivate((Constant.ActiveSkill)mEquipSkillInfo[idx].skill_no)) {
				StageMng.instance.PlayerUI.OnActiveSkillBtn(idx,false);
				StopCoroutine(mSkillTimerCoroutine[mEquipSkillInfo[idx].skill_no-6]);
				applyBuff((Constant.ActiveSkill)mEquipSkillInfo[idx].skill_no, false);
				return true;
			}
		}


		if (!mSkillLock && !mCurrentState.Equals(Constant.CharacterState.Skill)) {
			mSkillLock = true;

			// Restarts the 2 s safety release so an earlier pending release cannot clear the new
			// lock early.
			CancelInvoke("releaseSkillLock");
			Invoke("releaseSkillLock", 2);

			mInputSkillIdx = idx;
			// The cost comes from the skill meta at the equipped level. On failure the lock is
			// released at once.
			if (useMp(false, Constant.ActiveSkillMetas[mEquipSkillInfo[mInputSkillIdx].skill_no-1].GetMp(mEquipSkillInfo[mInputSkillIdx].skill_level))) {
				if (mEquipSkillInfo[idx].skill_no == (int)Constant.ActiveSkill.BlessedWeapon ||
				    mEquipSkillInfo[idx].skill_no == (int)Constant.ActiveSkill.BlessedArmor ||
				    mEquipSkillInfo[idx].skill_no == (int)Constant.ActiveSkill.Fury)	 {
					StageMng.instance.PlayerUI.OnActiveSkillBtn(idx,true);
				}

				if (mEquipSkillInfo[idx].skill_no == (int)Constant.ActiveSkill.Evade) {
					// While set, calcHurt blocks every hit that gets past armor; it resets after
					// 1.2 s.
					mIsSkillEvade = true;
					Invoke("resetEvade", 1.2f);
				}
				
				DataMng.instance.SetIsBattle(false);
				changeState(Constant.CharacterState.Skill);
				return true;
			}
			else {
				StageMng.instance.PlayerUI.OnShowToastMessage(21);
				mSkillLock = false;
				return false;
			}
		}
		else{ 
			return false;
		}
	}

	/// <summary>
	/// Records the direction; checkAbleToDash returns false, so this returns false.
	/// </summary>
	public bool TryDash(int direction) {
		mDirectIdx = direction;
		if (checkAbleToDash()) {
			return true;
		}
		else {
			return false;
		}
	}

	private bool checkAbleToDash() {
		return false;
	}

	private void DoDash() {
	}

	private void recordSituation(Situation situ) {
		// Stores a copy and keeps only the two newest entries.
		prevSituQueue.Enqueue( situ.ShallowCopy() as Situation);
		if (prevSituQueue.Count > 2) {
			prevSituQueue.Dequeue();
		}
	}

	/// <summary>
	/// When the action call returned false, the cell is treated as cleared: battle ends, the player
	/// idles, and the slot is marked Tile so the next press walks onto it.
	/// </summary>
	private void checkTile(bool callreturn) {
		if (!callreturn) {
			Invoke("hideHPBar", 3.0f);
			DataMng.instance.SetIsBattle(false);
			changeState(Constant.CharacterState.Idle);
			situArr[mDirectIdx].Update(Constant.Tags.Tile.ToString());
		}
	}

	private void tryWalk() {
		// Any lock, or game clear, stops movement; checkInput calls this every frame while a key
		// is held.
		if (mMoveLock || mGameclear || mForceLock || mSkillLock) return;

		// During the tutorial the first four presses only count steps without moving.
		if (DataMng.instance.GetTutorial() && DataMng.instance.GetSteps() < 4) {
			DataMng.instance.AddSteps(1);
			return;
		}

		// Data whose position is more than 1 unit above the player is treated as stale and
		// cleared.
		if (situArr[mDirectIdx].GetPosition().y > transform.position.y+1) {
			situArr[mDirectIdx].ForceClear();
		}

		if (situArr[mDirectIdx].GetTag().Equals(Constant.Tags.Tile.ToString())) {
			DoWalk();
			mForceRefreshCnt = 0;
		}
		else if (situArr[mDirectIdx].GetTag().Equals(Constant.Tags.Monster.ToString())) {
			DoAttack();
			mForceRefreshCnt = 0;
		}
		else if (situArr[mDirectIdx].GetTag().Equals(Constant.Tags.Stuff.ToString())) {
			// The item is used and the player then walks onto its cell.
			checkTile(situArr[mDirectIdx].CallActions(Constant.ActionType.UseStuff, 0));
			DoWalk();
			mForceRefreshCnt = 0;
		}
		else if (situArr[mDirectIdx].GetTag().Equals(Constant.Tags.Block.ToString())) {
			changeState(Constant.CharacterState.Idle);
			DoLook();
			mForceRefreshCnt = 0;
		}
		else if (situArr[mDirectIdx].GetTag().Equals(Constant.Tags.Unknown.ToString())) {
			// Requests fire only on a second press in the same direction after a release, which
			// InputUp records. The reset below stops a held key from repeating the request.
			if (mPreviousDirecctIdx == mDirectIdx) {		// 이전에 할일이 남았다면..
				forceChangeAnim("Skill3_" + mWeaponSkinName,false,2);
				checkTile(situArr[mDirectIdx].CallActions(Constant.ActionType.Request, 0));
			}
			mPreviousDirecctIdx = -1;

			changeState(Constant.CharacterState.Idle);
			DoLook();
			mForceRefreshCnt = 0;
		}
		else if (situArr[mDirectIdx].GetTag().Equals(Constant.Tags.Interaction.ToString())) {
			if (mPreviousDirecctIdx == mDirectIdx) {		// 이전에 할일이 남았다면..
				checkTile(situArr[mDirectIdx].CallActions(Constant.ActionType.Request, 0));
			}
			mPreviousDirecctIdx = -1;

			changeState(Constant.CharacterState.Idle);
			DoLook();
			mForceRefreshCnt = 0;
		}
		else {
			// Unknown or empty tag: idle and count toward the sensor refresh.
			changeState(Constant.CharacterState.Idle);
			forceRefreshTile();
		}
	}

	/// <summary>
	/// Autoplay tick every 0.4 s. Out of battle it flips direction when the current side is empty
	/// or blocked while idle (Abs(idx-1) swaps 0 and 1), then tries to walk. It also calls InputUp
	/// on Interaction/Unknown so the next tick sends the request.
	/// </summary>
	private IEnumerator AutoPlay() {
		yield return new WaitForSeconds(0.4f);

		// 주변에 Tag가 없으면 무조건 한곳은 들어가본다
		if ( !DataMng.instance.IsBattle() ) {
			if (situArr[mDirectIdx].GetTag().Equals(string.Empty) || situArr[mDirectIdx].GetTag().Equals(Constant.Tags.Block.ToString())) {
				if (mCurrentState.Equals(Constant.CharacterState.Idle)) {
					mDirectIdx = Mathf.Abs(mDirectIdx-1);
				}
			}

			tryWalk();
			if (situArr[mDirectIdx].GetTag().Equals(Constant.Tags.Interaction.ToString()) || situArr[mDirectIdx].GetTag().Equals(Constant.Tags.Unknown.ToString())) {
				InputUp(mDirectIdx);
			}
		}
		StartCoroutine( AutoPlay() );
	}

	private void DoLook() {
		// The facing does not change while a skill is pending.
		if (mSkillLock) return;

		// Facing is stored as the sign of localScale.x: Right wants it positive, Left negative.
		if (mDirectIdx == (int)Constant.Direction.Right && transform.localScale.x < 0) 
			transform.localScale = new Vector3(transform.localScale.x*-1, transform.localScale.y, 1);
		else if (mDirectIdx == (int)Constant.Direction.Left && transform.localScale.x > 0) 
			transform.localScale = new Vector3(transform.localScale.x*-1, transform.localScale.y, 1);
	}

	private void DoWalk() {
		// Locks movement for the 0.45 s move. Both the sensor arrival and releaseLock can unlock
		// it.
		mMoveLock = true;
		DoLook();
		StageMng.instance.ReactiveBackSkill();
		Invoke("hideHPBar", 3.0f);
		DataMng.instance.SetIsBattle(false);
		changeState(Constant.CharacterState.Walk);
		// The draw order is set for the destination before the tween starts.
		adjustOrder(situArr[mDirectIdx].GetPosition().y);
		// The cell is recorded before moving so backstep can return to it.
		recordSituation(situArr[mDirectIdx]);
		StageMng.instance.MoveBg(mDirectIdx, WALK_SPEED);
		transform.DOMove(situArr[mDirectIdx].GetPosition() + HEIGHT_OFFSET + currentZPos, WALK_SPEED, false).SetEase(Ease.Linear).OnStepComplete(()=>arrivalEvent());
		departureSens();
		StageMng.instance.SensorTransform.DOMove(situArr[mDirectIdx].GetPosition() + HEIGHT_OFFSET, WALK_SENSOR_SPEED, false).SetEase(Ease.Linear).OnStepComplete(()=>arrivalEventBySens(1,true));

		CancelInvoke("releaseLock");
		// releaseLock leaves the lock alone when a force or skill lock is active.
		Invoke("releaseLock", WALK_SPEED);
	}

	private void DoSlowWalk() {
		DoLook();
		// Exit walk: damage is ignored (which also stops bleeding), and the 2 s tween ends in
		// arrivalEventForEnd, which reports the stage clear.
		SetIgnoreDmg(true);
		Invoke("hideHPBar", 0.5f);
		DataMng.instance.SetIsBattle(false);
		mMoveLock = true;
		changeState(Constant.CharacterState.SlowWalk);
		adjustOrder(situArr[mDirectIdx].GetPosition().y);
		StageMng.instance.MoveBg(mDirectIdx, WALK_SPEED);	
		transform.DOMove(situArr[mDirectIdx].GetPosition() + HEIGHT_OFFSET + currentZPos, 2, false).SetEase(Ease.Linear).OnStepComplete(()=>arrivalEventForEnd());
		departureSens();
		StageMng.instance.SensorTransform.DOMove(situArr[mDirectIdx].GetPosition() + HEIGHT_OFFSET, WALK_SENSOR_SPEED, false).SetEase(Ease.Linear).OnStepComplete(()=>arrivalEventBySens(1, false));
	}

	private void DoAttack() {
		// The attack side is fixed now so the Hit event damages the side faced when the swing
		// began.
		mAttackDirectIdx = mDirectIdx;
		DoLook();
		changeState(Constant.CharacterState.Attack);
	}

	private void calcNormalAttack() {
		// Critical hits add dmg × (0.1 + CriticalDmg). For MinDmg 100 and CriticalDmg 0.5, criDmg
		// is 100 + 60 = 160. Each effect chance is rolled on its own and ORed into the action
		// flags.
		int dmg = (int)DataMng.instance.GetPlayerOptions()[(int)Constant.Options.MinDmg];
		int criDmg = dmg;
		Constant.ActionType actionType = Constant.ActionType.NormalAttack;

		if ( DataMng.instance.GetPlayerOptions()[(int)Constant.Options.CriticalChance] > 0) {
			if ( Random.Range(0f, 1f) < DataMng.instance.GetPlayerOptions()[(int)Constant.Options.CriticalChance] ) {
				criDmg += (int) (dmg * ( 0.1f + DataMng.instance.GetPlayerOptions()[(int)Constant.Options.CriticalDmg]));
				actionType = actionType | Constant.ActionType.Critical;
			}
		}
			
		if ( DataMng.instance.GetPlayerOptions()[(int)Constant.Options.IgnoreArmorChance] > 0) {
			if ( Random.Range(0f, 1f) < DataMng.instance.GetPlayerOptions()[(int)Constant.Options.IgnoreArmorChance] ) {
				actionType = actionType | Constant.ActionType.IgnoreArmor;
			}
		}


		if ( DataMng.instance.GetPlayerOptions()[(int)Constant.Options.StunChance] > 0) {
			if ( Random.Range(0f, 1f) < DataMng.instance.GetPlayerOptions()[(int)Constant.Options.StunChance] ) {
				actionType = actionType | Constant.ActionType.Stun;
			}
		}

		if ( DataMng.instance.GetPlayerOptions()[(int)Constant.Options.KnockBackChance] > 0) {
			if ( Random.Range(0f, 1f) < DataMng.instance.GetPlayerOptions()[(int)Constant.Options.KnockBackChance] ) {
				actionType = actionType | Constant.ActionType.Knockback;
			}
		}
			
		if ( DataMng.instance.GetPlayerOptions()[(int)Constant.Options.BleedingChance] > 0) {
			if ( Random.Range(0f, 1f) < DataMng.instance.GetPlayerOptions()[(int)Constant.Options.BleedingChance] ) {
				actionType = actionType | Constant.ActionType.Bleeding;
			}
		}

		// Draining
		if ( DataMng.instance.GetPlayerOptions()[(int)Constant.Options.HpDrain] > 0) {
			mHurtStr = "DRAIN";
			showEffect(Constant.EffectList.HpAbsorption);
			actionType = actionType | Constant.ActionType.HPAbsorb;
			RecoverHp(criDmg*DataMng.instance.GetPlayerOptions()[(int)Constant.Options.HpDrain], false);
		}

		if ( DataMng.instance.GetPlayerOptions()[(int)Constant.Options.MpDrain] > 0) {
			mHurtStr = "DRAIN";
			showEffect(Constant.EffectList.MpAbsorption);
			actionType = actionType | Constant.ActionType.MPAbsorb;
			RecoverMp(criDmg*DataMng.instance.GetPlayerOptions()[(int)Constant.Options.MpDrain], false);
		}

		// Autoplay sends ten times the damage, and BlessedWeapon is not applied there.
		if (DataMng.instance.AutoPlayMode) {
			sendAttack(actionType, criDmg*mNuffDmg*10);
		}
		else {
			if (isBuffActivate(Constant.ActiveSkill.BlessedWeapon)) {
				for (int i=0; i<2; i++) {
					if (mEquipSkillInfo[i] != null && mEquipSkillInfo[i].skill_no == (int)Constant.ActiveSkill.BlessedWeapon) {
						criDmg =(int) (criDmg * Constant.ActiveSkillMetas[(int)Constant.ActiveSkill.BlessedWeapon-1].GetVal(mEquipSkillInfo[i].skill_level));
					}
				}
			}
			// mNuffDmg is 0.5 while poisoned, halving the hit.
			sendAttack(actionType, criDmg*mNuffDmg);
		}
	} 

	private void sendAttack(Constant.ActionType action, float damage) {
		// A hit starts battle only while movement is unlocked, so a hit landing mid-move does not
		// start the attack loop.
		if (!DataMng.instance.IsBattle() && !mMoveLock) {
			DataMng.instance.SetIsBattle(true);
		}

		// Only the two direction slots can be targets; the return value decides through checkTile
		// whether the cell is now clear.
		if (mAttackDirectIdx == (int)Constant.Direction.Right || mAttackDirectIdx == (int)Constant.Direction.Left) {
			checkTile(situArr[mAttackDirectIdx].CallActions(action, damage));
		}
	}

	/// <summary>
	/// Runs on each Ingame_Step notification. When steps are nonzero it ends any pet battle and
	/// applies regen as a share of the maximum; MaxHp 200 with HpRegen 0.02 restores 4 HP.
	/// </summary>
	private void checkStep() {
		if (DataMng.instance.GetSteps() != 0) {
			StageMng.instance.PetBattleFinishForce();
			// HP Regen
			if (DataMng.instance.GetPlayerOptions()[(int)Constant.Options.HpRegen] > 0) {
				RecoverHp(DataMng.instance.GetPlayerOptions()[(int)Constant.Options.MaxHp]*DataMng.instance.GetPlayerOptions()[(int)Constant.Options.HpRegen], false);
			}
			if (DataMng.instance.GetPlayerOptions()[(int)Constant.Options.MpRegen] > 0) {
				RecoverMp(DataMng.instance.GetPlayerOptions()[(int)Constant.Options.MaxMp]*DataMng.instance.GetPlayerOptions()[(int)Constant.Options.MpRegen], false);
			}
		}
	}

	public void SetCallerObject(GameObject obj) {
	}

	public void DelayCallAction(float sec, Constant.ActionType action, float data) {
		StartCoroutine( delayCallAction(sec, action, data) );
	}

	/// <summary>
	/// Movement is locked for the delay. Afterwards it stays locked only if the action left the
	/// player dead.
	/// </summary>
	private IEnumerator delayCallAction(float sec, Constant.ActionType action, float data) {
		mMoveLock = true;
		yield return new WaitForSeconds(sec);
		CallAction(action, data);

		mMoveLock = mCurrentState.Equals(Constant.CharacterState.Die);
	}

	/// <summary>
	/// A second call while already locked does not extend the lock.
	/// </summary>
	public void ForceLockByTime(float time) {
		if (!mForceLock) {
			StartCoroutine( forceLockByTime(time) );
		}
	}

	private IEnumerator forceLockByTime(float time) {
		mForceLock = true;
		yield return new WaitForSeconds(time);
		mForceLock = false;
	}

	/// <summary>
	/// A successful PetResist roll skips the whole effect.
	/// </summary>
	public void CallActionEx(Constant.ActionTypeEx action, int data) {
		switch( action ) {
		case Constant.ActionTypeEx.MPReduce:
			useMp(true, data);
			break;
		case Constant.ActionTypeEx.Nuffdamage:
			if (DataMng.instance.GetPlayerOptions()[(int)Constant.Options.PetResist] > 0 && Random.Range(0f, 1f) < DataMng.instance.GetPlayerOptions()[(int)Constant.Options.PetResist]) {
			}
			else {
				StageMng.instance.PlayerUI.OnActiveBuff(Constant.BuffInfo.Poison,1.0f);
				showEffect(Constant.EffectList.Nuff, 1.0f);
				// Poison halves outgoing damage and Slow halves the attack speed, each for 1 s.
				StartCoroutine (  DoNuff(action) );
			}
			break;
		case Constant.ActionTypeEx.Slow:
			if (DataMng.instance.GetPlayerOptions()[(int)Constant.Options.PetResist] > 0 && Random.Range(0f, 1f) < DataMng.instance.GetPlayerOptions()[(int)Constant.Options.PetResist]) {
			}
			else {
			StageMng.instance.PlayerUI.OnActiveBuff(Constant.BuffInfo.Sleep,1.0f);
			showEffect(Constant.EffectList.Slow, 1.0f);
			StartCoroutine ( DoNuff(action) );
			}
			break;
		case Constant.ActionTypeEx.Stun:
			if (DataMng.instance.GetPlayerOptions()[(int)Constant.Options.PetResist] > 0 && Random.Range(0f, 1f) < DataMng.instance.GetPlayerOptions()[(int)Constant.Options.PetResist]) {
			}
			else {
			if (!mCurrentState.Equals(Constant.CharacterState.Die)) {
				DataMng.instance.SetIsBattle(false);
				StageMng.instance.PlayerUI.OnActiveBuff(Constant.BuffInfo.Stun,1.0f);
				showEffect(Constant.EffectList.Stun, 1.0f);
				// Clearing the state lets Stuned replace any current state except game clear; the
				// 1.2 s force lock blocks input.
				mCurrentState = Constant.CharacterState.None;
				changeState(Constant.CharacterState.Stuned);
				ForceLockByTime(1.2f);
			}
			}
			break;
		}
	}

	private IEnumerator DoNuff(Constant.ActionTypeEx actionTypeEx) {
		if (actionTypeEx.Equals(Constant.ActionTypeEx.Slow)) {
			mNuffSpeed = 0.5f;
		}
		else if (actionTypeEx.Equals(Constant.ActionTypeEx.Nuffdamage))  {
			mNuffDmg = 0.5f;
		}
		yield return new WaitForSeconds(1f);
		if (actionTypeEx.Equals(Constant.ActionTypeEx.Slow)) {
			mNuffSpeed = 1;
		}
		else if (actionTypeEx.Equals(Constant.ActionTypeEx.Nuffdamage))  {
			mNuffDmg = 1;
		}
	}

	/// <summary>
	/// Called by monsters, items and stage refreshes. Attack flags are tested bitwise because
	/// actions combine several flags. Other actions are matched exactly. It returns true except
	/// when a chest cannot be opened.
	/// </summary>
	public bool CallAction(Constant.ActionType action, float data) {
		if ((action & Constant.ActionType.NormalAttack) == Constant.ActionType.NormalAttack) {
			calcHurt(action, data);
		}
		else if ((action & Constant.ActionType.MagicAttack) == Constant.ActionType.MagicAttack) {
			calcHurt(action, data);
		}
		else {
			switch( action ) {
			case Constant.ActionType.Refresh:
				UpdateSituation(data);
				break;
			case Constant.ActionType.UseStuff:
				// Negative data encodes a chest type (StuffEx); zero and above encode a StuffType.
				if (data < 0) {
					return applyStuffEx((Constant.StuffEx)(int)data);
				}
				else {
					applyStuff((Constant.StuffType)(int)data);	
				}
				break;
			case Constant.ActionType.Escape:
				Invoke("hideHPBar", 3.0f);
				// The attack loop reads this after the current swing to end battle.
				mReadyToIdle = true;
				break;
			case Constant.ActionType.Kill:
				Invoke("hideHPBar", 3.0f);
				mReadyToIdle = true;
				break;
			}
		}
		return true;
	}

	private void changeToIdleForDelay() {
		changeState(Constant.CharacterState.Idle);
		mMoveLock = false;
	}

	private bool applyStuffEx(Constant.StuffEx typeEx) {
		// Defaults match the wooden chest for unlisted types. A chest uses one key of its tier
		// (1-3); without one, toast 15 is shown and false is returned.
		int idx = 1;
		int message = 17;

		switch (typeEx) {
		case Constant.StuffEx.ChestWood:
			idx = 1;
			message = 17; 
			break;
		case Constant.StuffEx.ChestStone:
			idx = 2;
			message = 18;
			break;
		case Constant.StuffEx.ChestGold:
			idx = 3;
			message = 19;
			break;
		}

		if (UserdataContainer.instance.UseKey(idx)) {
			StageMng.instance.PlayerUI.OnShowToastMessage(message);
			StageMng.instance.PlayerUI.mTopInfoMng.PlayerInfoRefresh();
			return true;
		}
		else {
			StageMng.instance.PlayerUI.OnShowToastMessage(15);
			return false;
		}			
	}

	private void applyStuff(Constant.StuffType type) {
		switch( type ) {
		case Constant.StuffType.MarbleHP:
			// Marbles restore MaxHp (or MaxMp) × DASH_SENSOR_SPEED (0.20); with MaxHp 300 that is
			// 60.
			RecoverHp(DataMng.instance.GetPlayerOptions()[(int)Constant.Options.MaxHp]*DASH_SENSOR_SPEED, true);
			break;
		case Constant.StuffType.MarbleMP:
			RecoverMp(DataMng.instance.GetPlayerOptions()[(int)Constant.Options.MaxMp]*DASH_SENSOR_SPEED, true);
			break;
		case Constant.StuffType.TreasureChest:
			break;
		case Constant.StuffType.BuffAttack:
			DataMng.instance.AddBuffAttack();
			StageMng.instance.PlayerUI.PlayerBuffRefresh();
			break;
		case Constant.StuffType.BuffDefense:
			DataMng.instance.AddBuffDefense();
			StageMng.instance.PlayerUI.PlayerBuffRefresh();
			break;
		}
	}

	/// <summary>
	/// With one buff active only its effect is shown. With two, the effect shown now is hidden and
	/// the other active one shown, so they alternate on each showBuff tick. With none, or all
	/// three, every effect is hidden.
	/// </summary>
	private void showBuffEffect() {
		int bCnt = 0; // 현재 켜져있는 버프
		for (int i=0; i<3; i++) {
			if (mIsSkillBuff[i]) {
				bCnt++;
			}
		}

		if (bCnt == 1) {
			for (int i=0; i<3; i++) {
				if (mIsSkillBuff[i]) {
					BuffTransArr[i].gameObject.SetActive(true);
				}
				else {
					BuffTransArr[i].gameObject.SetActive(false);
				}
			}
		}
		else if (bCnt == 2) {
			int offIdx = -1;
			for (int i=0; i<3; i++) {
				if (BuffTransArr[i].gameObject.activeSelf) {
					BuffTransArr[i].gameObject.SetActive(false);
					offIdx = i;
				}
			}
			for (int i=0; i<3; i++) {
				if (i != offIdx && mIsSkillBuff[i]) {
					BuffTransArr[i].gameObject.SetActive(true);
				}
			}
		}
		else {
			for (int i=0; i<3; i++) {
				BuffTransArr[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Reruns every 0.5 s while any toggle buff is active, driving the alternation in
	/// showBuffEffect.
	/// </summary>
	private IEnumerator showBuff() {
		showBuffEffect();
		yield return new WaitForSeconds(0.5f);
		if (isBuffActivate(Constant.ActiveSkill.BlessedWeapon) || isBuffActivate(Constant.ActiveSkill.BlessedArmor) || isBuffActivate(Constant.ActiveSkill.Fury)) {
			StartCoroutine(showBuff());
		}
	}

	private void hideHPBar() {
		if (mHPProgressCtrl.gameObject != null && mHPProgressCtrl.gameObject.activeSelf) {
			mHPProgressCtrl.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Tints the skeleton for 0.1 s, then restores white.
	/// </summary>
	private void blink(Color color) {
		skeleton.SetColor(color);
		Invoke("blinkRecover", 0.1f);
	}

	private void blinkRecover() {
		skeleton.SetColor(Color.white);
	}

	/// <summary>
	/// Does nothing at 0 HP unless reviving. The amount is rounded up and passed as negative
	/// damage: 12.3 becomes -13.
	/// </summary>
	public void RecoverHp(float healhp, bool isShowEffect, bool isRevival = false) {
		if (DataMng.instance.GetHp() == 0 && !isRevival) return;

		if (isShowEffect) {
			SoundMng.instance.PlayEfx(Constant.SoundType.PlayerRecover);
			showEffect(Constant.EffectList.Heal);
		}

		hurtReaction( Mathf.CeilToInt(healhp) * -1, isRevival);
	}

	public void RecoverMp(float healmp, bool isShowEffect) {
		if (isShowEffect) {
			showEffect(Constant.EffectList.Heal);
		}

		// A pending label (such as DRAIN) is shown with the amount once, then cleared.
		if (mHurtStr.Equals(string.Empty)) {
			mText.Add((int)healmp, DataMng.ManaColor, 0);
		}else {
			mText.Add(mHurtStr + " " + ((int)healmp), DataMng.ManaColor, 0);
			mHurtStr = string.Empty;
		}
		// Negative mana in useMp restores MP, capped at MaxMp.
		useMp(true, -(int)healmp);
	}

	private void showEffectGuide(Vector3 pos) {
		GameObject temp;
		StageMng.instance.EffectPools[(int)Constant.EffectList.Guide].TryGetNextObject(pos, mZeroQuar, out temp);
		// The guide marker is drawn 5 orders behind the player.
		temp.GetComponentInChildren<SpriteRenderer>().sortingOrder = mMeshRenderer.sortingOrder-5;
		EFCtrl efCtrl = temp.GetComponent<EFCtrl>();
		efCtrl.Play(2.5f);
	} 

	private void showEffect(Constant.EffectList effectType, float duration = 0) {
		GameObject temp;

		if (effectType.Equals(Constant.EffectList.Stun)) {
			// The stun effect sits 0.4 higher; every effect is parented to the player so it
			// follows movement.
			StageMng.instance.EffectPools[(int)effectType].TryGetNextObject(EFtarget.position + new Vector3(0,0.4f,0), mZeroQuar, out temp);
		}
		else {
			StageMng.instance.EffectPools[(int)effectType].TryGetNextObject(EFtarget.position, mZeroQuar, out temp);
		}

		temp.transform.parent = transform;

		EFCtrl efCtrl = temp.GetComponent<EFCtrl>();

		efCtrl.Play(duration);
	} 

	public void callEventReward(Constant.EventRewardType eventReward) {
		switch( eventReward ) {
		case Constant.EventRewardType.TakeHp:
			SoundMng.instance.PlayEfx(Constant.SoundType.RewardPositive);
			// TakeHp refills to the truncated MaxHp.
			float addHp = (int)DataMng.instance.GetPlayerOptions()[(int)Constant.Options.MaxHp] - DataMng.instance.GetHp();
			RecoverHp(addHp, false);
			break;
		case Constant.EventRewardType.GiveHp:
			SoundMng.instance.PlayEfx(Constant.SoundType.RewardNegative);
			// GiveHp deals half the current HP by integer division, so 7 HP costs 3.
			hurtReaction(DataMng.instance.GetHp()/2);
			break;
		case Constant.EventRewardType.TakeMp:
			SoundMng.instance.PlayEfx(Constant.SoundType.RewardPositive);
			float addMp = (int)DataMng.instance.GetPlayerOptions()[(int)Constant.Options.MaxMp] - DataMng.instance.GetMp();
			RecoverMp(addMp, false);
			break;
		case Constant.EventRewardType.GiveMp:
			SoundMng.instance.PlayEfx(Constant.SoundType.RewardNegative);
			useMp(true, DataMng.instance.GetMp()/2);
			break;
		case Constant.EventRewardType.TakeBuff:
			DataMng.instance.AddRandomBuff();
			StageMng.instance.PlayerUI.PlayerBuffRefresh();
			break;
		case Constant.EventRewardType.GiveBuff:
			DataMng.instance.DeleteRandomBuff();
			StageMng.instance.PlayerUI.PlayerBuffRefresh();
			break;
		case Constant.EventRewardType.Bleeding:
			SoundMng.instance.PlayEfx(Constant.SoundType.RewardNegative);
			mHurtStr = "BLEED";
			// Event bleeding deals 5% of MaxHp per tick (at least 1) for 6 ticks. A new bleed
			// restarts the chain instead of stacking.
			float bleedDmg = DataMng.instance.GetPlayerOptions()[(int)Constant.Options.MaxHp]*0.05f;
			if (bleedDmg < 1) bleedDmg = 1;
			if (mBleedCoroutine == null) {
				StageMng.instance.PlayerUI.OnActiveBuff(Constant.BuffInfo.Bleeding,3.0f);
				mBleedCoroutine = StartCoroutine( bleeding((int)bleedDmg, 6) );
			}
			else {
				StopCoroutine(mBleedCoroutine);
				StageMng.instance.PlayerUI.OnActiveBuff(Constant.BuffInfo.Bleeding,3.0f);
				mBleedCoroutine = StartCoroutine( bleeding((int)bleedDmg, 6) );
			}
			break;
		}
			
	}

	public void SetIgnoreDmg(bool flag) {
		// Turning immunity on also stops a running bleed.
		if (flag && mBleedCoroutine != null) {
			StopCoroutine(mBleedCoroutine);
		}

		mIgnoreDmg = flag;
	}

	/// <summary>
	/// 0.5 s of damage immunity used by the backstep.
	/// </summary>
	private IEnumerator onIgnoreDmg() {
		mIgnoreDmg = true;
		yield return new WaitForSeconds(0.5f);
		mIgnoreDmg = false;
	}

	/// <summary>
	/// Only positive damage goes through reductions. Magic subtracts MagicPen; normal hits subtract
	/// MinDef (times the BlessedArmor value) unless IgnoreArmor is set. For 30 damage, MinDef 10
	/// and BlessedArmor 1.5, the result is 30 - 15 = 15.
	/// </summary>
	private void calcHurt(Constant.ActionType action, float damage) {
		if (damage > 0) {
			SoundMng.instance.PlayEfx(Constant.SoundType.PlayerHurt);
			Constant.EffectList effectType = Constant.EffectList.None;
			float originDamage = damage;

			if ((action & Constant.ActionType.MagicAttack) == Constant.ActionType.MagicAttack) {
				mHurtStr = "MAGIC";
				effectType = Constant.EffectList.HitMonMagic;
				mHurtColor = mMagicColor;
				damage -= DataMng.instance.GetPlayerOptions()[(int)Constant.Options.MagicPen];
			}
			else{
				effectType = Constant.EffectList.HitMonNormal;
				mHurtColor = mNormalColor;
				if ((action & Constant.ActionType.IgnoreArmor) == Constant.ActionType.IgnoreArmor) {
					mHurtStr = "PIERCE";
					showEffect(Constant.EffectList.BlockPierce);
				}
				else if( DataMng.instance.GetPlayerOptions()[(int)Constant.Options.MinDef] > 0 ) {
					float val = DataMng.instance.GetPlayerOptions()[(int)Constant.Options.MinDef];
					if (isBuffActivate(Constant.ActiveSkill.BlessedArmor)) {
						for (int i=0; i<2; i++) {
							if (mEquipSkillInfo[i] != null && mEquipSkillInfo[i].skill_no == (int)Constant.ActiveSkill.BlessedArmor) {
								val *= Constant.ActiveSkillMetas[(int)Constant.ActiveSkill.BlessedArmor-1].GetVal(mEquipSkillInfo[i].skill_level);
							}
						}
					}
					damage -= val;
				}
			}

			// 데미지가 0보다 낮아지면 무조건 0 처리
			if (damage < 0) {
				effectType = Constant.EffectList.None;
				damage = 0;
			}
			else {
				// 차단 처리를 해준다.
				if (mIsSkillEvade || Random.Range(0f, 1f) < DataMng.instance.GetPlayerOptions()[(int)Constant.Options.DefenseChance] ) {
					effectType = Constant.EffectList.None;
					showEffect(Constant.EffectList.Block);
					mText.Add("BLOCK", Color.gray, 0);
					return;
				}

				// 치명타 처리를 해준다.
				if ( (action & Constant.ActionType.Critical) == Constant.ActionType.Critical) {
					// The critical effect replaces the normal hit effect.
					effectType = Constant.EffectList.None;
					showEffect(Constant.EffectList.Critical);
					mHurtStr = "CRIT";
				}

				// 스턴 처리를 해준다.
				if ( (action & Constant.ActionType.Stun) == Constant.ActionType.Stun) {
					if (!mCurrentState.Equals(Constant.CharacterState.Die)) {
						mText.Add("STUN", Color.yellow, 0);
						StageMng.instance.PlayerUI.OnActiveBuff(Constant.BuffInfo.Stun,1.0f);
						showEffect(Constant.EffectList.Stun, 1.0f);
						DataMng.instance.SetIsBattle(false);
						mCurrentState = Constant.CharacterState.None;
						changeState(Constant.CharacterState.Stuned);
						ForceLockByTime(1.2f);
					}
				}

				if ( (action & Constant.ActionType.HPAbsorb) == Constant.ActionType.HPAbsorb) {
				}
				if ( (action & Constant.ActionType.MPAbsorb) == Constant.ActionType.MPAbsorb) {
				}

				if ( (action & Constant.ActionType.Bleeding) == Constant.ActionType.Bleeding) {
					mHurtStr = "BLEED";
					// A hit bleed deals 10% of the reduced damage per tick, at least 1.
					float bleedDmg = damage * 0.1f;
					if (bleedDmg < 1) bleedDmg = 1;
					if (mBleedCoroutine == null) {
						StageMng.instance.PlayerUI.OnActiveBuff(Constant.BuffInfo.Bleeding,3.0f);
						mBleedCoroutine = StartCoroutine( bleeding((int)bleedDmg, 6) );
					}
					else {
						StopCoroutine(mBleedCoroutine);
						StageMng.instance.PlayerUI.OnActiveBuff(Constant.BuffInfo.Bleeding,3.0f);
						mBleedCoroutine = StartCoroutine( bleeding((int)bleedDmg, 6) );
					}
				}


				if (!effectType.Equals(Constant.EffectList.None)) {
					showEffect(effectType);
				}


				// 리플렉팅
				if (DataMng.instance.GetPlayerOptions()[(int)Constant.Options.Reflect] > 0) {
					// Reflect is based on the damage before reductions and is sent to the side
					// stored in mAttackDirectIdx.
					sendAttack(Constant.ActionType.Reflect, originDamage*DataMng.instance.GetPlayerOptions()[(int)Constant.Options.Reflect]);
				}
			}
		}

		hurtReaction((int)damage);
	}

	/// <summary>
	/// The first tick lands at once, the rest every 0.5 s; step 6 gives 6 ticks. Each link stores
	/// its own handle so StopCoroutine always targets the running one.
	/// </summary>
	private IEnumerator bleeding(int damage, int step) {
		hurtReaction(damage);
		showEffect(Constant.EffectList.UserBlood);
		yield return new WaitForSeconds(0.5f);
		step--;
		if (step > 0) {
			mBleedCoroutine = StartCoroutine(bleeding(damage,step));
		}
		else {
			mBleedCoroutine = null;
		}
	}

	/// <summary>
	/// Positive mana spends and negative restores. Without force a cost above the current MP fails
	/// and changes nothing. The result is clamped to 0..MaxMp: MP 90, max 100, mana -30 gives 100.
	/// </summary>
	private bool useMp(bool force, int mana) {
		// 마력이 충분하거나 조작으로 마력을 줄이는 경우만 Mp가 변화한다.
		if (mana > DataMng.instance.GetMp() && !force) {
			return false;
		}

		if (DataMng.instance.GetMp()-mana > (int)DataMng.instance.GetPlayerOptions()[(int)Constant.Options.MaxMp]) {
			DataMng.instance.SetMp((int)DataMng.instance.GetPlayerOptions()[(int)Constant.Options.MaxMp]);
		}
		else if (DataMng.instance.GetMp()-mana > 0) {
			DataMng.instance.SetMp(DataMng.instance.GetMp()-mana);
		}
		else {
			DataMng.instance.SetMp(0);
		}

		StageMng.instance.PlayerUI.PlayerInfoRefresh();
		return true;
	}

	/// <summary>
	/// Colour for the floating number, chosen by the pending label.
	/// </summary>
	private Color getHurtColor() {
		if (mHurtStr.Equals("CRIT")) {
			return Color.yellow;
		}
		else if (mHurtStr.Equals("PIERCE")) {
			return Color.yellow;
		}
		else if (mHurtStr.Equals("MAGIC")) {
			return Color.magenta;
		}
		else {
			return Color.red;
		}
	}

	/// <summary>
	/// Positive damage hurts and negative heals. Nothing happens once HP is 0 unless reviving.
	/// Autoplay turns all of it to 0, and immunity blocks only positive damage.
	/// </summary>
	private void hurtReaction(int damage, bool isRevival = false) {
		if (!isRevival && DataMng.instance.GetHp() == 0) {
			return;
		}

		CancelInvoke("hideHPBar");

		if (DataMng.instance.AutoPlayMode) {
			damage = 0;
		}

		if (damage == 0) {
			mText.Add("0", Color.gray, 0);
		}
		else {
			if (damage > 0) {
				if (mIgnoreDmg) {
					return;
				}

				if (mHurtStr.Equals(string.Empty)) {
					mText.Add(Mathf.Abs(damage), Color.red, 0);
				}
				else {
					mText.Add(mHurtStr + " " + Mathf.Abs(damage), getHurtColor(), 0);
					mHurtStr = string.Empty;
				}
				// Uses the colour from the last calcHurt, so other damage sources reuse it.
				blink(mHurtColor);
			}
			else {
				if (mHurtStr.Equals(string.Empty)) {
					mText.Add(Mathf.Abs(damage), Color.green, 0);
				}else {
					mText.Add(mHurtStr + " " + Mathf.Abs(damage), Color.green, 0);
					mHurtStr = string.Empty;
				}
			}

			mHPProgressCtrl.gameObject.SetActive(true);

			// HP is clamped to MaxHp. Reaching 0 locks movement, ends battle, plays the ReadyToDie
			// clip and reports death 0.5 s later through OnDying.
			if (DataMng.instance.GetHp()-damage > (int)DataMng.instance.GetPlayerOptions()[(int)Constant.Options.MaxHp]) {
				DataMng.instance.SetHp((int)DataMng.instance.GetPlayerOptions()[(int)Constant.Options.MaxHp]);
				mHPProgressCtrl.Set(1,true);
			}
			else if (DataMng.instance.GetHp()-damage > 0) {
				DataMng.instance.SetHp(DataMng.instance.GetHp()-damage);
				mHPProgressCtrl.Set(DataMng.instance.GetHp() / DataMng.instance.GetPlayerOptions()[(int)Constant.Options.MaxHp],true);
			}
			else {
				DataMng.instance.SetHp(0);
				mHPProgressCtrl.Set(0,true);
				mMoveLock = true;
				DataMng.instance.SetIsBattle(false);
				mCurrentState = Constant.CharacterState.Die;
				forceChangeAnim(READYTODIE,false, 1).Complete += e => {
				};
				Invoke("OnDying", 0.5f);
			}

			StageMng.instance.PlayerUI.PlayerInfoRefresh();

			// 튜토리얼 중에 체력이 절반 아래로 떨어지면 강제로 풀회복
			if (DataMng.instance.GetTutorial() && DataMng.instance.GetHp() < DataMng.instance.GetPlayerOptions()[(int)Constant.Options.MaxHp]/2) {
				float addHp = (int)DataMng.instance.GetPlayerOptions()[(int)Constant.Options.MaxHp] - DataMng.instance.GetHp();
				RecoverHp(addHp, true);
			}
		}
	}

	public void InputDown(int direction) {
		mDirectIdx = direction;
		// Keeps the first press time while held, so repeated down events do not restart it.
		if (mPressTime.Equals(0)) {
			mPressTime = Time.time;
		}
		tryWalk();
	}

	public void InputUp(int direction) {
		// Arms the second-press request for this direction in tryWalk.
		mPreviousDirecctIdx = direction;
		mPressTime = 0;
	}

	private void releaseLock() {
		// Clears the walk lock only when no force or skill lock is active.
		if (!mForceLock && mMoveLock && !mSkillLock) {
			mMoveLock = false;
		}
	}

	private void checkInput() {
		if (mPressTime > 0) {
			tryWalk();
		}
	}

	/// <summary>
	/// Picks the weapon skin from the equipment. An entry with state 8 (and state below 100)
	/// becomes the weapon and counts once; a state-9 entry whose meta type is 1 also counts. A
	/// count of 2 gives "AllHand"; no weapon gives "Fist"; otherwise the text before the first '_'
	/// of the weapon image name is used.
	/// </summary>
	private void ApplyAnimation() {
		int twoHandCount = 0;
		Equipment weapon = null;
		foreach( Equipment equip in UserdataContainer.instance.Equip ) {
			if ( equip.state < 100 ) {
				if (equip.state.Equals(8)) {
					weapon = equip;
					twoHandCount++;
				}
				else if (equip.state.Equals(9) && MetadataContainer.instance.EquipMetas[equip.id].type.Equals(1)) {
					twoHandCount++;
				}
			}
		}

		mWeaponSkinName = string.Empty;

		if (weapon == null) {
			mWeaponSkinName = "Fist";
		}else if (twoHandCount == 2) {
			mWeaponSkinName = "AllHand";
		}else {
			string[] outStr;
			outStr = MetadataContainer.instance.EquipMetas[weapon.id].img_name.Split('_');
			if (outStr != null) {
				mWeaponSkinName = outStr[0];
			}
		}

		mIdleAnim = IDLE+mWeaponSkinName;
		mWalkAnim = WALK+mWeaponSkinName;
		// Skill clips are named "Skill" + skill number + "_" + skin, e.g. Skill3_Fist; an empty
		// slot falls back to the idle clip.
		if (mEquipSkillInfo[0] != null) {
			mSkillAnim[0] = SKILL+mEquipSkillInfo[0].skill_no+"_"+mWeaponSkinName;
		}
		else {
			mSkillAnim[0] = IDLE+mWeaponSkinName;
		}

		if (mEquipSkillInfo[1] != null) {
			mSkillAnim[1] = SKILL+mEquipSkillInfo[1].skill_no+"_"+mWeaponSkinName;
		} else {
			mSkillAnim[1] = IDLE+mWeaponSkinName;
		}

		mBackSkillAnim = "Skill8_" + mWeaponSkinName;
		mAttack1Anim = "Attack1_" + mWeaponSkinName;
		mAttack2Anim = "Attack2_" + mWeaponSkinName;
		mStunAnim = "Stun_" + mWeaponSkinName;

		// Clearing the state forces changeState to set the idle clip of the new skin even if
		// already idle.
		mCurrentState = Constant.CharacterState.None;
		changeState(Constant.CharacterState.Idle);
	}

	/// <summary>
	/// Data events: load and equip changes rebuild the animation names; each step runs regen.
	/// </summary>
	public void OnNotify(Constant.DataEvent e) {
		switch( e ) {
		case Constant.DataEvent.None:
		case Constant.DataEvent.Loading_User_Finish:
		case Constant.DataEvent.Item_Equip_Finish:
			ApplyAnimation();
			break;
		case Constant.DataEvent.Ingame_Step:
			checkStep();
			break;
		}
	}

	private void OnDying() {
		// The death report is skipped only when damage is ignored and HP is above 0.
		if (!mIgnoreDmg || DataMng.instance.GetHp() == 0) {
			DataMng.instance.UpdateLoadingState(Constant.DataEvent.Ingame_PlayerDie);
		}
	}
}
