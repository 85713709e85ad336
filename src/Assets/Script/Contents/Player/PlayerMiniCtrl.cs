/*
 * Picks the Spine animation names for the mini player from the equipped items and plays the idle
 * or walk loop on track 0. Awake registers the component with DataMng as an observer and OnDestroy
 * removes it, and in between OnNotify reruns ApplyAnimation when the user data loads or equipment
 * changes. Start caches the Spine components and switches ghosting off, then ApplyAnimation fills
 * the mIdleAnim family of fields that changeState reads, so those fields have to be set before a
 * state change plays anything.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using Spine.Unity.Modules;

// Spine에서의 Mini Player 관리클래스: 
public class PlayerMiniCtrl : MonoBehaviour, IObserver {
    /// <summary>
    /// Last state played; changeState compares against it to avoid restarting the same looping
    /// animation, so it has to be set to a different value to force a replay.
    /// </summary>
    private Constant.CharacterState mCurrentState;

    public const string IDLE = "Idle_";
    public const string WALK = "Walk_";
    public const string SKILL = "Skill";
    public const string ATTACK = "Attack";

    private bool 		  mAttackToggle = false;
    private string        mIdleAnim;
    private string        mWalkAnim;
    private string        mDashAnim;
    private string[] 	  mSkillAnim = { string.Empty, string.Empty };
    private string        mAttack1Anim;
    private string        mAttack2Anim;


    //------------------------------------------------------------------------------
    // Spine 사용을 위한 변수 선언
    //------------------------------------------------------------------------------
    private SkeletonAnimation skeletonAnimation;
    public Spine.AnimationState spineAnimationState;
    public Spine.Skeleton skeleton;

    private MeshRenderer mMeshRenderer;
    private SkeletonGhost skeltonghost;


    //------------------------------------------------------------------------------
    // Life Cycle
    //------------------------------------------------------------------------------
    void Awake() {
        DataMng.instance.AddObserver(this);
    }


    void OnDestroy() {
        DataMng.instance.RemoveObserver(this);
    }


    //------------------------------------------------------------------------------
    // Use this for initialization
    //------------------------------------------------------------------------------
    void Start () {
        mMeshRenderer = GetComponentInChildren<MeshRenderer>();

        skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
        spineAnimationState = skeletonAnimation.AnimationState;
        skeleton = skeletonAnimation.Skeleton;

        skeltonghost = GetComponentInChildren<SkeletonGhost>();
        // The ghost trail starts disabled.
        skeltonghost.ghostingEnabled = false;

        // ApplyAnimation has already started changeState(Idle), and that coroutine has no yield on
        // its switching path, so it finishes at once and this second call finds the state already
        // Idle and takes the early-out branch.
        ApplyAnimation();
        StartCoroutine(changeState(Constant.CharacterState.Idle));
    }
	

	void Update () {
    }


    void adjustOrder(float posY) {
        // Lower positions draw in front, e.g. posY 1.5 gives -150 + 10 = -140 and posY -2 gives
        // 200 + 10 = 210; the cast drops any fraction toward zero.
        mMeshRenderer.sortingOrder = (int)(posY * -100f + 10);
    }


    //------------------------------------------------------------------------------
    // Player 상태변경
    //------------------------------------------------------------------------------
    IEnumerator changeState(Constant.CharacterState state) {

        // When the state is unchanged, the coroutine waits one frame and touches nothing, so a
        // looping animation is not restarted from its first frame.
        if (mCurrentState.Equals(state)) {
            yield return null;
        } else {
            mCurrentState = state;

            //------------------------------------------------------------------------------
            // Spine Animation 이름값을 mCurrentState에 있는 State값에 따라 넣어줌.
            //------------------------------------------------------------------------------
            switch (mCurrentState) {

                case Constant.CharacterState.Idle:
                    // Track 0 with loop true; setting a new animation on the track replaces the
                    // one playing there.
                    spineAnimationState.SetAnimation(0, mIdleAnim, true);
                    break;

                case Constant.CharacterState.Walk:
                    spineAnimationState.SetAnimation(0, mWalkAnim, true);
                    break;

                // Other states, such as None, are stored in mCurrentState but play nothing.
                default:
                    break;
            }
        }
    }


    private void ApplyAnimation() {
        int hand = 0;

        //장착한 아이템들이 무기인지 판단
        Equipment weapon = null;
        // Counts hands in use: an item with state 8 becomes the weapon and adds one, and an item
        // with state 9 adds one only when its metadata type is 1.
        foreach (Equipment e in UserdataContainer.instance.Equip) {
            //state : 1~99 장착 / 100 인벤토리에서 삭제됨 / 101 인벤토리 미보유
            if (e.state < 100) {
                if (e.state.Equals(8)) {
                    weapon = e;
                    hand++;
                } else if (e.state.Equals(9)) {
                    if (MetadataContainer.instance.EquipMetas[e.id].type.Equals(1))
                        hand++;
                }
            }
        }

        // 맨손
        if (weapon == null) {
            // Without a state-8 item the fist animations are used, even when a state-9 type-1 item
            // has raised hand to 1.
            mIdleAnim = "Idle_Fist";
            mWalkAnim = "Walk_Fist";
            mAttack1Anim = "Attack1_Fist";
            mAttack2Anim = "Attack2_Fist";
            Debug.Log("Changed Anim - " + mIdleAnim + "," + mWalkAnim + "," + mAttack1Anim);
        }
        else {
            // 양손 무기
            if (hand == 2) {
                // hand reaches 2 only when a state-8 item and a state-9 item of type 1 are both
                // equipped.
                mIdleAnim = "Idle_AllHand";
                mWalkAnim = "Walk_AllHand";
                mAttack1Anim = "Attack1_AllHand";
                mAttack2Anim = "Attack2_AllHand";
                Debug.Log("Changed Anim - " + mIdleAnim + "," + mWalkAnim + "," + mAttack1Anim);
            }
            // 한손 무기
            else {
                // Only the text before the first underscore is used, e.g. img_name "Sword_01"
                // gives "Idle_Sword", "Walk_Sword" and "Attack1_Sword"; an img_name with no
                // underscore is used whole.
                string[] w = MetadataContainer.instance.EquipMetas[weapon.id].img_name.Split('_');
                if (w != null) {
                    mIdleAnim = IDLE + w[0];
                    mWalkAnim = WALK + w[0];
                    mAttack1Anim = "Attack1_" + w[0];
                    mAttack2Anim = "Attack2_" + w[0];
                }
            }
        }

        // Resetting to None makes the following changeState(Idle) pass its equality check, so the
        // new idle animation plays even if the player was already idle.
        mCurrentState = Constant.CharacterState.None;
        StartCoroutine(changeState(Constant.CharacterState.Idle));
    }


    //------------------------------------------------------------------------------
    // IObserver 구현
    //------------------------------------------------------------------------------
    public void OnNotify(Constant.DataEvent e) {
        // Equip, user-load and None events rebuild the names and restart Idle; every other event
        // is ignored.
        switch (e) {
            case Constant.DataEvent.Item_Equip_Finish:
            case Constant.DataEvent.Loading_User_Finish:
            case Constant.DataEvent.None:
                ApplyAnimation();
                break;
        }
    }
}
