/*
 * Drives one monster on a tile: it sets up stats and Spine animations, takes hits from the player,
 * attacks back, and dies with rewards and cleanup. Init must run after Start has built the attack
 * clip list; it then registers the monster as a data observer and creates its HUD text. Combat
 * flows in through CallAction, then prepareHurt, calcHurt and hurtReaction, which may reach
 * tryDying and doDying. Outgoing attacks are fired by Spine events in HandleEvent, while the
 * doBattle loop keeps requesting the Attack state through changeState. The shared situ object
 * holds what sits next to the monster, and knockback reads it to decide where the monster goes.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using static Constant;

public class MonCtrl : MonoBehaviour, IObserver, IAction
{
	/// <summary>
	/// Clip names "Attack1".."AttackN", built in Start from the clips the skeleton actually has;
	/// mAttackIdx indexes it.
	/// </summary>
	private string[] ATTACK_ANIMATION;
	/// <summary>
	/// Number of attack clips (1 to 3); mAttackIdx is rolled in [0, mAttackCount) at Init and after
	/// each finished attack.
	/// </summary>
	private int mAttackCount;
	private int mAttackIdx;
	private Vector3 mScaleVal;
	public static string IDLE_ANIMATION = "Idle";
	public static string DIE_ANIMATION = "Die";
	public static string SLEEP_ANIMATION = "Sleep";
	public static string AWAKE_ANIMATION = "Awake";
	public static string HEAL_ANIMATION = "Heal";
	public static string STUN_ANIMATION = "Stuned";
	public static string SUICIDE_ANIMATION = "Attack3";
	/// <summary>
	/// One-shot label such as "CRITICAL" or "BLEED"; the next number shown by hurtReaction or
	/// recoverMp is prefixed with it, and the label is then cleared.
	/// </summary>
	private string mHurtStr;

	public GameObject HUDprefab;
	public Transform HUDtarget;
	public Transform EFtarget;
	Vector3 HpbarOffset = new Vector3 (0f, -0.2f, 0f);
	Vector3 BattleOffset = new Vector3 (0f, -0.2f, 0f);
	
	private HUDText mText;
	
	private Color mNormalHurt = new Color (1, 0, 0, 1);
	
	public MonRangeSens RangeSense;
	
	CharacterState mCurrentState;
	
    private SkeletonAnimation skeletonAnimation;
    public Spine.AnimationState spineAnimationState;
    public Skeleton skeleton;
	
	int mId;
	MonsterType mType;
	bool mIsAggro;
	bool mIsBack;
	bool mIsStun;
	/// <summary>
	/// Falls back to the idle clip in Start when the skeleton has no "Stuned" animation.
	/// </summary>
	string mStunAnimation = STUN_ANIMATION;
	/// <summary>
	/// True only for the monster names listed in Start; changeState then swaps a normal attack for
	/// the suicide clip at low HP.
	/// </summary>
	bool mIsAbleSuicide;
	bool mIsDying;
	/// <summary>
	/// Kept so that a new bleed can stop the running one, and so that a player death can stop it.
	/// </summary>
	Coroutine mBleedCoroutine;
	Coroutine mBattleCoroutine;
	
	/// <summary>
	/// Both flags are switched on and off by Spine events in HandleEvent, so they are active only
	/// during the matching part of an animation.
	/// </summary>
	bool mReflect;
	bool mDefense;
	float mBuffDefense;
	
	/// <summary>
	/// Sign of (monster x − player x), fixed on the first hit: +1 means the monster is right of the
	/// player. 0 means not yet set, and UpdateAggro(false) resets it to 0.
	/// </summary>
	int mSign;
	int mDirection;
	
	UIProgressBar mHPProgressCtrl;
	/// <summary>
	/// Neighbour info (tag, position, collider, scripts) pushed in through UpdateMonSituation;
	/// tryKnockback reads it and it is cleared whenever the sprite flips or moves.
	/// </summary>
	MonSituation situ = new MonSituation ();
	
	/// <summary>
	/// Per-option stat array indexed by Options; it stays null for mimics (negative ids), which
	/// take their stats from the player instead.
	/// </summary>
	float[] mMonsterOptions;
	int mMaxHp;
	int mHp;
	int mDamage;
	float mAttackSpd;
	
	/// <summary>
	/// Held from the start of a knockback until its tween completes, so a second knockback waits
	/// instead of overlapping.
	/// </summary>
	bool mMoveLock;

	MeshRenderer mMeshRenderer;
	static Quaternion mZeroQuar = new Quaternion ();
	
	/// <summary>
	/// Alpha ramp from 0 to 1 in steps of 0.2; fade walks an index through it.
	/// </summary>
	static Color[] mFadeColor = new Color[] {
		new Color (1f, 1f, 1f, 0.0f),
		new Color (1f, 1f, 1f, 0.2f),
		new Color (1f, 1f, 1f, 0.4f),
		new Color (1f, 1f, 1f, 0.6f),
		new Color (1f, 1f, 1f, 0.8f),
		new Color (1f, 1f, 1f, 1f)
	};

	/// <summary>
	/// Drop chance per roll, row chosen by total portal count − 1 and column by the reward type's
	/// integer value. The third column is 1.0 in every row, so the type mapped to it always passes
	/// the roll.
	/// </summary>
	public static float[,] RewardPoten = new float[,]{
		{0.25f, 0.5f, 1.0f},	//1단계
		{0.12f, 0.24f, 1.0f},	//2단계
		{0.08f, 0.16f, 1.0f},	//3단계
		{0.02f, 0.10f, 1.0f},	//4단계
	};
	
	bool mIsMimic;
	bool mIsPetAttack;
	bool mIsPetHeal;
	/// <summary>
	/// Set by the Suicide event so the Die state skips the Die clip and deactivates after a fixed
	/// delay instead.
	/// </summary>
	bool mIsSkipDie;
	bool mIsStageBoss;
	
	MonSens mMonSens;
	
	/// <summary>
	/// Cached here because sorting layer, sorting order and the summon color tween all write to
	/// this renderer.
	/// </summary>
	void Awake ()
	{
		mMeshRenderer = transform.GetComponentInChildren<MeshRenderer> ();
	}

	void OnDestroy ()
	{
	}

	void Start ()
	{
        // 1. Get reference to the SkeletonAnimation component.
         skeletonAnimation = GetComponentInChildren<SkeletonAnimation> ();

		// 1-1. Get reference to the AnimationState component.
        this.spineAnimationState = skeletonAnimation.AnimationState;
        // Named Spine events (hits, suicide, reflect and defense windows, debuffs) are routed to
        // HandleEvent.
        this.spineAnimationState.Event += HandleEvent;
        // On any clip completion, only the Awake state reacts, by starting the battle loop; Die is
        // handled by its own track-entry callback.
        this.spineAnimationState.Complete += (trackEntry) => {
			switch (mCurrentState) {
			case CharacterState.Die :
				break;
			case CharacterState.Awake :
				StartCoroutine (doBattle ());
				break;
			default :
				break;
			}
        };	
		// 2. Get reference to the Skeleton.
        this.skeleton = skeletonAnimation.Skeleton;
		
		// Attack1 is assumed to exist, and each Attack2 or Attack3 clip adds one, e.g. a skeleton
		// with Attack1 and Attack2 gives a count of 2.
		mAttackCount = 1;
		bool hasStunAnimation = false;
		foreach (Spine.Animation anim in this.skeleton.data.Animations) {
			if (anim.name.Equals ("Attack2")) {
				mAttackCount++;
			} else if (anim.name.Equals ("Attack3")) {
				mAttackCount++;
			} else if (anim.name.Equals ("Stuned")) {
				hasStunAnimation = true;
			}
		}
		if (!hasStunAnimation) {
			mStunAnimation = MonCtrl.IDLE_ANIMATION;
		}
		// Names are generated, not read from the skeleton, so a skeleton with Attack3 but no
		// Attack2 still yields "Attack1","Attack2".
		ATTACK_ANIMATION = new string[mAttackCount];
		for (int i = 1; i <= mAttackCount; i++) {
			ATTACK_ANIMATION [i - 1] = "Attack" + i;
		}
		// For the listed monsters slot 2 is replaced with "Attack1", so "Attack3" plays only as
		// SUICIDE_ANIMATION, never as a regular attack.
		if (!name.Contains ("Monster0108") && !name.Contains ("Monster0109") && !name.Contains ("Monster0110") && !name.Contains ("Monster0208") && !name.Contains ("Monster0209") && !name.Contains ("Monster0210") && !name.Contains ("Monster0503")) {
			mIsAbleSuicide = false;
		} else {
			ATTACK_ANIMATION [2] = "Attack1";
			mIsAbleSuicide = true;
		}
		mMonSens = GetComponentInChildren<MonSens> ();
	}

	void Update ()
	{
	}

	/// <summary>
	/// Resets every per-spawn flag and computes HP, damage and attack speed. Negative ids are
	/// mimics that start asleep; others read monster metadata and start idle. It then sets facing,
	/// sorting and the HUD. It may run again on a reused object, which is why all flags are
	/// reassigned here.
	/// </summary>
	public void Init (int monsterId, MonsterType type, bool isShow, bool isStageBoss)
	{
		if (DataMng.instance != null) {
			DataMng.instance.AddObserver (this);
		}
        
		mId = monsterId;
		
		// In game mode 3 the id is shifted by dungeon step, e.g. a Stand monster with id 5 at step
		// 2 becomes 5 + 34 + 40 = 79; type None is left unchanged.
		if (UserdataContainer.instance.InGameSettingInfo.game_mode == 3) {
			if (type.Equals (MonsterType.Stand)) {
				mId += 34 + StageMng.instance.GetDungeonSteps () * 20;
			} else if (!type.Equals (MonsterType.None)) {
				mId += 60 + StageMng.instance.GetDungeonSteps () * 20;
			}
		}
		
		mType = type;
		mIsDying = false;
		mIsAggro = false;
		mIsStun = false;
		mIsBack = false;
		mReflect = false;
		mDefense = false;
		mBuffDefense = 1f;
		// Saved so resetMonster can undo the random flip and the knockback shrink.
		mScaleVal = transform.localScale;
		mHurtStr = string.Empty;

		mIsStageBoss = isStageBoss;

		transform.parent.tag = Tags.Monster.ToString ();
		mIsSkipDie = false;
		
		mMoveLock = false;
		mSign = 0;
		// The first attack clip is random, so monsters of one kind don't open with the same move.
		mAttackIdx = UnityEngine.Random.Range (0, mAttackCount);

		// Returning here leaves mText, sorting order, stats and state unset for this spawn.
		if (HUDRoot.go == null) {
			return;	// 빠른 방 이동으로 인하여 Destroy된 경우 처리를 안해줌
		}
		GameObject obj = NGUITools.AddChild (HUDRoot.go, HUDprefab);
		mText = obj.GetComponentInChildren<HUDText> ();

		UIFollowTarget follow = obj.AddComponent<UIFollowTarget> ();
		follow.target = HUDtarget; // target of interest here

		// Sorting order comes from the tile collider's y plus its offset, so monsters lower on
		// screen draw in front.
		CircleCollider2D col = transform.parent.GetComponentInChildren<CircleCollider2D> ();
		if (col != null) {
			adjustOrder (col.transform.position.y + col.offset.y);
		}
		else {
			Debug.Log ("ERROR Tile Collider null in monster");
		}
		

		mCurrentState = CharacterState.None;
		// Mimic stats are fractions of the player's, e.g. player max HP 1000 gives MimicWood 100,
		// MimicStone 142 and MimicGold 250, before difficulty scaling.
		if (mId < 0) {
			switch ((MonsterEx)mId) {
			case MonsterEx.MimicWood :
				mMaxHp = (int)(DataMng.instance.GetPlayerOptions () [(int)Options.MaxHP] / 10f);
				mDamage = (int)(DataMng.instance.GetPlayerOptions () [(int)Options.AttackDamage] / 2.2f + DataMng.instance.GetPlayerOptions () [(int)Options.Deffense] * 0.6);
				mAttackSpd = 1.0f;
				break;
			case MonsterEx.MimicStone :
				mMaxHp = (int)(DataMng.instance.GetPlayerOptions () [(int)Options.MaxHP] / 7f);
				mDamage = (int)(DataMng.instance.GetPlayerOptions () [(int)Options.AttackDamage] / 1.8f + DataMng.instance.GetPlayerOptions () [(int)Options.Deffense] * 0.6);
				mAttackSpd = 1.0f;
				break;
			case MonsterEx.MimicGold :
				mMaxHp = (int)(DataMng.instance.GetPlayerOptions () [(int)Options.MaxHP] / 4f);
				mDamage = (int)(DataMng.instance.GetPlayerOptions () [(int)Options.AttackDamage] / 1.4f + DataMng.instance.GetPlayerOptions () [(int)Options.Deffense] * 0.6);
				mAttackSpd = 1.0f;
				break;
			}

			// Difficulty scales HP and damage by 1 + difficulty × step constant and adds to attack
			// speed linearly.
			mMaxHp = (int)(mMaxHp * (1f + StageMng.instance.GetDifficulty () * StageMng.STEP_INCREASE_HP));
			mHp = mMaxHp;
			mAttackSpd += StageMng.instance.GetDifficulty () * StageMng.STEP_INCREASE_SPD;
			mDamage = (int)(mDamage * (1 + StageMng.instance.GetDifficulty () * StageMng.STEP_INCREASE_DMG));
			
			changeState (CharacterState.Sleep);
		} else {
			// StandBig shares the Stand metadata row; its extra size is applied later through the
			// BIG_* multipliers.
			int tid = (int)mType;
			if (tid == (int)MonsterType.StandBig) {
				tid = (int)MonsterType.Stand;
			}
			// Each metadata row holds seven (option id, value) pairs, and each value is written
			// into its option slot. Slots not named by the row stay 0, which later code reads as
			// "option absent".
			mMonsterOptions = new float[Constant.OPTION_COUNT];
			mMonsterOptions [MetadataContainer.instance.MonsterMetas.Find (x => x.id == mId && x.type == tid).option_id1] = MetadataContainer.instance.MonsterMetas.Find (x => x.id == mId && x.type == tid).option_val1;
			mMonsterOptions [MetadataContainer.instance.MonsterMetas.Find (x => x.id == mId && x.type == tid).option_id2] = MetadataContainer.instance.MonsterMetas.Find (x => x.id == mId && x.type == tid).option_val2;
			mMonsterOptions [MetadataContainer.instance.MonsterMetas.Find (x => x.id == mId && x.type == tid).option_id3] = MetadataContainer.instance.MonsterMetas.Find (x => x.id == mId && x.type == tid).option_val3;
			mMonsterOptions [MetadataContainer.instance.MonsterMetas.Find (x => x.id == mId && x.type == tid).option_id4] = MetadataContainer.instance.MonsterMetas.Find (x => x.id == mId && x.type == tid).option_val4;
			mMonsterOptions [MetadataContainer.instance.MonsterMetas.Find (x => x.id == mId && x.type == tid).option_id5] = MetadataContainer.instance.MonsterMetas.Find (x => x.id == mId && x.type == tid).option_val5;
			mMonsterOptions [MetadataContainer.instance.MonsterMetas.Find (x => x.id == mId && x.type == tid).option_id6] = MetadataContainer.instance.MonsterMetas.Find (x => x.id == mId && x.type == tid).option_val6;
			mMonsterOptions [MetadataContainer.instance.MonsterMetas.Find (x => x.id == mId && x.type == tid).option_id7] = MetadataContainer.instance.MonsterMetas.Find (x => x.id == mId && x.type == tid).option_val7;
			
			// From cycle 1 on, non-boss stats grow by cycle^1.2, e.g. cycle 2 gives (2×2)^0.6 ≈
			// 2.3 times each CYCLE_BASE constant. Damage types that are 0 stay 0, so a purely
			// physical monster gains no magic damage.
			if (!mType.Equals (MonsterType.Boss) && StageMng.instance.GetStageCycle () > 0) {
				float stage = Mathf.Pow ((StageMng.instance.GetStageCycle () * StageMng.instance.GetStageCycle ()), 0.6f);
				mMonsterOptions [(int)Options.MaxHP] += StageMng.CYCLE_BASE_HP * stage;
				mMonsterOptions [(int)Options.Deffense] += StageMng.CYCLE_BASE_ARMOR * stage;
				if (mMonsterOptions [(int)Options.AttackDamage] > 0) {
					mMonsterOptions [(int)Options.AttackDamage] += StageMng.CYCLE_BASE_DMG * stage;
				}
				if (mMonsterOptions [(int)Options.MagicDamage] > 0) {
					mMonsterOptions [(int)Options.MagicDamage] += StageMng.CYCLE_BASE_MDMG * stage;
				}
			}
			
			mMaxHp = (int)mMonsterOptions [(int)Options.MaxHP];
			mAttackSpd = mMonsterOptions [(int)Options.AttackSpeed];
			mDamage = (int)mMonsterOptions [(int)Options.AttackDamage];
			
			// Stage bosses use only their own multipliers and skip both the big-monster and the
			// difficulty scaling.
			if (mIsStageBoss) {
				mMaxHp = (int)(mMaxHp * (1.0f + StageMng.STAGEBOSS_INCREASE_HP));
				mAttackSpd += StageMng.STAGEBOSS_INCREASE_SPD;
				mDamage = (int)(mDamage * (1.0f + StageMng.STAGEBOSS_INCREASE_DMG));
			} else {
				if (mType.Equals (MonsterType.StandBig)) {
					mMaxHp = (int)(mMaxHp * (1.0f + StageMng.BIG_INCREASE_HP));
					mDamage = (int)(mDamage * (1.0f + StageMng.BIG_INCREASE_DMG));	
				}
				
				mMaxHp = (int)(mMaxHp * (1f + StageMng.instance.GetDifficulty () * StageMng.STEP_INCREASE_HP));
				mAttackSpd += StageMng.instance.GetDifficulty () * StageMng.STEP_INCREASE_SPD;
				mDamage = (int)(mDamage * (1 + StageMng.instance.GetDifficulty () * StageMng.STEP_INCREASE_DMG));
			}
			mHp = mMaxHp;
			
			changeState (CharacterState.Idle);
		}
		
		transform.position = new Vector3 (transform.position.x, transform.position.y, 0.5f);
		
		// Mimics mark their tile Unknown rather than Monster, presumably so they look like a
		// non-monster until woken.
		if (this.name.Contains ("Mimic")) {
			mIsMimic = true;
			transform.parent.tag = Tags.Unknown.ToString ();
		} else {
			mIsMimic = false;
		}
		
		// random Reverse
		if (mId > 0 && UnityEngine.Random.Range (0f, 1f) < 0.5f) {
			situ.Clear ();
			transform.localScale = new Vector3 (transform.localScale.x * -1, transform.localScale.y, 1);
		}
		
		// Stage bosses keep their layer until OnNotify reveals them once the player is close.
		if (!mIsStageBoss && isShow == true) {
			changeSortingLayer (SortingLayers.OnGround);
		}

		hideHPBar ();
	}

	/// <summary>
	/// Returns the object to a neutral state for reuse: coroutines and invokes stop, the observer
	/// is removed, color, scale and sorting are restored, and the HUD objects are destroyed.
	/// </summary>
	void resetMonster ()
	{		
		StopAllCoroutines ();
		CancelInvoke ();
		
		// Bosses stop here, so they stay registered as observers and keep their HUD text, scale
		// and sorting layer.
		if (mType.Equals (MonsterType.Boss)) {
			return;
		}

		if (DataMng.instance != null) {
			DataMng.instance.RemoveObserver (this);
		}

		if (this.skeleton != null) {
			this.skeleton.SetColor (mFadeColor [5]);
		}
		blinkRecover ();
		
		hideHPBar ();

		if (mText != null) {
			Destroy (mText.GetComponentInParent<UIFollowTarget> ().gameObject);
		}
		transform.localScale = mScaleVal;
		
		situ.Clear ();
		
		changeSortingLayer (SortingLayers.Default);
	}

	public void DeactiveMon ()
	{
		resetMonster ();

		gameObject.SetActive (false);
	}

	#region=== 하위 클래스에서 사용 ===
	public void SetCallerObject (GameObject obj)
	{
        
	}
	#endregion

	/// <summary>
	/// inout is the step (+1 fades in, −1 fades out) and idx is the starting index into mFadeColor.
	/// </summary>
	public void Fade (int inout, int idx)
	{
		StartCoroutine (fade (inout, idx));
	}

	/// <summary>
	/// One step every 0.15 s. E.g. Fade(-1, 5) sets alpha 1, 0.8 … 0, and when the index reaches −1
	/// the monster is deactivated. Fade(1, 0) runs up to full alpha and stops at FadeLevel.Count.
	/// </summary>
	IEnumerator fade (int inout, int idx)
	{
		yield return new WaitForSeconds (0.15f);
		if (this.skeleton != null) {
			this.skeleton.SetColor (mFadeColor [idx]);
		}
		idx += inout;
		if (idx < ( int )( FadeLevel.Count ) && idx >= 0) {
			StartCoroutine (fade (inout, idx));
		} else if (idx == -1) {
			DeactiveMon ();
		}
	}

	#region=== inter actoin ===
	public void CallActionEx (ActionTypeEx action, int data)
	{
	}
	
	/// <summary>
	/// Entry point for actions aimed at this monster. It returns false, doing nothing, while dying
	/// or inactive. Hit flags are tested first, in the order NormalAttack, Critical, Reflect, so a
	/// combined flag value takes the first branch; other actions must match a single value exactly.
	/// </summary>
	public bool CallAction (ActionType action, float data)
	{
		if (mIsDying || this.gameObject == null || !this.gameObject.activeSelf) {
			return false;
		}

		if ((action & ActionType.NormalAttack) == ActionType.NormalAttack) {
			prepareHurt (action, data);
		} else if ((action & ActionType.Critical) == ActionType.Critical) {
			prepareHurt (action, data);
		} else if ((action & ActionType.Reflect) == ActionType.Reflect) {
			prepareHurt (action, data);
		} else {
			switch (action) {
			case ActionType.SkillSmash :
				prepareHurt (action, data);
				break;
			case ActionType.SkillThrust :
				// The knockback coroutine waits a frame before acting, so the damage below lands
				// first.
				StartCoroutine (tryKnockback ());
				prepareHurt (action, data);
				break;
			case ActionType.UseStuff :
				// The float carries the stuff type as an integer.
				applyStuff ((StuffType)(int)data);
				break;
			case ActionType.Request :
				// A zero-damage hit returns early in calcHurt, so this only triggers the
				// first-contact facing and aggro path in prepareHurt before the player refresh
				// half a second later.
				prepareHurt (ActionType.NormalAttack, 0);
				StageMng.instance.Player.DelayCallAction (0.5f, ActionType.Refresh, StageMng.instance.ConvertRefreshData (transform.position, 4));
				break;
			}
		}
		return true;
	}
	#endregion
	
	/// <summary>
	/// Damage-over-time: one tick right away, then one tick every 0.5 s while step stays positive
	/// and the monster lives, e.g. step 6 gives six ticks over 2.5 s.
	/// </summary>
	private IEnumerator bleeding (int damage, int step)
	{
		hurtReaction (damage);
		showEffect (EffectList.UserBlood);

		yield return new WaitForSeconds (0.5f);

		step--;
		if (step > 0 && !mIsDying) {
			mBleedCoroutine = StartCoroutine (bleeding (damage, step));
		} else {
			mBleedCoroutine = null;
		}
	}

	/// <summary>
	/// Ends the stun started in calcHurt and re-runs the range check to look for the player again.
	/// </summary>
	private IEnumerator doBattleResume (float delay)
	{
		yield return new WaitForSeconds (delay);
		mIsStun = false;
		checkRange ();
	}

	private void applyStuff (StuffType type)
	{
		switch (type) {
		case StuffType.attackBoost :
			// A negative amount is a heal in calcHurt, so this restores a fifth of max HP, e.g. 40
			// HP at max 200.
			calcHurt (ActionType.NormalAttack, (mMaxHp * -0.2f));
			break;
	
		default :
			break;
		}
	}

	/// <summary>
	/// On the first hit while not aggroed, it tells the stage a pet fight began, decides facing,
	/// applies damage, wakes a mimic and starts the battle loop. Once aggroed, damage is applied
	/// directly.
	/// </summary>
	private void prepareHurt (ActionType action, float damage, bool aggro = true)
	{
		if (mIsAggro) {
			calcHurt (action, damage);
		} else if (this != null) {
			
			StageMng.instance.PetBattleStart (this.GetInstanceID (), EFtarget.position);

			// Facing is decided once per aggro period; mSign stays fixed until UpdateAggro(false)
			// zeroes it.
			if (mSign == 0) {
				mSign = (int)Mathf.Sign (transform.position.x - StageMng.instance.Player.transform.position.x);
				if (mSign > 0) {
					mDirection = 1;
				} else {
					mDirection = 0;
				}
				// The sign of the scale matches mSign when the monster faces away from the player.
				// It is turned around, and mIsBack makes this first normal hit a 1.5× critical in
				// calcHurt.
				if ((mSign * transform.localScale.x) > 0) {
					situ.Clear ();
					mIsBack = true;
					transform.localScale = new Vector3 (transform.localScale.x * -1, transform.localScale.y, 1);
				}
			}
			calcHurt (action, damage);
			// Mimic wake-up; completion of the Awake clip starts doBattle through the Complete
			// handler set in Start.
			if (mIsMimic) {
				changeState (CharacterState.Awake);
			}

			UpdateAggro (true);
		}
	}
	
	/// <summary>
	/// Requests the Attack state every 0.1 s while aggroed and not stunned. changeState ignores
	/// repeats, so a new attack starts only after the previous one has finished and returned to
	/// Idle.
	/// </summary>
	private IEnumerator doBattle ()
	{
		if (mIsAggro && !mIsStun) {
			changeState (CharacterState.Attack);
		}

		yield return new WaitForSeconds (0.1f);
		if (mIsAggro && !mIsStun) {
			mBattleCoroutine = StartCoroutine (doBattle ());
		}
	}

	private void tryIdle ()
	{
		print ("tryidle!!");
		StartCoroutine (doIdle ());
	}

	/// <summary>
	/// The HP bar hides 2 s later unless a new hit calls hurtReaction, which cancels the pending
	/// hide.
	/// </summary>
	private IEnumerator doIdle ()
	{
		yield return new WaitForSeconds (0f);
		Invoke ("hideHPBar", 2.0f);
	}

	/// <summary>
	/// Guarded by mIsDying so a second lethal hit, or bleed ticks, can't run the death sequence
	/// twice.
	/// </summary>
	private void tryDying ()
	{
		if (mIsDying)
			return;

		mIsDying = true;
		
		// Runs before deactivation, while this monster is still counted under the tile.
		refreshTile ();
		StageMng.instance.Player.CallAction (ActionType.Kill, 0f);
		
		GameObject efObj;
		StageMng.instance.EffectPools [(int)EffectList.Die].TryGetNextObject (EFtarget.position, mZeroQuar, out efObj);
		efObj.GetComponent<EFCtrl> ().Play ();
		
		StageMng.instance.PetBattleFinish (this.GetInstanceID ());
		
		StartCoroutine (doDying ());
	}

	/// <summary>
	/// Runs one frame-ish later: it removes the HP bar, rolls item drops, records the kill, frees
	/// extra tiles for big monsters, and plays Die. It then handles stage-clear cases for dungeon,
	/// boss and stage-boss kills.
	/// </summary>
	private IEnumerator doDying ()
	{
		yield return new WaitForSeconds (0.01f);
		if (this.gameObject.activeSelf && mHPProgressCtrl != null) {
			Destroy (mHPProgressCtrl.GetComponentInParent<UIFollowTarget> ().gameObject);
			mHPProgressCtrl = null;
		}

		ItemRewardType rType = ItemRewardType.Worst;
		// Each try rolls independently, so several items can drop; bosses get exactly one try at
		// the Best type.
		int tryCount = StageMng.instance.GetDifficulty () + StageMng.STEP_REWARD_TRYCOUNT;
		if (mType.Equals (MonsterType.StandBig)) {
			rType = ItemRewardType.Random;
		} else if (mType.Equals (MonsterType.Boss)) {
			tryCount = 1;
			rType = ItemRewardType.Best;
			
			SoundMng.instance.PauseMusic ();
			SoundMng.instance.PlayEfx (SoundType.BossDeath);
		}
		
		if (!StageMng.instance.IsDungeonStage ()) {
			for (int i = 0; i < tryCount; i++) {
				// Chance = table value + difficulty² × 0.02, e.g. 0.25 at difficulty 2 becomes
				// 0.33.
				if (UnityEngine.Random.Range (0f, 1f) <= (RewardPoten [StageMng.instance.GetTotalPortal () - 1, (int)rType] + (StageMng.instance.GetDifficulty () * StageMng.instance.GetDifficulty () * 0.02f))) {
					SoundMng.instance.PlayEfx (SoundType.ItemDrop);
					StageMng.instance.SpawnItem (rType, this.transform.position, true);
				}
			}
		}
		UserdataContainer.instance.AddMonsterKill (mType);
		StageMng.instance.PlayerUI.RefreshTempInvenInfo ();

		if( transform.GetComponentInChildren<MonBigSens>() != null )
		{
			transform.GetComponentInChildren<MonBigSens>().CleanTiles();
		}

		if( mType == MonsterType.PetAttack || mType == MonsterType.PetHeal )
		{
			StageMng.instance.ActivatePet( mType );
		}
		
		// Once Die is set, changeState refuses any later state, so the clear sequences below
		// cannot restart animations.
		changeState (CharacterState.Die);
		if (StageMng.instance.IsDungeonStage ()) {
			if (mType.Equals (MonsterType.StandBig)) {
				StageMng.instance.AddDungeonSteps ();
				// In dungeons only StandBig kills advance the step, and the tenth one clears the
				// stage.
				if (StageMng.instance.GetDungeonSteps () == 10) {
					StageMng.instance.Player.SetIgnoreDmg (true);
					StageMng.instance.GameClear (1.5f);
                    
					yield return new WaitForSeconds (1.0f);

				}
			}
		} else if (StageMng.instance.IsBossStage ()) {
			// Boss kill: the clear is scheduled at 5.6 s while the camera shakes for 5 s; the
			// effect appears at 4 s and the white overlay follows a second later.
			if (mType.Equals (MonsterType.Boss)) {
				StageMng.instance.Player.SetIgnoreDmg (true);
				StageMng.instance.GameClear (5.6f);
				
				Camera.main.DOShakePosition (5f, 0.3f, 100, 90, true);

				yield return new WaitForSeconds (4f);
				GameObject efObj;
				StageMng.instance.EffectPools [(int)EffectList.BossAppear].TryGetNextObject (EFtarget.position, mZeroQuar, out efObj);
				efObj.transform.parent = transform;
				efObj.GetComponent<EFCtrl> ().Play ();

				yield return new WaitForSeconds (1f);

				GameObject obj = NGUITools.AddChild (HUDRoot.go, StageMng.instance.BossDieWhite);
				UIFollowTarget follow = obj.AddComponent<UIFollowTarget> ();
				follow.target = HUDtarget; // target of interest here
			}
		} else if (mIsStageBoss) {
			StageMng.instance.PlayerUI.OnShowToastMessage (23);
			StageMng.instance.Player.SetIgnoreDmg (true);
			StageMng.instance.GameClear (1.5f);
			
			yield return new WaitForSeconds (1f);
		}
	}
	
	/// <summary>
	/// If this is the last monster under its tile (the count still includes itself), the tile is
	/// retagged as a plain Tile and the player is asked to refresh around this position.
	/// </summary>
	void refreshTile ()
	{
		MonCtrl[] monArr = transform.parent.GetComponentsInChildren<MonCtrl> ();
		int cCnt = monArr.Length;
		if (cCnt == 1) {
			transform.parent.tag = Tags.Tile.ToString ();
			
			int tmp = (int)Mathf.Sign (transform.position.x - StageMng.instance.Player.transform.position.x);
			int tmpdir = 0;
			if (tmp > 0) { 
				tmpdir = 1;
			}
			StageMng.instance.Player.CallAction (ActionType.Refresh, StageMng.instance.ConvertRefreshData (transform.position, 2));
		}
	}

	/// <summary>
	/// Picks the knockback outcome from the neighbour stored in situ. An empty tag sends the
	/// monster off the edge to die, Tile moves it there, Monster stops it, and Stuff triggers the
	/// obstacle and then moves. Big monsters and dying ones are never pushed.
	/// </summary>
	private IEnumerator tryKnockback ()
	{
		// Waiting one frame lets the damage from the same call land first, so a lethal hit sets
		// mIsDying before the check.
		yield return null;
		if (transform.GetComponentInChildren<MonBigSens> () != null || mIsPetHeal || mIsPetAttack || mIsDying)
			yield break;
		
		// Knockbacks queue: a second one polls every 0.1 s until the running tween calls
		// finishKnockback.
		while (mMoveLock) {
			yield return new WaitForSeconds (0.1f);
		}
		
		if (!mMoveLock && !mIsDying) {
			mMoveLock = true;
			print ("tryKnockback : " + situ.GetTag () + "//" + situ.GetPosition ());
			if (situ.GetTag () == null || situ.GetTag ().Equals (string.Empty)) {
				// == 멀리 날아가서 죽기
				situ.Clear ();

				// Flies 0.6 units away from the player (by mSign) and 0.6 units down, then shrinks
				// to 40% scale while it dies.
				Vector2 target = new Vector2 (Mathf.Sign ((float)mSign) * 0.6f, -0.6f);
				transform.DOMove (target + (Vector2)transform.position, 1f).SetEase (Ease.OutQuint);
                
				yield return new WaitForSeconds (0.2f);
				transform.DOScale (transform.localScale * 0.4f, 0.8f).SetEase (Ease.OutQuint);

				StageMng.instance.Player.CallAction (ActionType.Escape, 0f);
				tryDying ();
			} else if (situ.GetTag ().Equals (Tags.Tile.ToString ())) {
				// == 타일이면 넉백 
				doKnockback ();
			} else if (situ.GetTag ().Equals (Tags.Monster.ToString ())) {
				// == 몬스터 있는데로 가면 멈춤..
				yield break;
			} else if (situ.GetTag ().Equals (Tags.Stuff.ToString ())) {
				// == 장애물이면 멈추고 파괴 
				situ.SetCallerObject (gameObject);
				// Passes this object as caller so the obstacle's script knows who used it.
				situ.CallActions (ActionType.UseStuff, 0f);
				doKnockback ();
			}
		}
	}

	/// <summary>
	/// Moves the monster onto the neighbouring tile from situ. It disables the sensor, reparents to
	/// the new tile's collider, and retags it Monster after the old tile was freed by refreshTile.
	/// Aggro ends here, and the sensor comes back after 0.7 s.
	/// </summary>
	private void doKnockback ()
	{
		mMonSens.gameObject.SetActive (false);
		hideHPBar ();
		adjustOrder (situ.GetPosition ().y);
		refreshTile ();
			
		// Reparenting must come after refreshTile, which checks the old parent's monster count.
		transform.parent = situ.GetColliderTrans ();
		transform.parent.tag = Tags.Monster.ToString ();

		Vector3 target = situ.GetPosition ();
		situ.Clear ();
		
		// Mimics sit 0.34 units lower on a tile than other monsters.
		if (mIsMimic) {
			target += new Vector3 (0f, -0.34f, 0);
		}
		
		StageMng.instance.Player.CallAction (ActionType.Escape, 0f);
		mIsAggro = false;
		
		Invoke ("DelayActivateSens", 0.7f);
		
		transform.DOMove (target, 1f).SetEase (Ease.OutExpo).OnComplete (() => {
			finishKnockback ();
		});
	}
	
	public void DelayActivateSens ()
	{
		mMonSens.gameObject.SetActive (true);
	}

	private void finishKnockback ()
	{
		mMoveLock = false;
	}
	
	private IEnumerator delayChangeSortingLayer (SortingLayers sortingLayer, float delayTime)
	{
		yield return new WaitForSeconds (delayTime);
		mMeshRenderer.sortingLayerName = sortingLayer.ToString ();
	}

	private void changeSortingLayer (SortingLayers sortingLayer)
	{
		mMeshRenderer.sortingLayerName = sortingLayer.ToString ();
	}

	/// <summary>
	/// Sorting order is −100 × y, e.g. y = 1.25 gives −125 and y = −0.5 gives 50, so lower sprites
	/// draw on top.
	/// </summary>
	private void adjustOrder (float posY)
	{
		mMeshRenderer.sortingOrder = (int)(posY * -100);
	}

	/// <summary>
	/// The HP bar lives under HUDRoot with a follow component, so its parent object is destroyed,
	/// not just the bar.
	/// </summary>
	private void hideHPBar ()
	{
		if (mHPProgressCtrl != null) {
			Destroy (mHPProgressCtrl.GetComponentInParent<UIFollowTarget> ().gameObject);
			mHPProgressCtrl = null;
		}
	}

	/// <summary>
	/// A 0.1 s color flash; blinkRecover always restores white, not the previous color.
	/// </summary>
	private void blink (Color color)
	{
		skeleton.SetColor (color);
		Invoke ("blinkRecover", 0.1f);
	}

	private void blinkRecover ()
	{
		skeleton.SetColor (Color.white);
	}

	private void showEffect (EffectList effectType)
	{
		GameObject efObj;
		StageMng.instance.EffectPools [(int)effectType].TryGetNextObject (EFtarget.position, mZeroQuar, out efObj);
		efObj.transform.parent = transform;

		efObj.GetComponent<EFCtrl> ().Play ();
	}

	/// <summary>
	/// Shows mana gained from a drain in mana color, consuming any pending mHurtStr label.
	/// </summary>
	private void recoverMp (int mp)
	{
		if (mHurtStr.Equals (string.Empty)) {
			mText.Add (mp, DataMng.ManaColor, 0);
		} else {
			mText.Add (mHurtStr + " " + mp, DataMng.ManaColor, 0);
			mHurtStr = string.Empty;
		}
	}
	
	/// <summary>
	/// Turns an incoming amount into shown damage. Positive values are hits, with normal-attack
	/// modifiers applied in order: back or critical, armor or pierce, bleed, then damage, reflect
	/// effect, stun and knockback. Negative values are heals. While mDefense is on, everything,
	/// heals included, is blocked.
	/// </summary>
	private void calcHurt (ActionType action, float damage)
	{
		// Checked before any effect, so amounts below 1 in size (e.g. 0.7) do nothing at all.
		if ((int)damage == 0)
			return;

		if( mDefense )
		{
			mText.Add ("BLOCK", Color.magenta, 0);
			return;
		}
		
		if (damage > 0) {
			if ((action & ActionType.NormalAttack) == ActionType.NormalAttack) {
				bool isBlock = false;
				
				// 치명타 , 배면공격 
				if (mIsBack) {
					// The back bonus is consumed by the first normal attack.
					mIsBack = false;
					damage = damage * 1.5f;
					mHurtStr = "CRITICAL";
					isBlock = true;
					
					showEffect(EffectList.Critical);
					Camera.main.GetComponent<PlayCam> ().CameraShake ();
				} else if ((action & ActionType.Critical) == ActionType.Critical) {
					mHurtStr = "CRITICAL";
					isBlock = true;

					showEffect(EffectList.Critical);
					Camera.main.GetComponent<PlayCam> ().CameraShake ();
				}
				
				// apply defense
				if ((action & ActionType.IgnoreArmor) == ActionType.IgnoreArmor) {
					mHurtStr = "PIERCING";
					isBlock = true;
					showEffect (EffectList.BlockPierce);
				} else if ((mMonsterOptions != null && mMonsterOptions [(int)Options.Deffense] > 0)) {
					// Flat armor, e.g. 30 damage against 12 armor gives 18, and against 40 armor
					// it clamps to 0, which counts as a block.
					damage = (int)(damage - mMonsterOptions [(int)Options.Deffense]);
					if (damage < 0) {
						damage = 0;
						isBlock = true;
					}
				}
				
				// absorb hp
				if ((action & ActionType.HPAbsorb) == ActionType.HPAbsorb) {
				}
				
				// absorb mp
				if ((action & ActionType.MPAbsorb) == ActionType.MPAbsorb) {
				}
				
				// bleeding
				if ((action & ActionType.Bleeding) == ActionType.Bleeding) {
					mHurtStr = "BLEED";
					// A tenth of the post-armor damage, at least 1, e.g. 18 gives 1 per tick after
					// truncation. A new bleed always restarts the six ticks.
					float ddmVal = damage * 0.1f;
					if( ddmVal < 1 )
						ddmVal = 1;

					if (mBleedCoroutine == null) {
						mBleedCoroutine = StartCoroutine (bleeding ((int)ddmVal, 6));
					} else {
						StopCoroutine (mBleedCoroutine);
						mBleedCoroutine = StartCoroutine (bleeding ((int)ddmVal, 6));
					}
				}
				
				// apply damage 
				hurtReaction ((int)damage);
	
				if ((action & ActionType.Reflect) == ActionType.Reflect) {
					showEffect (EffectList.Reflect);
				}
				
				// stun
				if ((action & ActionType.Stun) == ActionType.Stun) {
					// A stun drops aggro, and the battle loop ends on its next check;
					// doBattleResume clears the stun 2.5 s later.
					mText.Add ("STUN", Color.yellow, 0);
					mIsAggro = false;
					mIsStun = true;
					changeState (CharacterState.Stuned);

					StartCoroutine (doBattleResume (2.5f));
					
					showEffect (EffectList.Stun);
				}
				
				// knockback
				if ((action & ActionType.Knockback) == ActionType.Knockback) {
					StartCoroutine (tryKnockback ());
				}
				
				// Crits, pierces and full blocks show their own effect instead of the generic hit
				// spark.
				if (!isBlock) {
					showEffect (EffectList.HitUser);
				}
			} else {
				switch (action) {
				case ActionType.SkillSmash :
					showEffect (EffectList.Critical);
					break;
				case ActionType.SkillThrust :
					showEffect (EffectList.HitUser);
					break;
				default :
					break;
				}
				hurtReaction ((int)damage);
			}

			// During a reflect window the same damage goes back to the player as a magic attack.
			if ( mReflect ) {
				mText.Add ("DAMAGE REFLECT", Color.magenta, 0);
				StageMng.instance.Player.CallAction (ActionType.MagicAttack, (int)damage);
			}
		} else {
			showEffect (EffectList.Heal);
			hurtReaction ((int)damage);
		}
	}

	private Color getHurtColor ()
	{
		if (mHurtStr.Equals ("CRITICAL")) {
			return Color.yellow;
		} else if (mHurtStr.Equals ("PIERCING")) {
			return Color.yellow;
		} else {
			return Color.red;
		}
	}
	
	/// <summary>
	/// Shows the number (red, yellow for labelled crits and pierces, green for heals, gray for 0),
	/// creates the HP bar on demand, and updates HP, calling tryDying at 0.
	/// </summary>
	private void hurtReaction (int damage)
	{
		// Any damage or heal keeps the HP bar visible by cancelling a pending delayed hide.
		CancelInvoke ("hideHPBar");
		
		if (damage > 0) {
			if (mHurtStr.Equals (string.Empty)) {
				mText.Add (Mathf.Abs(damage), Color.red, 0);
			} else {
				mText.Add (mHurtStr + " " + Mathf.Abs(damage), getHurtColor (), 0);
				mHurtStr = string.Empty;
			}
			
			blink (mNormalHurt);
		} else if (damage == 0) {
			mText.Add ("0", Color.gray, 0);
		} else {
			if (mHurtStr.Equals (string.Empty)) {
				mText.Add (Mathf.Abs (damage), Color.green, 0);
			} else {
				mText.Add (mHurtStr + " " + Mathf.Abs(damage), Color.green, 0);
				mHurtStr = string.Empty;		
			}
		}
        
		if (mHPProgressCtrl == null) {
			GameObject HPprogress = NGUITools.AddChild (HUDRoot.go, StageMng.instance.HPprefab);
			
			mHPProgressCtrl = HPprogress.GetComponentInChildren<UIProgressBar> ();
			UIFollowTarget follow = HPprogress.AddComponent<UIFollowTarget> ();
			follow.target = HUDtarget;
		}
		
		// Negative damage heals, capped at max, e.g. HP 90 of 100 healed by 20 gives 100. Any
		// result of 0 or below is lethal.
		if (mHp - damage > mMaxHp) {
			mHp = mMaxHp;
			mHPProgressCtrl.Set (1, true);
		} else if (mHp - damage > 0) {
			mHp = mHp - damage;
			mHPProgressCtrl.Set (mHp / (float)mMaxHp, true);
		} else {
			mHp = 0;
			mHPProgressCtrl.Set (0, true);
			
			tryDying ();
		}
	}

	// ============ 상호작용을 위한 정보 갱신 함수  ============
	public void UpdateMonSituation (Transform parentTrans, string tag, Vector2 pos, IAction[] scriptList)
	{
		situ.Regist (parentTrans, tag, pos, scriptList);
	}

	// ============ 이하 몬스터 액션 관련 함수 ============
	public void SummonFromTrap (int directionFromTrap)
	{
		StartCoroutine (summon (directionFromTrap));
	}

	/// <summary>
	/// Plays the summon effect, faces the monster toward where the trap fired from, fades its
	/// material to white, then marks the tile and asks the player to refresh.
	/// </summary>
	private IEnumerator summon (int directionFromTrap)
	{
		GameObject summonObj;
		StageMng.instance.EffectPools [(int)EffectList.Summon].TryGetNextObject (transform.position, mZeroQuar, out summonObj);
		summonObj.transform.parent = transform;
		EFCtrl efCtrl = summonObj.GetComponentInChildren<EFCtrl> ();
		if (efCtrl != null) {
			efCtrl.Play ();
		}
		yield return new WaitForSeconds (0.5f);

		// Maps the trap direction 0 or 1 to mSign −1 or +1, facing the same way prepareHurt would
		// choose.
		mSign = directionFromTrap * 2 - 1;
		if (directionFromTrap > 0) {
			transform.localScale = new Vector3 (Mathf.Abs (transform.localScale.x) * -1, transform.localScale.y, 1);
			mDirection = 1;
		} else {
			transform.localScale = new Vector3 (Mathf.Abs (transform.localScale.x), transform.localScale.y, 1);
			mDirection = 0;
		}
		
		mMeshRenderer.material.DOColor (Color.white, "_Color", 0.6f).SetEase (Ease.InExpo);
		yield return new WaitForSeconds (0.6f);
		transform.parent.tag = Tags.Monster.ToString ();

		StageMng.instance.Player.CallAction (ActionType.Refresh, StageMng.instance.ConvertRefreshData (transform.position, 4));
		
		changeSortingLayer (SortingLayers.OnGround);
	}
	
	/// <summary>
	/// Switches the Spine clip on track 0. It ignores calls while inactive, for the current state,
	/// and for any state after Die.
	/// </summary>
	private void changeState (CharacterState state)
	{
		if (this == null || this.gameObject == null || !this.gameObject.activeSelf || spineAnimationState == null) {
			return;
		}

		if (mCurrentState.Equals (state)) {
			return;
		}

		if (mCurrentState.Equals (CharacterState.Die)) {
			return;
		}
		mCurrentState = state;
		
        TrackEntry tEntry = null;
		switch (mCurrentState) {
		case CharacterState.Idle:
            spineAnimationState.SetAnimation(0, MonCtrl.IDLE_ANIMATION, true);
			break;
		case CharacterState.Attack:
			// Suicide replaces a normal attack below 15% HP for bosses and below 30% for others.
			// Its clip fires the Suicide event, which HandleEvent turns into a self-destruct.
			if (mIsAbleSuicide) {
				if (mType.Equals (MonsterType.Boss)) {
					// 보스 몬스터는 체력 15% 
					if (mHp < (mMaxHp * 0.15f)) {
                        tEntry = spineAnimationState.SetAnimation(0, MonCtrl.SUICIDE_ANIMATION, false);
						break;
					}
				} else if (mHp < (mMaxHp * 0.3f)) {
                    tEntry = spineAnimationState.SetAnimation(0, MonCtrl.SUICIDE_ANIMATION, false);
					break;
				}
			}

            tEntry = spineAnimationState.SetAnimation(0, ATTACK_ANIMATION[mAttackIdx], false);
            // Attack speed raises playback rate, e.g. speed 1.0 plays at 1.5× and the hit event
            // fires sooner.
            tEntry.timeScale = 0.5f + mAttackSpd;
			// Registered on this entry only: after each attack a new random clip is rolled and the
			// state returns to Idle, so doBattle can start the next one.
			tEntry.Complete += (trackEntry) => {
				mAttackIdx = UnityEngine.Random.Range (0, mAttackCount);
				changeState (CharacterState.Idle);
			};
			break;
		case CharacterState.Die:
			// The skip path has no Die clip, so tile cleanup and deactivation are run here
			// directly.
			if (mIsSkipDie) {
				refreshTile ();
                Invoke("DeactiveMon", 1f);
			} else {
                tEntry = spineAnimationState.SetAnimation(0, MonCtrl.DIE_ANIMATION, false);
                tEntry.timeScale = 1f;
				tEntry.Complete += (trackEntry) => {
					DeactiveMon ();
				};
			}
			break;
		case CharacterState.Sleep:
            spineAnimationState.SetAnimation( 0, MonCtrl.SLEEP_ANIMATION, true);
			break;
		case CharacterState.Awake:
            tEntry = spineAnimationState.SetAnimation( 0, MonCtrl.AWAKE_ANIMATION, false);
			break;
		case CharacterState.Stuned:
            tEntry = spineAnimationState.SetAnimation(0, mStunAnimation, true);
			break;
		case CharacterState.Heal:
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Turning aggro on starts the battle loop. Turning it off stops the loop, hides the HP bar,
	/// and clears mSign so the next first hit decides facing again.
	/// </summary>
	public void UpdateAggro (bool flag)
	{
		mIsAggro = flag;
		if (mIsAggro) {
			mBattleCoroutine = StartCoroutine (doBattle ());
		} else {
			mSign = 0;
			if (mBattleCoroutine != null)
				StopCoroutine (mBattleCoroutine);
			hideHPBar ();
		}
	}
	
	/// <summary>
	/// Toggling the sensor object off and on makes it re-detect whatever is in range; the wait
	/// coroutine runs only while this object is active.
	/// </summary>
	private void checkRange ()
	{
		if (RangeSense != null) {
			RangeSense.gameObject.SetActive (false);
			RangeSense.gameObject.SetActive (true);

			if (this.gameObject.activeSelf) {
				StartCoroutine (RangeSense.WaitingTrigger ());
			}
		}
	}

	/// <summary>
	/// Sends one attack to the player for the current clip index. A positive magic damage (not for
	/// mimics) is sent as a magic attack instead. Slot 1 alone rolls the on-hit options (crit,
	/// pierce, stun, knockback, bleed) and applies drains.
	/// </summary>
	private void doAttack (float dmgIncrease = 1f)
	{
		int FinalDmg = mDamage;
		ActionType FinalActionType = ActionType.NormalAttack;

		switch (mAttackIdx) {
		case 0 :
			if (!mIsMimic && mMonsterOptions [(int)Options.MagicDamage] > 0) {
				sendAttack (ActionType.MagicAttack, mMonsterOptions [(int)Options.MagicDamage] * dmgIncrease);
			}
			else {
				sendAttack (FinalActionType, FinalDmg);
			}
			break;
		case 1 :
			if (mMonsterOptions [(int)Options.CriticalLux] > 0 && UnityEngine.Random.Range (0f, 1f) < mMonsterOptions [(int)Options.CriticalLux]) {
				// Crit adds (0.1 + CriticalAmp) × damage, e.g. 100 with amp 0.5 becomes 160.
				FinalDmg += (int)(mDamage * (0.1f + mMonsterOptions [(int)Options.CriticalAmp]));
				FinalActionType |= ActionType.Critical;
			}
			if (mMonsterOptions [(int)Options.BlockPierce] > 0 && UnityEngine.Random.Range (0f, 1f) < mMonsterOptions [(int)Options.BlockPierce]) {
				FinalActionType |= ActionType.IgnoreArmor;
			}
			if (mMonsterOptions [(int)Options.Stun] > 0 && UnityEngine.Random.Range (0f, 1f) < mMonsterOptions [(int)Options.Stun]) {
				FinalActionType |= ActionType.Stun;
			}
			if (mMonsterOptions [(int)Options.Knockback] > 0 && UnityEngine.Random.Range (0f, 1f) < mMonsterOptions [(int)Options.Knockback]) {
				FinalActionType |= ActionType.Knockback;
			}
			if (mMonsterOptions [(int)Options.HemoPen] > 0 && UnityEngine.Random.Range (0f, 1f) < mMonsterOptions [(int)Options.HemoPen]) {
				FinalActionType |= ActionType.Bleeding;
			}
			// Drain heals the monster by a share of the damage, e.g. 160 × 0.25 = 40 through the
			// heal path of calcHurt.
			if (mMonsterOptions [(int)Options.HPDrain] > 0) {
				mHurtStr = "DRAIN";
				showEffect (EffectList.HpAbsorption);

				FinalActionType |= ActionType.HPAbsorb;
				calcHurt (ActionType.NormalAttack, FinalDmg * mMonsterOptions [(int)Options.HPDrain] * -1);
			}
			// Shows mana gained on the monster and tells the player to lose the same amount.
			if (mMonsterOptions [(int)Options.MPDrain] > 0) {
				mHurtStr = "DRAIN";
				showEffect (EffectList.MpAbsorption);

				FinalActionType |= ActionType.MPAbsorb;
				recoverMp ((int)(FinalDmg * mMonsterOptions [(int)Options.MPDrain]));
				StageMng.instance.Player.CallActionEx (ActionTypeEx.MPReduce, (int)(FinalDmg * mMonsterOptions [(int)Options.MPDrain]));
			}
			
			if (!mIsMimic && mMonsterOptions [(int)Options.MagicDamage] > 0) {
				sendAttack (ActionType.MagicAttack, mMonsterOptions [(int)Options.MagicDamage] * dmgIncrease);
			} else {
				sendAttack (FinalActionType, FinalDmg * dmgIncrease);
			}
			break;
		case 2 :
			if (!mIsMimic && mMonsterOptions [(int)Options.MagicDamage] > 0) {
				sendAttack (ActionType.MagicAttack, mMonsterOptions [(int)Options.MagicDamage] * dmgIncrease);
			} else {
				sendAttack (FinalActionType, FinalDmg);
			}
			break;
		}
	}
	
	private void sendAttack (ActionType action, float damage)
	{
		StageMng.instance.Player.CallAction (action, damage);
	}
	
	/// <summary>
	/// Waits 0.05 s after a range check, then hits at triple damage only if still aggroed; mHp is
	/// not zeroed by tryDying, so the attack still lands.
	/// </summary>
	private IEnumerator doSuicide ()
	{
		checkRange ();
		yield return new WaitForSeconds (0.05f);
		if (mIsAggro && mHp > 0) {
			doAttack (3f);
		}
	}
	
	/// <summary>
	/// Maps named Spine animation events to effects, so damage and windows line up with the
	/// animation frames.
	/// </summary>
	void HandleEvent (Spine.TrackEntry entry, Spine.Event e)
	{
        if (e.Data.Name.Equals("Monster_Hit"))
        {
			if (mIsAggro) {
				doAttack (1f);
			}
		}  else if (e.Data.Name.Equals("Suicide")) {
			// 자폭공격 
			StartCoroutine (doSuicide ());
			// Must be set before tryDying, whose death coroutine reads it when entering the Die
			// state.
			mIsSkipDie = true;
			tryDying ();
			SoundMng.instance.PlayEfx (SoundType.MonsterSuicide);
        } else if (e.Data.Name.Equals("Reflect_Start"))
        {
			// 데미지 반사 모션의 동기화 
			mReflect = true;
        } else if (e.Data.Name.Equals("Reflect_Finish"))
        {
			mReflect = false;
			
        } else if (e.Data.Name.Equals("Defense_Start"))
        {
			mDefense = true;
			
        } else if (e.Data.Name.Equals("Defense_Finish"))
        {
			mDefense = false;
			
        } else if (e.Data.Name.Equals("Slow"))
        {
			StageMng.instance.Player.CallActionEx (ActionTypeEx.Slow, 0);
			
        } else if (e.Data.Name.Equals("NuffDamage"))
        {
			StageMng.instance.Player.CallActionEx (ActionTypeEx.Nuffdamage, 0);
			
        } else if (e.Data.Name.Equals("Stun"))
        {
			StageMng.instance.Player.CallActionEx (ActionTypeEx.Stun, 0);
			
        } else if (e.Data.Name.Equals("Smash"))
        {
			doAttack (2f);
			
        } else if (e.Data.Name.Equals("Buffarmor"))
        {
			mBuffDefense = 2f;
			
        }
	}

	/// <summary>
	/// Reacts to step and player-death notifications. On each step an aggroed monster re-checks
	/// range, and a hidden stage boss reveals itself when the player is near. On player death the
	/// monster resets to sleep or idle and drops its combat flags.
	/// </summary>
	public void OnNotify (DataEvent e)
	{
		if (e.Equals (DataEvent.Ingame_Step)) {
			if (DataMng.instance.GetSteps () > 0) {
				if (mIsAggro) {
					checkRange ();
				}
				
                if( mIsStageBoss )
                {
                    try
                    {
                        if (mMeshRenderer != null)
                        {
                            if (!mMeshRenderer.sortingLayerName.Equals(SortingLayers.OnGround.ToString()))
                            {
                                // Reveal box: within 1.9 units horizontally and 2.8 vertically of
                                // the player, measured from the tile.
                                if (Mathf.Abs(transform.parent.transform.position.x - StageMng.instance.Player.transform.position.x) < 1.9f)
                                {
                                    if (Mathf.Abs (transform.parent.transform.position.y - StageMng.instance.Player.transform.position.y) < 2.8f)
                                    {
                                        StartCoroutine(delayChangeSortingLayer(SortingLayers.OnGround, 0.1f));
                                        // Starts at alpha 0 and fades in; the layer changes 0.1 s
                                        // later, once the sprite is almost invisible.
                                        Fade(1, 0);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception er)
                    {
                        Debug.Log("mesh err : " + er.Message);
                    }
                }
			}
		} else if (e.Equals (DataEvent.Ingame_PlayerDie)) {
			// A mimic goes back to sleep so it can be woken again.
			if (mIsMimic) {
				changeState (CharacterState.Sleep);
			} else {
				changeState (CharacterState.Idle);
			}

			mIsDying = false;
			mIsAggro = false;
			
			mIsBack = false;
			mReflect = false;
			mDefense = false;
			mBuffDefense = 1;
			
			// Stopping the bleed is guarded since the object may already be inactive or destroyed
			// when the notification arrives.
			try {
				if (this.gameObject != null && this.gameObject.activeSelf && mBleedCoroutine != null) {
					StopCoroutine (mBleedCoroutine);
				}
			} catch (Exception) {

			}
		}
	}
}
